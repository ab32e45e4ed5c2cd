/*
 * Maps a sales order header and its lines onto the SalesOrder and SalesOrderEntry tables, with
 * attributes telling the model layer how each field is loaded. Plain properties are stored
 * columns. Derive properties are SQL expressions over the aliases declared in each class's
 * JoinTables, with the main table as alias a. Calc properties are worked out in C# from fields
 * already loaded. The header reaches its lines through Details, linked by the entries' SheetId,
 * and each entry joins its header again as alias d.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using ZalvoRa.Core;
namespace PelmeRa.Model
{
    // Sales order header. Besides names for operators, branch, customer and dictionary codes, the
    // join adds m, the current approval stage. It matches a flow row whose template has StatusFlag
    // '1', whose SeqNum equals StageId and whose sheet type equals Type, for the template's
    // branch. A branch whose Property is '9' is matched through its ParentId, so it uses its
    // parent's approval flow.
    [Desc("销售订单主表")]
    [Table("SalesOrder")]
    [OrderBy(" a.OperDate desc ")]
    [UserFilter("a.BranchId;a.BranchId:a.ApproveFlag='1'")]
    [JoinTables(" left join Operator b on b.Id = a.OperId \r\n                   left join Operator c on c.Id = a.ApproveOper \r\n                   left join Branch d on d.Id = a.BranchId \r\n                   left join Customer e on e.Id = a.CustomerId\r\n                   left join CustomerRegion cr on e.CustomerRegionId = cr.Id\r\n                   left join CustomerTrade ct on e.CustomerTradeId = ct.Id\r\n                   left join Operator f on f.Id = a.SalesMan \r\n                   left join Operator g on g.Id = a.CancelOper \r\n                   left join Dict:DeliverStatus y on y.Id = a.DeliverStatus \r\n                   left join Dict:SheetType z on z.Id = a.Type  \r\n                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId\r\n                   left join (\r\n                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag \r\n                                  from MultipleApproveFlow mf \r\n                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID\r\n                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID \r\n                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( \r\n                                                                                                                            select case when Property = '9' then ParentId else Id end \r\n                                                                                                                              from Branch \r\n                                                                                                                             where Id = a.BranchId \r\n                                                                                                                            )")]
    public class SalesOrder : Entity
    {
        [PK][Desc("单据编号")]
        public string Id { get; set; }
        [Desc("单据类型")]
        public string Type { get; set; }
        [Derive("z.Name")]
        [Desc("单据类型")]
        public string TypeName { get; set; }
        [Desc("仓库")]
        public string BranchId { get; set; }
        [Derive("d.Name")]
        [Desc("仓库")]
        public string BranchName { get; set; }
        [Desc("客户编码")]
        public string CustomerId { get; set; }
        [Desc("客户")]
        [Derive("e.Name")]
        public string CustomerName { get; set; }
        [Desc("客户区域编码")]
        [Derive("e.CustomerRegionId")]
        public string CustomerRegionId { get; set; }
        [Desc("客户区域")]
        [Derive("cr.Name")]
        public string CustomerRegionName { get; set; }
        [Desc("客户特性编码")]
        [Derive("e.CustomerTradeId")]
        public string CustomerTradeId { get; set; }
        [Desc("客户特性")]
        [Derive("ct.Name")]
        public string CustomerTradeName { get; set; }
        [Desc("业务员")]
        public string SalesMan { get; set; }
        [Desc("业务员")]
        [Derive("f.Name")]
        public string SalesManName { get; set; }
        [Desc("有效期")]
        public DateTime ValidityDate { get; set; }
        [Desc("订单总金额")]
        public double Amount { get; set; }
        [Desc("订金金额")]
        public double DepositAmt { get; set; }
        [Desc("发货状态")]
        public string DeliverStatus { get; set; }
        [Derive("y.Name")]
        [Desc("发货状态")]
        public string DeliverStatusName { get; set; }
        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人")]
        [Derive("c.Name")]
        public string ApproveOperName { get; set; }
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        [Desc("审核状态")][CharBool]
        public bool ApproveFlag { get; set; }
        [Desc("生效状态")][CharBool]
        public bool EffectFlag { get; set; }
        [Desc("终止人")]
        public string CancelOper { get; set; }
        [Desc("终止人")]
        [Derive("g.Name")]
        public string CancelOperName { get; set; }
        [Desc("终止日期")]
        public DateTime CancelDate { get; set; }
        [Desc("终止原因")]
        public string CancelReason { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        [Desc("多级审核")]
        public string StageId { get; set; }
        // Once ApproveFlag is 1 this is the fixed approved label. Before that it is m's stage
        // name, and null when no flow row matches, since m is a left join.
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        [Desc("收货地址")]
        public string Address { get; set; }
        [Desc("物流单号")]
        public string LogisticsId { get; set; }
        [Desc("手机号码")]
        [Derive("e.Mobile")]
        public string CustomerMobile { get; set; }
        [Desc("信用额度")]
        [Derive("e.CreditLine")]
        public double CreditLine { get; set; }
        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }
        [Desc("单据摘要")]
        [Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }
        // Lines are kept by the Entity base under the key Details. OneToMany names SheetId as the
        // entry column pointing back to this order's Id.
        [OneToMany("SheetId")]
        public List<SalesOrderEntry> Details { get { return GetChildren<SalesOrderEntry>("Details"); } set { SetChildren("Details", value); } }
        // Database-side status code: '0' unapproved, '1' approved with both a cancel operator and
        // a cancel date, '2' approved with ValidityDate before today's date rendered as
        // yyyy-mm-dd, and '3' otherwise. For example, an approved, uncancelled order valid until
        // yesterday yields '2'.
        [Desc("生效状态")]
        [Derive(@"(case a.ApproveFlag when '0' then '0' when '1' then 
                                 (case when isnull(a.CancelOper,'')!='' and a.CancelDate is not null then '1' 
                                else (case when a.ValidityDate is not null and a.ValidityDate < CONVERT(varchar(100), GETDATE(), 23) then '2' else '3' end) end) end)")]
        public string TsStatusId { get; set; }
        // Text counterpart of TsStatusId, computed in C# from loaded fields. The empty setter
        // discards any value assigned to it.
        [Calc()]
        [Desc("生效状态")]
        public string TsStatus
        {
            get
            {
                string instatus = "未生效";
                if (ApproveFlag)
                {
                    if (!string.IsNullOrEmpty(CancelOper))
                    {
                        // DateTime is a value type, so comparing CancelDate with null holds for
                        // every value. An approved order with any non-empty CancelOper therefore
                        // reads as terminated.
                        if (CancelDate != null)
                        {
                            instatus = "已终止";
                        }
                    }
                    else
                    {
                        if (ValidityDate != null)
                        {
                            // DateTime.MinValue, the default of an unassigned DateTime, is treated
                            // as no expiry. Otherwise a date before today, such as yesterday,
                            // gives the expired label, while today or later gives effective.
                            if (ValidityDate != DateTime.MinValue && BaseUtil.VarToDate(ValidityDate) < DateTime.Today)
                            {
                                instatus = "已过期";
                            }
                            else
                                instatus = "已生效";
                        }
                    }
                }
                return instatus;
            }
            set { }
        }
        [Desc("预收账款")]
        public double PreDepositAmt { get; set; }
               
    }
    /// <summary>
    /// Sales order line. Subquery sx maps an item that is a component of a combination with
    /// CombineSplitFlag '2' to its parent item. Stock s is then read for that parent when one
    /// exists, otherwise for the item itself, in the owning order's branch through d. An item under
    /// several such parents yields one row per parent.
    /// </summary>
    [TableAttribute("SalesOrderEntry"), Desc("销售订单子表")]
    [JoinTables(" left join Item b on b.Id = a.ItemId \r\n                   left join Unit c on c.Id = a.UnitId\r\n                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode \r\n                   left join SalesOrder d on a.SheetId=d.Id\r\n                   left join (select distinct b.ItemId,a.ParentItemId \r\n                                from ItemCombine a\r\n                           left join ItemCombineEntry b on a.ParentItemId = b.CombineId\r\n                               where a.CombineSplitFlag = '2') sx on sx.ItemId = a.ItemId\r\n                   left join Stock s on s.ItemId=isnull(sx.ParentItemId,a.ItemId) and s.BranchId = d.BranchId\r\n                   left join ItemBrand ib on b.ItemBrandId = ib.Id\r\n    ")]
    public class SalesOrderEntry : Entity
    {
        [PK][Desc("流水号")]
        public double FlowId { get; set; }
        [Desc("单据编号")]
        public string SheetId { get; set; }
        [Desc("序号")]
        public int Sequence { get; set; }
        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// With no barcode-unit row, rtrim of null stays null and the item name is used. A blank
        /// barcode name gives the item name with the unit in parentheses, so item Cola with unit
        /// Box becomes Cola(Box). Otherwise the barcode name itself is used.
        /// </summary>
        [Desc("商品名称")]
        [Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					    else case when rtrim(e.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else e.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }
        [Desc("单位")]
        public string UnitId { get; set; }
        [Derive("c.Name")]
        [Desc("单位")]
        public string UnitName { get; set; }
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }
        [Desc("保质期")]
        [Derive("b.ShelfLife")]
        public string ShelfLife { get; set; }
        [Desc("批发规格")]
        public double UnitFactor { get; set; }
        [Desc("销售数量")]
        public double SalesQty { get; set; }
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }
        [Desc("原价")]
        public double OriginPrice { get; set; }
        [Desc("单价")]
        public double ActualPrice { get; set; }
        [Desc("金额")]
        public double SubAmt { get; set; }
        [Desc("原价金额")][Calc]
        public double OriginSubAmt 
        {
            // A barcode-unit line (flag "1") multiplies quantity by price directly; otherwise
            // UnitFactor scales it. For example, SalesQty 2, OriginPrice 10 and UnitFactor 12 give
            // 240 with flag "0" and 20 with flag "1". A null flag takes the scaled branch.
            get { return (this.UnitBarcodeFlag == "1" ? (this.SalesQty * this.OriginPrice) : (this.SalesQty * this.OriginPrice * this.UnitFactor)); }
        }
        [Desc("折扣金额")][Calc]
        public double DiscountSubAmt
        {
            // Positive when the line sold below its original price: OriginSubAmt 240 and SubAmt
            // 200 give a discount of 40.
            get { return this.OriginSubAmt - this.SubAmt; }
        }
        [Desc("发货数量")]
        public double DeliveredQty { get; set; }
        [Desc("税率")]
        public double TaxRate { get; set; }
        /// <summary>
        /// Read through s, so a combination component shows its parent item's stock in the order's
        /// branch.
        /// </summary>
        [Desc("库存数量")]
        [Derive("s.StockQty")]
        public double StockQty { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// The barcode-unit purchase price when that row has one, otherwise the item's.
        /// </summary>
        [Desc("成本价")]
        [Derive(@" case when e.PurchasePrice is null then b.PurchasePrice 
                    else e.PurchasePrice end
                ")]
        public double PurchasePrice { get; set; }
        [Desc("未税单价")][Calc]
        public double UnTaxActualPrice
        {
            // TaxRate is a fraction, so price 113 at 0.13 gives 100. Because this is double
            // arithmetic, a rate of -1 yields infinity rather than throwing.
            get { return this.ActualPrice / (1.0 + this.TaxRate); }
        }
        [Desc("未税金额")][Calc]
        public double UnTaxAmt
        {
            get { return (this.SubAmt / (1.0 + this.TaxRate)); }
        }
        
        [Derive(@"CASE when rtrim(e.BarcodeName) is null then b.RetailPrice   
                      else  e.RetailPrice END ")]
        public double ItemRetailPrice { get; set; }

        /// <summary>
        /// Holds the stored RetailPrice column, which the public RetailPrice wraps.
        /// </summary>
        [Column("RetailPrice")]
        public double TempRetailPrice { get; set; }
        [Desc("零售价")]
        [Calc]
        public double RetailPrice
        {
            get 
            {
                // A stored price that BaseUtil.Dequal does not report as equal to 0 (third
                // argument 4) wins. A zero stored price falls back to the derived ItemRetailPrice,
                // so assigning 0 through the setter restores the fallback.
                if (!BaseUtil.Dequal(this.TempRetailPrice, 0, 4))
                {
                    return this.TempRetailPrice;
                }
                return this.ItemRetailPrice;
            }
            set { this.TempRetailPrice = value; }
        }

        [Desc("零售金额")]
        [Column("CRetailSubAmt")]
        public double TempCRetailSubAmt { get; set; }
        [Desc("零售金额")]
        [Calc]
        public double CRetailSubAmt 
        {
            get { 
                // Only flag "0" uses ActualQty; "1" and a null flag use SalesQty. For example,
                // RetailPrice 5 with ActualQty 24 on a flag "0" line gives 120.
                double quantity = (this.UnitBarcodeFlag == "0" ? this.ActualQty : SalesQty);
                // A stored non-zero amount takes precedence over the computed one.
                if (!BaseUtil.Dequal(this.TempCRetailSubAmt, 0, 4))
                { 
                    return this.TempCRetailSubAmt; 
                }
                return RetailPrice * quantity;
            }
            set { this.TempCRetailSubAmt = value; }
        }
        [Desc("成本价")]
        public double CostPrice { get; set; }
        /// <summary>
        /// '1' when the line's ItemId and Barcode match an ItemBarcodeUnit row, '0' otherwise.
        /// OriginSubAmt and CRetailSubAmt branch on it.
        /// </summary>
        [Derive("case when e.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
        [Desc("产地")]
        [Derive("b.ProductPlace")]
        public string ProductPlace { get; set; }
        [Desc("商品品牌")]
        [Derive("ib.Name")]
        public string ItemBrand { get; set; }
        [Desc("赠送数量")]
        public double PresentQty { get; set; }
        [Desc("销售单已出库销售数量")]
        public double TicketSalesQty { get; set; }
        [Desc("销售单已出库赠送数量")]
        public double TicketPresentQty { get; set; }
    }
}
