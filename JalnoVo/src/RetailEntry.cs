namespace JalnoVo
{
    /// <summary>
    /// RetailEntry
    /// </summary>
    public class RetailEntry
    {
        /// <summary>
        /// Plain fields, not properties, so any code that binds or maps only properties skips them;
        /// they are still filled by direct assignment.
        /// </summary>
        public string ItemPriceStatus;
        public bool IsFresh;
        public string PresentFlag;
        public string ParentId;
        public string DeliveryBranchId;
        public string GiftNo;
        public string GiftDiscountNo;
        public string PosPrintFlag;

        #region -> 属性
        /// <summary>
        /// FlowId
        /// </summary>
        public double FlowId { get; set; }
        /// <summary>
        /// SheetId
        /// </summary>
        public string SheetId { get; set; }
        /// <summary>
        /// Sequence
        /// </summary>
        public int Sequence { get; set; }
        /// <summary>
        /// ItemId
        /// </summary>
        public string ItemId { get; set; }
        /// <summary>
        /// ItemClsId
        /// </summary>
        public string ItemClsId { get; set; }
        /// <summary>
        /// ItemBrandId
        /// </summary>
        public string ItemBrandId { get; set; }
        /// <summary>
        /// BarCode
        /// </summary>
        public string BarCode { get; set; }
        /// <summary>
        /// SubName
        /// </summary>
        public string SubName { get; set; }
        /// <summary>
        /// ItemName
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// ItemSize
        /// </summary>
        public string ItemSize { get; set; }
        /// <summary>
        /// UnitId
        /// </summary>
        public string UnitId { get; set; }
        /// <summary>
        /// UnitName
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// ActualQty
        /// </summary>
        public double ActualQty { get; set; }
        /// <summary>
        /// 重量
        /// </summary>
        public double ActualWeight { get; set; }
        /// <summary>
        /// 生鲜或者称重商品
        /// </summary>
        public bool FreshNeedWeighing { get; set; }
        /// <summary>
        /// 打印小票重量显示
        /// </summary>
        public string PrintActualQty { get; set; }
        /// <summary>
        /// OriginalPrice
        /// </summary>
        public double OriginalPrice { get; set; }
        /// <summary>
        /// ActualPrice
        /// </summary>
        public double ActualPrice { get; set; }
        /// <summary>
        /// SubAmt
        /// </summary>
        public double SubAmt { get; set; }
        /// <summary>
        /// VipRetailPrice
        /// </summary>
        public double VipRetailPrice { get; set; }
        /// <summary>
        /// VipDiscountAmt
        /// </summary>
        public double VipDiscountAmt { get; set; }
        /// <summary>
        /// AssistantId
        /// </summary>
        public string AssistantId { get; set; }
        /// <summary>
        /// Display name that goes with AssistantId; nothing here keeps the two in step, so whoever
        /// sets one sets both.
        /// </summary>
        public string AssistantName { get; set; }
        /// <summary>
        /// CommissionAmt
        /// </summary>
        public double CommissionAmt { get; set; }
        /// <summary>
        /// PromotionFlag
        /// </summary>
        public string PromotionFlag { get; set; }
        /// <summary>
        /// PromotionSheet
        /// </summary>
        public string PromotionSheet { get; set; }
        /// <summary>
        /// TaxRate
        /// </summary>
        public double TaxRate { get; set; }
        /// <summary>
        /// Memo
        /// </summary>
        public string Memo { get; set; }
        /// <summary>
        /// CommisionOper
        /// </summary>
        public string CommisionOper { get; set; }
        /// <summary>
        /// InvoiceFlag
        /// </summary>
        public string InvoiceFlag { get; set; }
        /// <summary>
        /// Free string with no rule applied in this type.
        /// </summary>
        public string PickUpType { get; set; }
        /// <summary>
        /// UnitFactor
        /// </summary>
        public double UnitFactor { get; set; }
        /// <summary>
        /// 是否存在条码单位
        /// </summary>
        public bool IsItemBarcodeUnit { get; set; }
        /// <summary>
        /// AllPromotionSheet
        /// </summary>
        public string AllPromotionSheet { get; set; }
        /// <summary>
        /// PromotionIntegralFlag
        /// </summary>
        public string PromotionIntegralFlag { get; set; }
        /// <summary>
        /// PromotionIntegralSet
        /// </summary>
        public double PromotionIntegralSet { get; set; }
        /// <summary>
        /// spec
        /// </summary>
        public string spec { get; set; }
        /// <summary>
        /// Free string flag; the type checks none of its values.
        /// </summary>
        public string CardPaymentFlag { get; set; }
        /// <summary>
        /// ItemIntegral
        /// </summary>
        public double ItemIntegral { get; set; }
        /// <summary>
        /// 单品折扣金额
        /// </summary>
        public double UnitDiscountAmt { get; set; }
        /// <summary>
        /// 礼品券号（当使用的礼品券是本孤品会产生一条对应的数据）
        /// </summary>
        public string YsCashGiftNo { get; set; }
        /// <summary>
        /// 礼品券折扣（当使用的礼品券是本孤品会产生一条对应的数据）
        /// </summary>
        public double YsDiscountAmt { get; set; }
        /// <summary>
        /// 是否有最高使用金额限制
        /// </summary>
        public bool CanUseLimit { get; set; }
        /// <summary>
        /// 存在最高金额限制时 本品可用最高金额
        /// </summary>
        public double MaxUseLimit { get; set; }
        /// <summary>
        /// S组合Z子商品
        /// </summary>
        public string ComboFlag { get; set; }
        /// <summary>
        /// 子商品对应的组合商品编号
        /// </summary>
        public string ComboItemId { get; set; }
        /// <summary>
        /// 组合子商品对应的组合商品的SEQ
        /// </summary>
        public int ComboItemSequence { get; set; }
        #endregion
    }
}
