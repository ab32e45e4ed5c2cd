using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// ReturnActualPrice is a decimal that starts at 0, so a price never set reads as zero, not
    /// missing. ItemId and Barcode are separate inputs.
    /// </summary>
    [Proc("Dm_Pr_Get_Item_DeliveryPrice")]
    public class DeliveryPrice : StoredProc
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public string SheetType;
        /// <summary>
        /// 发出的门店号
        /// </summary>
        public string BranchId;
        /// <summary>
        /// 接收订单的门店
        /// </summary>
        public string DestBranchId;
        /// <summary>
        /// 商品号
        /// </summary>
        public string ItemId;
        /// <summary>
        /// 商品条码
        /// </summary>
        public string Barcode;
        /// <summary>
        /// 返回 实际计算的价格
        /// </summary>
        public decimal ReturnActualPrice;
    }
}
