/*
 * Carries an item class, a branch, an item and a stock negative setting for
 * ma_pr_GetStockNegative, all as strings that stay null until set.
 */
using LanteTec.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("ma_pr_GetStockNegative")]
    public class ma_pr_GetStockNegative : StoredProc
    {
        
        /// <summary>
        /// 初始化库存负管控
        /// </summary>
        public string ItemClsId;
        public string BranchId;
        /// <summary>
        /// 负库存报警
        /// 0：报警，1：报警且不允许销售
        /// </summary>
        public string StockNegative;
        public string ItemId;
    }
}
