/*
 * Deletes the print field settings of every PrintMainSetting row for a page class through a
 * subquery on RptId, with the page class inlined by SqlUtil.GetSQLValue.
 */
using System.Linq;
using LanteTec.Dal;
using System.Data.SqlClient;
using ZalvoRa.Core;

 
namespace PelmeRa.Dal
{
    /// <summary>
    /// 打印字段设置数据库连接
    /// </summary> 
    public class PrintFieldSettingDao : BaseDao
    {
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="pageClass"></param>
        public void DeleteByPageClassName(string pageClass)
        {
            string sqlstr = string.Format(@"delete from PrintFieldSetting where RptId in 
(select Id from PrintMainSetting where PageClassName={0})", SqlUtil.GetSQLValue(pageClass));
            base.Context.Execute(sqlstr);
        }
    }
}
