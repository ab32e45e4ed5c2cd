using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// 获取自定义报表的SQL语句
    /// </summary>
    [Proc("Rpt_Pr_Get_RptStrSqlCustom")]
    public class Rpt_Pr_Get_RptStrSqlCustom : StoredProc
    {
        /// <summary>
        /// 内置报表编号
        /// </summary>
        public string SysReportId;
        /// <summary>
        /// 内置报表菜单地址
        /// </summary>
        public string funcUrl;
    }
}
