/*
 * Passes an item id string and an integer status to Bi_Pr_Modify_BOMFormula.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Bi_Pr_Modify_BOMFormula")]
    public class Bi_Pr_Modify_BOMFormula : StoredProc
    {
        /// <summary>
        /// //打开页面，需物理删除的商品号
        /// </summary>
        public string ItemIds;
        /// <summary>
        /// Status is an int, so it is 0 when the caller never sets it.
        /// </summary>
        public int Status;
    }
}
