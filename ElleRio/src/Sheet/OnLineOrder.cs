/*
 * Holds an online order as plain serializable data: an OnLineOrder header with branch, member,
 * payment, delivery and contact fields, and a list of OnLineOrderEntry item lines. Neither type
 * has methods, so totals and line amounts are set by callers, and nothing here checks them against
 * each other.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace ElleRio.Sheet
{
    public class OnLineOrder
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string PayFlag { get; set; }
        [DataMember]
        public string PickUpType { get; set; }
        [DataMember]
        public string VipId { get; set; }
        [DataMember]
        public string Status { get; set; }
        [DataMember]
        public string OperId { get; set; }
        /// <summary>
        /// DateTime is a value type, so an unset CreateDate reads as DateTime.MinValue, not null.
        /// </summary>
        [DataMember]
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// Amount, PayAmount and DeliveryFee are independent doubles; no code here derives
        /// PayAmount from the other two.
        /// </summary>
        [DataMember]
        public double Amount { get; set; }
        [DataMember]
        public double PayAmount { get; set; }
        [DataMember]
        public double DeliveryFee { get; set; }
        [DataMember]
        public string Linkman { get; set; }
        /// <summary>
        /// Like CreateDate, an unset DeliveryDate defaults to DateTime.MinValue rather than being
        /// absent.
        /// </summary>
        [DataMember]
        public DateTime DeliveryDate { get; set; }
        [DataMember]
        public string Memo { get; set; }
        [DataMember]
        public string Address { get; set; }
        [DataMember]
        public string ContactTel { get; set; }
        [DataMember]
        public string OldSheetNo { get; set; }
        [DataMember]
        public string VoucherId { get; set; }
        /// <summary>
        /// The list starts as null, so code that reads an order with no lines assigned must check
        /// for null before iterating.
        /// </summary>
        [DataMember]
        public List<OnLineOrderEntry> OnLOrderList { get; set; }

        //mrt 1064 超市、门店必须支持微信订单
        /// <summary>
        /// 是新微信订单
        /// </summary>
        [DataMember]
        public string isNewWxOrder { get; set; }
    }

    /// <summary>
    /// One item line of an online order. Sequence is a double here. SaleAmt is stored as given and
    /// is not computed from SaleQty and SalePrice, so a caller that changes the quantity or price
    /// must also set SaleAmt.
    /// </summary>
    public class OnLineOrderEntry
    {
        /// <summary>
        /// 单据标识
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
        /// <summary>
        /// 顺序号
        /// </summary>
        [DataMember]
        public double Sequence { get; set; }
        /// <summary>
        /// 货品[ss_item] Id
        /// </summary>
        [DataMember]
        public string ItemId { get; set; }
        /// <summary>
        /// 货品条码
        /// </summary>
        [DataMember]
        public string Barcode { get; set; }
        /// <summary>
        /// 货品名称
        /// </summary>
        [DataMember]
        public string ItemName { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [DataMember]
        public string UnitId { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [DataMember]
        public string UnitName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [DataMember]
        public string Size { get; set; }
        /// <summary>
        /// 零售数量
        /// </summary>
        [DataMember]
        public double SaleQty { get; set; }
        /// <summary>
        /// 原价
        /// </summary>
        [DataMember]
        public double OriginalPrice { get; set; }
        /// <summary>
        /// 售价
        /// </summary>
        [DataMember]
        public double SalePrice { get; set; }
        /// <summary>
        /// 售价金额
        /// </summary>
        [DataMember]
        public double SaleAmt { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo { get; set; }
        /// <summary>
        /// pos 打印标记
        /// </summary>
        [DataMember]
        public string PosPrintFlag { get; set; }
    }
}
