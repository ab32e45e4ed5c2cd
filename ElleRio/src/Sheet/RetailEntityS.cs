using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 小鹅通零售订单
    /// </summary>
    [DataContractAttribute]
    public class RetailEntityS
    {
        /// <summary>
        /// 门店名称
        /// </summary>
        [DataMemberAttribute]
        public string BranchName { get; set; }
        /// <summary>
        /// 会员号码
        /// </summary>
        [DataMemberAttribute]
        public string VipId { get; set; }
        /// <summary>
        /// 销售单号
        /// </summary>
        [DataMemberAttribute]
        public string SheetId { get; set; }
        /// <summary>
        /// 制单日时间
        /// </summary>
        [DataMemberAttribute]
        public string OperDate { get; set; }
        /// <summary>
        /// 销售方式
        /// </summary>
        [DataMemberAttribute]
        public string SellWayName { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        [DataMemberAttribute]
        public string ItemId { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [DataMemberAttribute]
        public string ItemName { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        [DataMemberAttribute]
        public string ActualQty { get; set; }
        /// <summary>
        /// 零售价格
        /// </summary>
        [DataMemberAttribute]
        public string ActualPrice { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        [DataMemberAttribute]
        public string SubAmt { get; set; }
        /// <summary>
        /// 销售员姓名
        /// </summary>
        [DataMemberAttribute]
        public string CashierName { get; set; }
    }
}
