using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// 生成新的报表配置，然后进行配置数据
    /// </summary>
    [Proc("Sys_Pr_ReportCustomGet")]
    public class Sys_Pr_ReportCustomGet : StoredProc
    {
        /// <summary>
        /// 自定义报表编码
        /// </summary>
        public string ReportCustomKey;
    }
}
