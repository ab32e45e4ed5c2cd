/*
 * Identifies one sheet by type and id for the Bi_Pr_Get_PrintDataFromListToInfo procedure, and
 * both fields are strings left null until assigned.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Bi_Pr_Get_PrintDataFromListToInfo")]
    public class Bi_Pr_Get_PrintDataFromListToInfo : StoredProc
    {
        /// <summary>
        /// //单据类型
        /// </summary>
        public string SheetType;
        /// <summary>
        /// 单号
        /// </summary>
        public string SheetId;
    }
}
