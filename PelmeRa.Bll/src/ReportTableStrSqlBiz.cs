/*
 * Deletes a custom property by passing its code straight to ReportTableStrSqlDao, with no checks
 * in this layer.
 */
using PelmeRa.Dal.Report;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 自定义报表 业务逻辑
    /// </summary>
    public partial class ReportTableStrSqlBiz : EntityBiz<ReportTableStrSqlBiz, ReportTableStrSql>
    {
        /// <summary>
        /// 删除自定义属性(按映射键)
        /// </summary>
        public virtual void DeleteCustomProperty(string code)
        {
            Get<ReportTableStrSqlDao>().DeleteCustomProperty(code);
        }
    }
}
