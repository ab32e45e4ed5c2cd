using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    ///	表名称: RetailEntry
    ///	描述:零售交易明细
    /// </summary>
    [DataContractAttribute]
    public class RetailEntryEntity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [DataMemberAttribute]
        public string FlowId { get; set; }

        /// <summary>
        /// 销售交易单号
        /// </summary>
        [DataMemberAttribute]
        public string SheetId { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [DataMemberAttribute]
        public int Sequence { get; set; }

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
        /// 商品条码
        /// </summary>
        [DataMemberAttribute]
        public string Barcode { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [DataMemberAttribute]
        public double ActualQty { get; set; }

        /// <summary>
        /// 原价
        /// </summary>
        [DataMemberAttribute]
        public double OriginalPrice { get; set; }

        /// <summary>
        /// 实际价格
        /// </summary>
        [DataMemberAttribute]
        public double ActualPrice { get; set; }

        /// <summary>
        /// 零售实收金额
        /// </summary>
        [DataMemberAttribute]
        public double SubAmt { get; set; }

        /// <summary>
        /// 导购员
        /// </summary>
        [DataMemberAttribute]
        public string AssistantId { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [DataMemberAttribute]
        public string CommissionAmt { get; set; }

        /// <summary>
        /// 促销标志
        /// </summary>
        [DataMemberAttribute]
        public string PromotionFlag { get; set; }

        /// <summary>
        /// 促销单号
        /// </summary>
        [DataMemberAttribute]
        public string PromotionSheet { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        [DataMemberAttribute]
        public string TaxRate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMemberAttribute]
        public string Memo { get; set; }

        /// <summary>
        /// 提成人
        /// </summary>
        [DataMemberAttribute]
        public string CommisionOper { get; set; }

        /// <summary>
        /// 发票标志
        /// </summary>
        [DataMemberAttribute]
        public string InvoiceFlag { get; set; }

        /// <summary>
        /// 自提标志
        /// </summary>
        [DataMemberAttribute]
        public string PickUpType { get; set; }

        /// <summary>
        /// 配送门店编码
        /// </summary>
        [DataMemberAttribute]
        public string DeliveryBranchId { get; set; }

        /// <summary>
        /// 系数
        /// </summary>
        [DataMemberAttribute]
        public double UnitFactor { get; set; }

        /// <summary>
        /// 适用的促销单号
        /// </summary>
        [DataMemberAttribute]
        public string AllPromotionSheet { get; set; }

        /// <summary>
        /// 生鲜数量
        /// </summary>
        [DataMemberAttribute]
        public double FreshQty { get; set; }

        /// <summary>
        /// 生鲜是否需要称重
        /// </summary>
        [DataMemberAttribute]
        public bool FreshNeedWeighing { get; set; }

        /// <summary>
        /// 产品使用积分
        /// </summary>
        [DataMemberAttribute]
        public double ItemIntegral { get; set; }

        /// <summary>
        /// 单位优惠总额
        /// </summary>
        [DataMemberAttribute]
        public double UnitDiscountAmt { get; set; }

        /// <summary>
        /// 现金赠送编号
        /// </summary>
        [DataMemberAttribute]
        public string YsCashGiftNo { get; set; }
        /// <summary>
        /// 折扣额
        /// </summary>
        [DataMemberAttribute]
        public double YsDiscountAmt { get; set; }
        /// <summary>
        /// 赠送的满赠单号
        /// </summary>
        [DataMemberAttribute]
        public string GiftDiscountNo { get; set; }

        /// <summary>
        /// 组合标识
        /// </summary>
        [DataMemberAttribute]
        public string ComboFlag { get; set; }

        /// <summary>
        /// 组合编码商品
        /// </summary>
        [DataMemberAttribute]
        public string ComboItemId { get; set; }

        /// <summary>
        /// 组合编码序号
        /// </summary>
        [DataMemberAttribute]
        public int ComboItemSequence { get; set; }
    }
}
