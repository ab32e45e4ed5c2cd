/*
 * Maps requisition templates and their item lines. Each line belongs to a template through
 * TemplateId and carries a minimum and maximum request quantity. A line's barcode, prices, size
 * factor and delivery unit come from the Item row found by ItemId, so they follow the current item
 * record and are not stored on the line. OperDate is kept here as a string, not a DateTime.
 */
using System.Collections.Generic;

using LanteTec.Model;

namespace PelmeRa.Model.Delivery
{
    [Desc("要货模板"), Table("EnquiryTemplate")]
    public class EnquiryTemplate : Entity
    {
        [PK, Desc("模板编码")]
        public string Id { get; set; }
        [Desc("模板名称")]
        public string Name { get; set; }
        [Desc("制单人编码")]
        public string OperId { get; set; }
        [Desc("制单日期")]
        public string OperDate { get; set; }
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        //子表
        [OneToMany("TemplateId")]
        public List<EnquiryTemplateEntry> Details { get { return base.GetChildren<EnquiryTemplateEntry>("Details"); } }
    }

    /// <summary>
    /// The unit join goes through the item's DeliveryUnit, not a unit picked on the line, so
    /// DeliveryUnitName is the item's delivery unit. Id is the joined item's Id: it equals ItemId
    /// when the item exists and is null when no Item row matches.
    /// </summary>
    [Desc("要货模板子表"), Table("EnquiryTemplateEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = b.DeliveryUnit 
                   ")]
    public class EnquiryTemplateEntry : Entity
    {
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        [Desc("单据编号")]//这里取单据编码，外面方便ToMaster
        public string TemplateId { get; set; }
        [Desc("序号")]
        public int Sequence { get; set; }
        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("最小要货数量"), Precision(3)]
        public double MinActualQty { get; set; }
        [Desc("最大要货数量"), Precision(3)]
        public double MaxActualQty { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        //----------------
        [Desc("商品编码"), Derive("b.Id")]
        public string Id { get; set; }
        [Desc("国际条码"), Derive("b.Barcode")]
        public string Barcode { get; set; }
        [Desc("商品名称"), Derive("b.Name")]
        public string Name { get; set; }
        [Derive("b.ProductPlace")]
        public string ProductPlace { get; set; }
        [Desc("配送单位"), Derive("c.Name")]
        public string DeliveryUnitName { get; set; }
        [Desc("配送规格"), Derive("b.DeliveryUnitFactor")]
        public double DeliveryUnitFactor { get; set; }
        [Desc("零售价"), Derive("b.RetailPrice"), Precision(4)]
        public double RetailPrice { get; set; }
        [Desc("会员价"), Derive("b.VipPrice")]
        public double VipPrice { get; set; }
        [Desc("配送价"), Derive("b.DeliveryPrice"), Precision(4)]
        public double DeliveryPrice { get; set; }
    }
}
