/*
 * Maps a delivery note header and its item lines to the DeliveryNote and DeliveryNoteEntry tables.
 * The header table is aliased a, and every other alias is declared in the JoinTables strings.
 * Stored columns are plain properties, while properties marked Derive carry SQL expressions over
 * those aliases. Names, phone numbers, customer details and labels are therefore read from joined
 * tables rather than kept on the note. The header reaches the retail sale through VoucherId, and
 * through that sale the member, the customer record and a payment row. Each entry reaches the
 * item, its units and any barcode-specific unit, and entries are tied to their header by SheetId
 * through Details.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// Every join is a left join, so a note whose branch, operators, retail sale or customer row is
    /// missing still loads, with the matching Derive properties null. The RetailPay join keeps only
    /// rows with PayWay 'Y'. The vip join depends on the Retail join having matched.
    /// </summary>
    [Desc("送货单主表")]
    [Table("DeliveryNote")]
    [JoinTables(" left join Branch c on c.Id = a.BranchId \r\n                   left join Branch d on d.Id = a.DCBranchId  \r\n                   left join Operator h on h.Id = a.OperId \r\n                   left join Operator g on g.Id = a.OperId1 \r\n                   left join Operator o on o.Id = a.OperId2 \r\n                   left join Operator deliveryOper on deliveryOper.Id = a.DeliveryOper \r\n                   left join Operator payee on payee.Id = a.Payee\r\n                   LEFT JOIN Retail retail ON a.VoucherId=retail.Id\r\n                   LEFT JOIN vip vipInfo ON retail.VipId=vipInfo.Id\r\n                   LEFT JOIN RetailPay  Pay on a.VoucherId=Pay.SheetId and Pay.PayWay='Y'\r\n                   left join RetailCustomer retailCustomer on retailCustomer.SheetId = a.VoucherId")]
    [OrderBy(" a.OperDate desc ")]
    public class DeliveryNote : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("零售单号")]
        public string VoucherId { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }

        [Desc("机构名称")]
        [Derive("c.Name")]
        public string BranchName { get; set; }

        [Desc("机构电话")]
        [Derive("c.Tel")]
        public string Tel { get; set; }

        [Desc("配送中心")]
        public string DCBranchId { get; set; }

        [Desc("配送中心")]
        [Derive("d.Name")]
        public string DCBranchName { get; set; }

        [Desc("配送中心电话")]
        [Derive("d.Tel")]
        public string DCTel { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }

        [Desc("制单人")]
        [Derive("h.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("订金")]
        public double OrderAmt { get; set; }

        [Desc("待收金额")]
        public double ReceivalAmt { get; set; }

        [Desc("收货人")]
        [Derive("retailCustomer.Consignee")]
        public string Consignee { get; set; }

        [Desc("收货地址")]
        [Derive("retailCustomer.ConAddr")]
        public string ConAddr { get; set; }

        [Desc("顾客电话")]
        [Derive("retailCustomer.ConMobile")]
        public string ConMobile { get; set; }

        /// <summary>
        /// ISNULL turns a missing customer row or a null appointment date into an empty string, so
        /// this expression never yields null.
        /// </summary>
        [Desc("预约送货时间")]
        [Derive("ISNULL(retailCustomer.SendDate,'')")]
        public string SendDate { get; set; }

        [Desc("送货人")]
        public string DeliveryOper { get; set; }

        [Desc("送货人")]
        [Derive("deliveryOper.Name")]
        public string DeliveryName { get; set; }

        [Desc("送货人电话")]
        [Derive("deliveryOper.Mobile")]
        public string DeliveryTel { get; set; }

        [Desc("操作员1")]
        public string OperId1 { get; set; }

        [Desc("操作员1")]
        [Derive("g.Name")]
        public string OperName1 { get; set; }

        [Desc("操作时间1")]
        public DateTime OperDate1 { get; set; }

        [Desc("收款人")]
        public string Payee { get; set; }

        [Desc("收款人")]
        [Derive("payee.Name")]
        public string PayeeName { get; set; }

        [Desc("收款金额")]
        public double SheetAmt { get; set; }

        [Desc("收款流水号")]
        public string RetailPayFlowId { get; set; }

        [Desc("操作员2")]
        public string OperId2 { get; set; }

        [Desc("操作员2")]
        [Derive("o.Name")]
        public string OperName2 { get; set; }

        [Desc("操作时间2")]
        public DateTime OperDate2 { get; set; }

        [Desc("单据状态")]
        public string Status { get; set; }

        /// <summary>
        /// Maps the stored Status code to a label. A null status counts as '0' (not delivered), '1'
        /// is in delivery, '2' is delivery cancelled, '3' is delivered and '4' is order withdrawn.
        /// The CASE has no ELSE, so any other code gives a null label.
        /// </summary>
        [Desc("送货状态")]
        [Derive("(case isNull(a.Status,'0') \r\n                                    when '0' then '未送货'\r\n                                    when '1' then '送货中'\r\n                                    when '2' then '取消送货'\r\n                                    when '3' then '已送货'\r\n                                    when '4' then '退订'end)")]
        public string StatusName { get; set; }

        /// <summary>
        /// Null when the note has no retail sale or the sale's VipId matches no member.
        /// </summary>
        [Desc("订货人")]
        [Derive("vipInfo.Name")]
        public string PurchaseOper { get; set; }

        [Desc("网上商城单号")]
        [Derive("retail.O2oOrderno")]
        public string O2oOrderno { get; set; }

        /// <summary>
        /// Negated amount of the 'Y' payment on the retail sale: a PayAmt of 20 yields -20, and no
        /// such payment yields 0. The result is read into a string property.
        /// </summary>
        [Desc("整单改价")]
        [Derive("-1*isnull(Pay.PayAmt,0) ")]
        public string OrderChangePrice { get; set; }

        [Desc("快递公司")]
        public string ExpressCompanyId { get; set; }

        public string ExpressSheetId { get; set; }

        [Desc("顾客信息备注")]
        [Derive("retailCustomer.ConMemo")]
        public string Memo { get; set; }

        /// <summary>
        /// Entries are linked by their SheetId column, and the getter and setter must use the same
        /// key "Details" for the stored children.
        /// </summary>
        [OneToMany("SheetId")]
        public List<DeliveryNoteEntry> Details
        {
            get { return GetChildren<DeliveryNoteEntry>("Details"); }
            set { SetChildren("Details", value); }
        }
    }


    [Desc("送货单子表")]
    [Table("DeliveryNoteEntry")]
    [JoinTables(" left join Item b on b.Id = a.ItemId \r\n                   left join Unit c on c.Id = b.UnitId\r\n                   left join Operator d on d.Id = a.AssistantId\r\n                   left join Dict:PickUpType type on type.Id = a.PickUpType\r\n                   left join itemBarcodeUnit e on e.itemid =a.itemId and e.Barcode = a.Barcode\r\n                   left join Unit f on f.Id = e.UnitId  ")]
    public class DeliveryNoteEntry : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// Uses the line's own barcode and falls back to the item's barcode when the line has none.
        /// </summary>
        [Desc("国际条码")]
        [Derive("case when a.Barcode is null then b.Barcode else a.Barcode end")] 
        public string Barcode { get; set; }

        /// <summary>
        /// Picks the display name from the barcode-unit row e. With no row or a null name it is the
        /// item name. With a blank name it is the item name plus the barcode unit in brackets, so
        /// item Milk and unit Box give 'Milk(Box)'. Otherwise it is the barcode's own name, and
        /// rtrim makes an all-space name count as blank.
        /// </summary>
        [Desc("商品名称")]
        [Derive("case when rtrim(e.BarcodeName) is null then b.Name\r\n\t\t\t\t\t    else case when rtrim(e.BarcodeName) = ''\r\n\t\t\t\t\t\t\t    then b.Name + '('+f.Name+')'\r\n\t\t\t\t\t\t\t    else e.BarcodeName\r\n\t\t\t\t\t\t    end\r\n\t\t\t\t    end")]
        public string ItemName { get; set; }

        /// <summary>
        /// UnitId, UnitName and Size share one rule. With no barcode-unit row for this item and
        /// barcode, they come from the item and its base unit. With such a row they come from the
        /// barcode's unit, and Size becomes the line's UnitFactor as text, so a factor of 12 shows
        /// as '12'.
        /// </summary>
        [Desc("单位")]
        [Derive("case when e.itemId is null then  b.UnitId else e.UnitId end")]
        public string UnitId { get; set; }

        [Desc("单位")]
        [Derive("case when e.itemId is null then  c.Name else f.Name end")]
        public string UnitName { get; set; }

        [Desc("规格")]
        [Derive("case when e.itemId is null then  b.Size else convert(varchar(50),a.UnitFactor) end")]
        public string Size { get; set; }

        [Desc("数量")]
        public double ActualQty { get; set; }

        [Desc("原价")]
        public double OriginalPrice { get; set; }

        [Desc("售价")]
        public double ActualPrice { get; set; }

        [Desc("金额")]
        public double SubAmt { get; set; }

        [Desc("营业员编号")]
        public string AssistantId { get; set; }

        [Desc("营业员")]
        [Derive("d.Name")]
        public string AssistantName { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }
        [Desc("提货方式")]
        public string PickUpType { get; set; }
        [Desc("提货方式")]
        [Derive("type.Name")]
        public string PickUpTypeName { get; set; }
    }


}
