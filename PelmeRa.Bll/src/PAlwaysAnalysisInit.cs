/*
 * Gives only a report id string to Sys_Pr_Report_Init_AlwaysAnalysis, and the class holds no
 * logic.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// 常用分析报表 初始化
    /// </summary>
    [Proc("Sys_Pr_Report_Init_AlwaysAnalysis")]
    public class PAlwaysAnalysisInit : StoredProc
    {
        public string RptId;
    }
}
