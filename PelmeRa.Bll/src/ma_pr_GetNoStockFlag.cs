using LanteTec.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// NoStockFlag starts at 0, which means enough stock, so a flag never set reads as stock
    /// available.
    /// </summary>
    [Proc("ma_pr_GetNoStockFlag")]
    public class ma_pr_GetNoStockFlag : StoredProc
    {
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WareHouseId;
        /// <summary>
        /// 商品编码
        /// </summary>
        public string ItemId;
        /// <summary>
        /// 商品编码和数量 格式 商品编码_数量 , 10501101258_1 
        /// </summary>
        public string itemIdAndQty;
        /// <summary>
        /// 0 表示有足够的即时库存，1 表示即时库存不足
        /// </summary>
        public int NoStockFlag;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Msg;

    }
}
