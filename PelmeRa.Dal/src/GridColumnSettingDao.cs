/*
 * Stores grid column layouts per page. SysColSetting holds per-user or shared rows with order,
 * visibility, width, title and print and freeze flags, and SysDefColSetting holds each column's
 * default index, width and title. Rows are keyed by PageClassName, column name and an optional
 * searchType, which the read and delete methods compare as isnull(searchType,''). Reading prefers
 * a user's own rows and falls back to shared rows with empty UserId. Inserting writes to both
 * tables in one command, and the page and item deletes clear matching rows from both.
 */
using LanteTec.Dal;
using System.Data;
using System.Linq;
using PelmeRa.Model;
using System.Data.SqlClient;

namespace PelmeRa.Dal
{
    public class GridColumnSettingDao : BaseDao
    {
        /// <summary>
        /// 根据页面类名获取个人设置
        /// </summary>
        /// <param name="pageClassName"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public IDataReader ListByParamsD(string pageClassName, string userId, string searchType)
        {
            // The literal text "null" is handled like a missing search type, so both yield the
            // rows whose searchType is NULL or empty.
            if (string.IsNullOrEmpty(searchType) || searchType == "null")
            {
                searchType = "";
            }
            // IF EXISTS first probes for this user's rows; if at least one exists, only that
            // user's columns are returned, otherwise the shared rows whose UserId is NULL or
            // empty. Both branches sort by DisplayIndex. Because the default join compares
            // searchType with plain equality, a row whose searchType is NULL finds no default row,
            // and its Def columns come back NULL.
            string sql = @"IF EXISTS (select 1
    from SysColSetting a left join SysDefColSetting b 
    on a.PageClassName=b.PageClassName and a.ColName=b.ColName  and a.searchType = b.searchType
	WHERE a.PageClassName =@PageClassName  and UserId=@UserId and isnull(a.searchType,'')=@SearchType
)
BEGIN
	select a.Id,a.PageClassName,a.ColName,
    a.DisplayIndex,a.IsPrintable,a.IsVisible,
    a.Title,a.Width,
    b.DefDisplayIndex,b.DefTitle,b.DefWidth,a.UserId,a.IsFrozen
    from SysColSetting a left join SysDefColSetting b 
    on a.PageClassName=b.PageClassName and a.ColName=b.ColName  and a.searchType = b.searchType
	where a.PageClassName =@PageClassName and UserId=@UserId and isnull(a.searchType,'')=@SearchType
	order by a.DisplayIndex asc
END
ELSE
BEGIN 
	select a.Id,a.PageClassName,a.ColName,
    a.DisplayIndex,a.IsPrintable,a.IsVisible,
    a.Title,a.Width,
    b.DefDisplayIndex,b.DefTitle,b.DefWidth,a.UserId,a.IsFrozen
    from SysColSetting a left join SysDefColSetting b 
    on a.PageClassName=b.PageClassName and a.ColName=b.ColName  and a.searchType = b.searchType
	where a.PageClassName =@PageClassName and  isnull(UserId,'')='' and isnull(a.searchType,'')=@SearchType
	order by a.DisplayIndex asc
END";
            // Values are assigned below by array index, so the order here has to match those
            // assignments.
            SqlParameter[] paras = {
                new SqlParameter("@PageClassName",System.Data.SqlDbType.NVarChar),
                new SqlParameter("@UserId",System.Data.SqlDbType.NVarChar),
                new SqlParameter("@SearchType",System.Data.SqlDbType.NVarChar)
            };
            paras[0].Value = pageClassName;
            paras[1].Value = userId;
            paras[2].Value = searchType;

            return Context.GetRecordReader(sql, paras);
        }

        /// <summary>
        /// 修改表格列设置
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="pageClassName"></param>
        /// <param name="gridName"></param>
        /// <param name="displayIndex"></param>
        /// <param name="columnName"></param>
        /// <param name="isVisible"></param>
        /// <param name="title"></param>
        /// <param name="width"></param>
        /// <param name="originalWidth"></param>
        /// <param name="originalTitle"></param>
        /// <param name="isPrintable"></param>
        public void UpdateGridColumnSetting(string id, string pageClassName, string gridName, int displayIndex, string columnName,
            bool isVisible, string title, int width, int originalWidth, string originalTitle, bool isPrintable)
        {
            // Only SysColSetting is changed, matched by Id; the defaults in SysDefColSetting stay
            // as they were.
            string sql = @"update SysColSetting SET PageClassName = @PageClassName
                                  ,GridName = @GridName
                                  ,DisplayIndex = @DisplayIndex 
                                  ,IsVisible = @IsVisible 
                                  ,Width = @Width 
                                  ,Title = @Title 
                                  ,ColName = @ColName
                                ,IsPrintable = @IsPrintable
                                WHERE Id = @Id";
            // The index assignments below rely on these positions, so a new column must go into
            // the same slot in both places.
            SqlParameter[] paras = { 
                new SqlParameter("@PageClassName",System.Data.SqlDbType.NVarChar),
                new SqlParameter("@GridName",System.Data.SqlDbType.NVarChar),
                new SqlParameter("@DisplayIndex",System.Data.SqlDbType.Int),
                new SqlParameter("@IsVisible",System.Data.SqlDbType.Bit),
                new SqlParameter("@Width",System.Data.SqlDbType.Int),
                new SqlParameter("@Title",System.Data.SqlDbType.NVarChar),
                new SqlParameter("@ColName",System.Data.SqlDbType.NVarChar),
                new SqlParameter("@IsPrintable",System.Data.SqlDbType.Bit),
                new SqlParameter("@Id",System.Data.SqlDbType.NVarChar)
            };
            paras[0].Value = pageClassName;
            paras[1].Value = gridName;
            paras[2].Value = displayIndex;
            paras[3].Value = isVisible;
            paras[4].Value = width;
            paras[5].Value = title;
            paras[6].Value = columnName;
            paras[7].Value = isPrintable;
            paras[8].Value = id;
            this.Context.Execute(sql,paras);
        }

