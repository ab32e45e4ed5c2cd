/*
 * Reads and writes per-report grid column settings in SysReportColSetting. The reads left-join
 * SysReportSetup on report id and column code, so each stored column also carries its default
 * order, header and width; rows with no setup entry get null defaults. Both readers sort by
 * DisplayIndex. Write methods declare typed parameter arrays and then fill them by index, so the
 * order of declarations and Value assignments must stay aligned. Deletes depend on scope: scope
 * "1" removes Scope-1 rows for every user, while other scopes remove only the given user's Scope
 * '0' rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRa.Dal.NewReport
{
    public class SysReportColSettingDao : BaseDao
    {


        /// <summary>
        /// Filters on the report id only. A null pageId becomes "", which matches only rows whose
        /// SysReportId is empty.
        /// </summary>
        public IDataReader ListByParamsD(String pageId)
        {
            string sql = @" select a.Id,a.SysReportId,a.ColName,
                                    a.DisplayIndex,a.IsPrintable,a.IsVisible,
                                    a.Title,a.Width,
                                    b.SortNo DefDisplayIndex,b.ColumnHeader DefTitle,b.Width DefWidth
                                    from SysReportColSetting a left join SysReportSetup b 
                                    on a.SysReportId=b.SysReportId and a.ColName=b.ColumnCode 
                                where a.SysReportId = @SysReportId 
                                order by a.DisplayIndex asc";
            SqlParameter[] prams = { new SqlParameter("@SysReportId", pageId ?? "") };

            return Context.GetRecordReader(sql, prams);
        }

        /// <summary>
        /// With a null or empty pageId no filter is added, so settings for every report come back.
        /// Otherwise report id, branch region and view id must all match. The defaults are a single
        /// space for branchRegionId and the string "0" for viewId.
        /// </summary>
        public IDataReader GetListByParamsD(String pageId, string branchRegionId = " ", string viewId="0")
        {
            // REPLACE strips the 'px' suffix from the default width, so "120px" is returned as
            // "120".
            string sql = @" select a.Id,a.SysReportId,a.ColName,
                                    a.DisplayIndex,a.IsPrintable,a.IsVisible,a.IsFrozen,
                                    a.Title,a.Width,
                                    b.SortNo DefDisplayIndex,b.ColumnHeader DefTitle,REPLACE(b.Width,'px','') DefWidth,a.BranchRegionId
                                    from SysReportColSetting a left join SysReportSetup b 
                                    on a.SysReportId=b.SysReportId and a.ColName=b.ColumnCode 
                                where 1=1 ";
            List<SqlParameter> prams = new List<SqlParameter>();
            if (!string.IsNullOrEmpty(pageId))
            {
                sql = sql + " and  a.SysReportId = @SysReportId and a.BranchRegionId=@BranchRegionId and a.ViewId=@ViewId ";
                prams.Add(new SqlParameter("@SysReportId", pageId));
                prams.Add(new SqlParameter("@BranchRegionId", branchRegionId ?? ""));
                prams.Add(new SqlParameter("@ViewId", viewId ?? ""));
            }
            sql = sql + " order by a.DisplayIndex asc";

            return Context.GetRecordReader(sql, prams.ToArray());
        }

        /// <summary>
        /// The row is matched by Id together with SysReportId and ColName. Because SET writes the
        /// same two values that WHERE requires, those two never change, and only grid name, order,
        /// visibility, width, title and printable flag are updated. No row changes when the three
        /// keys don't line up.
        /// </summary>
        public void UpdateGridColumnSetting(string id, string pageClassName, string gridName, int displayIndex, string columnName, bool isVisible, string title, int width, int originalWidth, string originalTitle, bool isPrintable)
        {
            SqlParameter[] prams = {
                                    new SqlParameter("@SysReportId", SqlDbType.NVarChar),
                                    new SqlParameter("@GridName", SqlDbType.NVarChar),
                                    new SqlParameter("@DisplayIndex", SqlDbType.Int),
                                    new SqlParameter("@IsVisible", SqlDbType.Bit),
                                    new SqlParameter("@Width", SqlDbType.Int),
                                    new SqlParameter("@Title", SqlDbType.NVarChar),
                                    new SqlParameter("@ColName", SqlDbType.NVarChar),
                                    new SqlParameter("@IsPrintable", SqlDbType.Bit),
                                    new SqlParameter("@Id", SqlDbType.NVarChar)

                                   };
            // Indexes 0 to 7 follow the declaration order above; index 8 (@Id) is filled after the
            // SQL text.
            prams[0].Value = pageClassName;
            prams[1].Value = gridName;
            prams[2].Value = displayIndex;
            prams[3].Value = isVisible;
            prams[4].Value = width;
            prams[5].Value = title;
            prams[6].Value = columnName;
            prams[7].Value = isPrintable;



            string sql = @"update SysReportColSetting SET SysReportId = @SysReportId
                                  ,GridName = @GridName
                                  ,DisplayIndex = @DisplayIndex
                                  ,IsVisible = @IsVisible 
                                  ,Width = @Width 
                                  ,Title = @Title 
                                  ,ColName = @ColName 
                                ,IsPrintable = @IsPrintable
                                WHERE Id = @Id and SysReportId = @SysReportId and ColName = @ColName";

            // A null id is sent as DBNull. Under SQL comparison rules "Id = NULL" is never true,
            // so no row is updated.
            prams[8].Value = (object)id ?? DBNull.Value;
            Context.Execute(sql, prams);
        }
        /// <summary>
        /// Inserts one column setting with the eight listed fields; every other column of the row
        /// is left to whatever the table supplies.
        /// </summary>
        public void InsertGridColumnSetting(string pageClassName, string gridName, int displayIndex, string columnName, bool isVisible, string title, int width, int originalDisplayIndex, int originalWidth, string originalTitle, bool isPrintable)
        {
            SqlParameter[] prams = {
                                    new SqlParameter("@SysReportId", SqlDbType.NVarChar),
                                    new SqlParameter("@GridName", SqlDbType.NVarChar),
                                    new SqlParameter("@DisplayIndex", SqlDbType.Int),
                                    new SqlParameter("@IsVisible", SqlDbType.Bit),
                                    new SqlParameter("@Width", SqlDbType.Int),
                                    new SqlParameter("@Title", SqlDbType.NVarChar),
                                    new SqlParameter("@ColName", SqlDbType.NVarChar),
                                    new SqlParameter("@IsPrintable", SqlDbType.Bit)

                                   };
            prams[0].Value = pageClassName;
            prams[1].Value = gridName;
            prams[2].Value = displayIndex;
            prams[3].Value = isVisible;
            prams[4].Value = width;
            prams[5].Value = title;
            prams[6].Value = columnName;
            prams[7].Value = isPrintable;



            // Parameter order in the VALUES list matches prams indexes 0 to 7.
            string sql = @"insert into SysReportColSetting
                                        (SysReportId,GridName,DisplayIndex,IsVisible,Width,Title,ColName,IsPrintable)
                                        values(@SysReportId,@GridName,@DisplayIndex,@IsVisible,@Width,@Title,@ColName,@IsPrintable)";

            Context.Execute(sql, prams);
        }

        /// <summary>
        /// Returns true when at least one row was deleted. With currScope "1", all Scope-1 rows for
        /// the report, view and search type are removed whatever their user. Any other scope
        /// removes only userId's rows with Scope '0'.
        /// </summary>
        public bool DeleteColSettingOfPage(string pageClassName, string branchRegionId, int viewId = 0, string searchType="", string userId="", string currScope="")
        {
            if (currScope == "1")
            {
                SqlParameter[] prams = {
                                    new SqlParameter("@SysReportId", SqlDbType.NVarChar),
                                    new SqlParameter("@ViewId", SqlDbType.Int),
                                    new SqlParameter("@SearchType", SqlDbType.NVarChar),
                                    new SqlParameter("@Scope", SqlDbType.NVarChar)
                                   };
                prams[0].Value = pageClassName;
                prams[1].Value = viewId;
                prams[2].Value = searchType;
                prams[3].Value = currScope;


                string sql =
                    @"delete from SysReportColSetting where SysReportId = @SysReportId and ViewId= @ViewId and searchType=@SearchType and Scope = @Scope";
                // Execute returns the affected row count, which is turned into a bool here.
                return Context.Execute(sql, prams) > 0 ? true : false;
            }
            else
            {
                SqlParameter[] prams = {
                                    new SqlParameter("@SysReportId", SqlDbType.NVarChar),
                                    new SqlParameter("@ViewId", SqlDbType.Int),
                                    new SqlParameter("@SearchType", SqlDbType.NVarChar),
                                    new SqlParameter("@UserId", SqlDbType.NVarChar)
                                   };
                prams[0].Value = pageClassName;
                prams[1].Value = viewId;
                prams[2].Value = searchType;
                prams[3].Value = userId;

                // The Scope literal '0' is fixed, so currScope values other than "1" all delete
                // the same set of per-user rows.
                string sql =
                    @"delete from SysReportColSetting where SysReportId = @SysReportId and ViewId= @ViewId and searchType=@SearchType and UserId = @UserId and Scope = '0'";
                return Context.Execute(sql, prams) > 0 ? true : false;
            }
            return false;
        }

        /// <summary>
        /// The row is matched by Id together with UserId and searchType, so an Id that belongs to
        /// another user or search type is left unchanged. Every other listed column, including
        /// Scope, is overwritten.
        /// </summary>
        public void UpdateReportColSetting(string SysReportId, int ViewId, string ColName, int DisplayIndex, bool IsVisible, bool IsFrozen, String Title, int Width, int Id, bool IsPrintable, string BranchRegionId, string userId, string searchType, string Scope)
        {
            SqlParameter[] prams =
                {
                    new SqlParameter("@SysReportId", SqlDbType.NVarChar),
                    new SqlParameter("@ViewId", SqlDbType.Int),
                    new SqlParameter("@ColName", SqlDbType.NVarChar),
                    new SqlParameter("@IsVisible", SqlDbType.Bit),
                    new SqlParameter("@IsPrintable", SqlDbType.Bit),
                    new SqlParameter("@Width", SqlDbType.Int),
                    new SqlParameter("@Title", SqlDbType.NVarChar),
                    new SqlParameter("@DisplayIndex", SqlDbType.Int),
                    new SqlParameter("@BranchRegionId", SqlDbType.NVarChar),
                    new SqlParameter("@IsFrozen", SqlDbType.Bit),
                    new SqlParameter("@Id", SqlDbType.Int),
                    new SqlParameter("@UserId", SqlDbType.NVarChar),
                    new SqlParameter("@SearchType", SqlDbType.NVarChar),
                    new SqlParameter("@Scope", SqlDbType.NVarChar)
                };
            // Index positions follow the declaration order of prams; adding a parameter means
            // updating both places.
            prams[0].Value = SysReportId;
            prams[1].Value = ViewId;
            prams[2].Value = ColName;
            prams[3].Value = IsVisible;
            prams[4].Value = IsPrintable;
            prams[5].Value = Width;
            prams[6].Value = Title;
            prams[7].Value = DisplayIndex;
            prams[8].Value = BranchRegionId;
            prams[9].Value = IsFrozen;
            prams[10].Value = Id;
            prams[11].Value = userId;
            prams[12].Value = searchType;
            prams[13].Value = Scope;
            string sql =
                @"update SysReportColSetting SET SysReportId = @SysReportId
                                ,ViewId = @ViewId
                                ,ColName = @ColName 
                                ,IsVisible = @IsVisible
                                ,IsPrintable= @IsPrintable 
                                ,Width = @Width
                                ,Title = @Title 
                                ,DisplayIndex = @DisplayIndex 
                                ,BranchRegionId= @BranchRegionId 
                                ,IsFrozen= @IsFrozen
                                ,Scope= @Scope
                                WHERE Id=@Id and UserId=@UserId and searchType=@SearchType;";

            Context.Execute(sql, prams.ToArray());
           
        }
    }
}
