/*
 * Maintains print templates and their column settings. A template in PrintTemplate is keyed by
 * TargetFileName and TemplateTitle, while its columns in PrintColSetting use PageClassName and
 * TemplateTitle, so the page class name is stored as the target file name. PrintFlag '1' marks the
 * default template: SelectDefaultTemplateTitle reads it and ClearPrintFlag resets it. IsScale
 * holds the print mode, read by GetPrintMode and written by SavePrintMode.
 */
using System.Linq;
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    public class PrintTemplateDao : BaseDao
    {
        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="PageClassName"></param>
        /// <param name="TemplateTitle"></param>
        /// <returns></returns>
        public bool DeleteTemplate(string PageClassName, string TemplateTitle)
        {
            SqlParameter[] ps = new SqlParameter[3] { 
                new SqlParameter("@TargetFileName",SqlDbType.NVarChar),
                new SqlParameter("@TemplateTitle",SqlDbType.NVarChar),
                new SqlParameter("@PageClassName",SqlDbType.NVarChar)
            };
            // PageClassName is bound twice: as @TargetFileName for the template row and as
            // @PageClassName for the column rows.
            ps[0].Value = PageClassName;
            ps[1].Value = TemplateTitle;
            ps[2].Value = PageClassName;
            // Both deletes run in one batch, and the method returns true when Execute gives a
            // positive count.
            return Context.Execute("delete from PrintTemplate where TargetFileName = @TargetFileName and TemplateTitle = @TemplateTitle;"
                + "delete from PrintColSetting where PageClassName = @PageClassName and TemplateTitle = @TemplateTitle;", ps) > 0;
        }

        /// <summary>
        /// 删除打印列设置
        /// </summary>
        /// <param name="PageClassName"></param>
        /// <param name="TemplateTitle"></param>
        /// <returns></returns>
        public bool DeletePrintColSetting(string PageClassName, string TemplateTitle)
        {
            SqlParameter[] ps = new SqlParameter[2] { 
                new SqlParameter("@PageClassName",SqlDbType.NVarChar),
                new SqlParameter("@TemplateTitle",SqlDbType.NVarChar)
            };
            ps[0].Value = PageClassName;
            ps[1].Value = TemplateTitle;
            // Removes only the column settings and leaves the template row in place.
            return Context.Execute("delete from PrintColSetting where PageClassName = @PageClassName and TemplateTitle = @TemplateTitle;", ps) > 0;
        }

        /// <summary>
        /// InsertPrintColSetting
        /// </summary>
        /// <param name="pageClassName"></param>
        /// <param name="templateTitle"></param>
        /// <param name="gridName"></param>
        /// <param name="colName"></param>
        /// <param name="isVisible"></param>
        public void InsertPrintColSetting(string pageClassName, string templateTitle, string gridName, string colName, bool isVisible, int width, string title, int DisplayIndex)
        {
            SqlParameter[] ps = new SqlParameter[8] { 
                new SqlParameter("@PageClassName",SqlDbType.NVarChar),
                new SqlParameter("@TemplateTitle",SqlDbType.NVarChar),
                new SqlParameter("@GridName",SqlDbType.NVarChar),
                new SqlParameter("@ColName",SqlDbType.NVarChar),
                new SqlParameter("@IsVisible",SqlDbType.Bit),
                new SqlParameter("@Width",SqlDbType.Int),
                new SqlParameter("@Title",SqlDbType.NVarChar),
                new SqlParameter("@DisplayIndex",SqlDbType.Int)
            };
            // Values are assigned by position, so their order must match the parameter array
            // above.
            ps[0].Value = pageClassName;
            ps[1].Value = templateTitle;
            ps[2].Value = gridName;
            ps[3].Value = colName;
            ps[4].Value = isVisible;
            ps[5].Value = width;
            ps[6].Value = title;
            ps[7].Value = DisplayIndex;

            Context.Execute(@"insert into PrintColSetting
                                        (PageClassName,TemplateTitle,GridName ,ColName,IsVisible,Width,Title,DisplayIndex)
                                        values(@PageClassName,@TemplateTitle,@GridName,@ColName,@IsVisible,@Width,@Title,@DisplayIndex)", ps);
        }

        /// <summary>
        /// 查询默认模板
        /// </summary>
        /// <param name="pageClassName"></param>
        /// <returns></returns>
        public string SelectDefaultTemplateTitle(string pageClassName)
        {
            // There is no ORDER BY, so if several templates of a target are flagged, the query
            // does not fix which title comes back.
            string strSql = "select top 1 TemplateTitle from PrintTemplate where PrintFlag='1' and TargetFileName=@TargetFileName";

            return BaseUtil.VarToStr(Context.GetScalar(strSql, new SqlParameter[] { new SqlParameter("@TargetFileName", BaseUtil.VarToStr(pageClassName)) }));
        }
        /// <summary>
        /// 清除旧的打印单
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public int ClearPrintFlag(string type)
        {
            // Resets PrintFlag to '0' on every template of the target and returns the affected
            // count. Afterwards, SelectDefaultTemplateTitle finds no flagged row for that target.
            string sql = "update printtemplate set printFlag ='0' where  TargetFileName=@TargetFileName";
            return Context.Execute(sql, new SqlParameter[] { new SqlParameter("@TargetFileName", BaseUtil.VarToStr(type)) });
        }

        /// <summary>
        /// 获取打印模式
        /// </summary>
        /// <param name="sysReportId"></param>
        /// <param name="viewId"></param>
        /// <returns></returns>
        public string GetPrintMode(string sysReportId, string viewId)
        {
            string sql = @"SELECT IsScale FROM PrintTemplate WHERE TargetFileName = @TargetFileName AND TemplateTitle = @TemplateTitle";
            // The template is matched on target and title, and its IsScale value is returned as a
            // string. Null arguments are bound as empty strings.
            return BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter[] {
                new SqlParameter("@TargetFileName", sysReportId ?? ""),
                new SqlParameter("@TemplateTitle", viewId ?? "")
            }));
        }

        /// <summary>
        /// 保存打印模式
        /// </summary>
        /// <param name="sysReportId"></param>
        /// <param name="viewId"></param>
        /// <param name="printMode"></param>
        /// <param name="IsExistPrintMode"></param>
        /// <returns></returns>
        public int SavePrintMode(string sysReportId, int viewId, string printMode, bool IsExistPrintMode)
        {
            // The caller's flag, not a lookup here, decides between inserting a new template row
            // and updating an existing one.
            if (!IsExistPrintMode)
            {
                // viewId is stored as text in both TemplateFileName and TemplateTitle: viewId 5
                // gives "5" in each. The update branch and GetPrintMode later match that value as
                // TemplateTitle.
                string sql = @"INSERT INTO dbo.PrintTemplate (TemplateFileName ,TemplateTitle ,TargetFileName, IsScale) VALUES (@ViewId , @ViewId ,@TargetFileName ,@IsScale)";
                return Context.Execute(sql, new SqlParameter[] {
                    new SqlParameter("@ViewId", viewId.ToString()),
                    new SqlParameter("@TargetFileName", sysReportId ?? ""),
                    new SqlParameter("@IsScale", printMode ?? "")
                });
            }
            else
            {
                // Only IsScale changes, on the row found by target and the text form of viewId.
                // The method returns the affected count, which is 0 when no such row exists.
                string sql = @"UPDATE dbo.PrintTemplate SET IsScale = @IsScale WHERE TargetFileName = @TargetFileName AND TemplateTitle = @ViewId";
                return Context.Execute(sql, new SqlParameter[] {
                    new SqlParameter("@IsScale", printMode ?? ""),
                    new SqlParameter("@TargetFileName", sysReportId ?? ""),
                    new SqlParameter("@ViewId", viewId.ToString())
                });
            }
        }
    }
}