        /// <summary>
        /// 保存个人个性设置表格列信息
        /// </summary>
        /// <param name="pageClassName"></param>
        /// <param name="gridName"></param>
        /// <param name="displayIndex"></param>
        /// <param name="columnName"></param>
        /// <param name="isVisible"></param>
        /// <param name="title"></param>
        /// <param name="width"></param>
        /// <param name="originalDisplayIndex"></param>
        /// <param name="originalWidth"></param>
        /// <param name="originalTitle"></param>
        /// <param name="isPrintable"></param>
        /// <param name="userId"></param>
        /// <param name="IsFrozen"></param>
        /// <param name="searchType"></param>
        public void InsertGridColumnSetting(string pageClassName, string gridName, int displayIndex, string columnName,
            bool isVisible, string title, int width, int originalDisplayIndex, int originalWidth, string originalTitle, bool isPrintable, string userId, bool IsFrozen, string searchType = null)
        {
            // Two inserts run as one command: the user's column row, and a default row built from
            // the original index, width and title, both tagged with the same searchType. Each call
            // therefore adds one row to each table.
            string sql = @"insert into SysColSetting
                                        (PageClassName,GridName,DisplayIndex,IsVisible,Width,Title,ColName,IsPrintable, UserId, IsFrozen,searchType)
                                        values(@PageClassName,@GridName,@DisplayIndex,@IsVisible,@Width,@Title,@ColName,@IsPrintable,@UserId,@IsFrozen,@searchType);
                                        insert into SysDefColSetting
                                        (PageClassName,GridName,ColName,DefDisplayIndex,DefWidth,DefTitle,searchType)
                                          values(@PageClassName,@GridName,@ColName,@DefDisplayIndex,@DefWidth,@DefTitle,@searchType);";
            // Slots 8 to 10 carry the default values, and 11 to 13 carry UserId, IsFrozen and
            // searchType.
            SqlParameter[] paras = { 
                new SqlParameter("@PageClassName",System.Data.SqlDbType.NVarChar),
                new SqlParameter("@GridName",System.Data.SqlDbType.NVarChar),
                new SqlParameter("@DisplayIndex",System.Data.SqlDbType.Int),
                new SqlParameter("@IsVisible",System.Data.SqlDbType.Bit),
                new SqlParameter("@Width",System.Data.SqlDbType.Int),
                new SqlParameter("@Title",System.Data.SqlDbType.NVarChar),
                new SqlParameter("@ColName",System.Data.SqlDbType.NVarChar),
                new SqlParameter("@IsPrintable",System.Data.SqlDbType.Bit),
                new SqlParameter("@DefDisplayIndex",System.Data.SqlDbType.Int),
                new SqlParameter("@DefWidth",System.Data.SqlDbType.Int),
                new SqlParameter("@DefTitle",System.Data.SqlDbType.NVarChar),
                new SqlParameter("@UserId",System.Data.SqlDbType.NVarChar),
                new SqlParameter("@IsFrozen",System.Data.SqlDbType.Bit),
                new SqlParameter("@searchType",System.Data.SqlDbType.NVarChar)
            };
            paras[0].Value = pageClassName;
            paras[1].Value = gridName;
            paras[2].Value = displayIndex;
            paras[3].Value = isVisible;
            paras[4].Value = width;
            paras[5].Value = title;
            paras[6].Value = columnName;
            paras[7].Value = isPrintable;
            paras[8].Value = originalDisplayIndex;
            paras[9].Value = originalWidth;
            paras[10].Value = originalTitle;
            paras[11].Value = userId;
            paras[12].Value = IsFrozen;
            // searchType is stored as given, so null is written as NULL; the read and delete
            // methods fold NULL and '' together through isnull.
            paras[13].Value =searchType;
            this.Context.Execute(sql,paras);
        }

