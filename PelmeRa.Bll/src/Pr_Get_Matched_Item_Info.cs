/*
 * Pairs a search keyword with a matched item key for Pr_Get_Matched_Item_Info, and this class does
 * not validate either string.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Pr_Get_Matched_Item_Info")]
    public class Pr_Get_Matched_Item_Info : StoredProc
    {
        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string SearchStr;
        /// <summary>
        /// 搜索商品的主键
        /// </summary>
        public string MatchedItemid;
    }
}
