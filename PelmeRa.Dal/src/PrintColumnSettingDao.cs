/*
 * Reads the print column settings for one page class and template title, ordered by DisplayIndex
 * so the columns come back in print order.
 */
using System.Linq;
using LanteTec.Dal;
using System.Data;
using ZalvoRa.Core;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace PelmeRa.Dal
{
    public class PrintColumnSettingDao : BaseDao
    {
        /// <summary>
        /// 按页面和模板查询打印列设置
        /// </summary>
        /// <param name="pageId"></param>
        /// <param name="templateTitle"></param>
        /// <returns></returns>
        public IDataReader ListByParamsD(string pageId, string templateTitle)
        {
            string sql = @" select a.Id,a.PageClassName,a.ColName,
                                    a.DisplayIndex,a.IsVisible,
                                    a.Title,a.Width
                                    from PrintColSetting a 
                                where a.PageClassName = @PageClassName and a.TemplateTitle = @TemplateTitle 
                                order by a.DisplayIndex asc";
            // A null page or title is bound as an empty string, so it matches only rows stored
            // with that empty value.
            return Context.GetRecordReader(sql, new SqlParameter[] {
                new SqlParameter("@PageClassName", pageId ?? ""),
                new SqlParameter("@TemplateTitle", templateTitle ?? "")
            });
        }
    }
}