        /// <summary>
        /// 删除自定义表格列设置
        /// </summary>
        /// <param name="pageClassName">页面Id</param>
        /// <param name="userId"></param>
        /// <param name="searchType">查询类型（查询t2、查询t12、查询t72）</param>
        /// <param name="initIsPublic">初始化是否是公共模式</param>
        /// <returns></returns>
        public bool DeleteColSettingOfPage(string pageClassName, string userId = null, string searchType = null, bool initIsPublic = false)
        {
            // Null becomes '' so that the isnull(searchType,'') comparisons match rows stored with
            // either NULL or an empty value.
            if (string.IsNullOrEmpty(searchType))
            {
                searchType = "";
            }
            // initIsPublic selects the shared layout (UserId NULL or empty) instead of the given
            // user's rows. In both branches, every SysDefColSetting row for the page and
            // searchType is deleted as well.
            if (initIsPublic)
            {
                string sql = "delete from SysColSetting where PageClassName = @PageClassName and isnull(UserId,'') = '' and isnull(searchType,'')=@searchType ;" +
            "delete from SysDefColSetting where PageClassName = @PageClassName and isnull(searchType,'')=@searchType ";
                SqlParameter[] para = {
                    new SqlParameter("@PageClassName",System.Data.SqlDbType.NVarChar),
                    new SqlParameter("@UserId",System.Data.SqlDbType.NVarChar),
                    new SqlParameter("@searchType",System.Data.SqlDbType.NVarChar)
                };
                para[0].Value = pageClassName;
                para[1].Value = userId;
                para[2].Value = searchType;
                // The result is true when Context.Execute reports a count above zero for the
                // batch.
                return Context.Execute(sql, para) > 0;
            }
            else
            {
                // The user's rows are matched through isnull(UserId,''), so a user id of ''
                // targets the same rows as the shared branch.
                string sql = "delete from SysColSetting where PageClassName = @PageClassName and isnull(UserId,'') = @UserId and isnull(searchType,'')=@searchType ;" +
             "delete from SysDefColSetting where PageClassName = @PageClassName and isnull(searchType,'')=@searchType ";
                SqlParameter[] para = {
                    new SqlParameter("@PageClassName",System.Data.SqlDbType.NVarChar),
                    new SqlParameter("@UserId",System.Data.SqlDbType.NVarChar),
                    new SqlParameter("@searchType",System.Data.SqlDbType.NVarChar)
                };
                para[0].Value = pageClassName;
                para[1].Value = userId;
                para[2].Value = searchType;
                return Context.Execute(sql, para) > 0;
            }

        }

        /// <summary>
        /// 删除自定义表格列设置项
        /// </summary>
        /// <param name="pageClassName"></param>
        /// <param name="colName"></param>
        /// <param name="userId"></param>
        /// <param name="searchType"></param>
        /// <returns></returns>
        public bool DeleteColSettingItem(string pageClassName, string colName, string userId, string searchType = null)
        {
            if (string.IsNullOrEmpty(searchType))
            {
                searchType = "";
            }
            // Removes one column for one user, comparing UserId directly so rows with a NULL
            // UserId are not matched. It also removes that column's default row, which is shared
            // by every user of the page and searchType.
            string sql = @"delete from SysColSetting where PageClassName = @PageClassName And ColName= @ColName And UserId = @UserId and isnull(searchType,'')=@searchType;;
                                         delete from SysDefColSetting where PageClassName = @PageClassName  And ColName= @ColName and isnull(searchType,'')=@searchType;";
            SqlParameter[] paras = {
                               new SqlParameter("@PageClassName",System.Data.SqlDbType.NVarChar),
                               new SqlParameter("@ColName",System.Data.SqlDbType.NVarChar),
                               new SqlParameter("@UserId",System.Data.SqlDbType.NVarChar),
                               new SqlParameter("@searchType",System.Data.SqlDbType.NVarChar)
                           };
            paras[0].Value = pageClassName;
            paras[1].Value = colName;
            paras[2].Value = userId;
            paras[3].Value = searchType;
            // Returns true when Context.Execute reports a count above zero.
            return Context.Execute(sql, paras) > 0;
        }
        /// <summary>
        /// 打印模版选项
        /// </summary>
        /// <param name="pageId"></param>
        /// <returns></returns>
        public IDataReader ListPrintableByParams(string pageId)
        {
            // Lists the page's columns whose IsPrintable equals '0', excluding the one titled
            // '序号', in display order. The join here ignores searchType, so a column with default
            // rows under several search types can appear once for each of them.
            string sql = @" select a.Id,a.PageClassName,a.ColName,
                                    a.DisplayIndex,a.IsPrintable,a.IsVisible,
                                    a.Title,a.Width,
                                    b.DefDisplayIndex,b.DefTitle,b.DefWidth
                                    from SysColSetting a left join SysDefColSetting b 
                                    on a.PageClassName=b.PageClassName and a.ColName=b.ColName 
                                where a.PageClassName = @PageClassName and a.IsPrintable='0' and Title<>'序号' 
                                order by a.DisplayIndex asc";

            // A null pageId is bound as ''.
            SqlParameter[] paras = {
                new SqlParameter("@PageClassName", (object)pageId ?? "")
            };

            return Context.GetRecordReader(sql, paras);
        }
    }
}
