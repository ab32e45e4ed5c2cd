/*
 * Maps a return request from a branch to its distribution centre: the DeliveryReturnRequest header
 * and its DeliveryReturnRequestEntry lines, tied together by SheetId through Details. Header
 * columns hold ids, dates, flags and the amount. Derive properties resolve names for the sheet
 * type, branches, operators, return reason, document summary and canceller through left joins. The
 * current multi-level approval stage is found by a join on StageId, sheet type and branch. Each
 * entry adds item, unit, supplier and the requesting branch's stock quantity, and computes an
 * untaxed amount and an effective supplier id in code.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    // The user filter string lists the requesting and distribution-centre branch columns with a
    // condition of ApproveFlag '1'. The m join lists approval stages with their template's sheet
    // type and branch. It keeps the stage whose SeqNum equals StageId and whose template is active
    // (StatusFlag '1') and matches this Type. The stage's branch must be the header branch's
    // ParentId when that branch has Property '9', or the branch itself otherwise, so a branch with
    // Property '9' follows its parent's approval flow.
    [Desc("配退申请单")]
    [Table("DeliveryReturnRequest")]
    [UserFilter("a.BranchId;a.DCBranchId:a.ApproveFlag='1'")]
    [JoinTables(" left join SysSheetTemplate b on b.SheetType = a.Type\r\n                   left join Branch c on c.Id = a.BranchId \r\n                   left join Branch d on d.Id = a.DCBranchId \r\n                   left join Operator f on f.Id = a.OperId \r\n                   left join Branch g on g.Id = a.OperBranchId \r\n                   left join Operator h on h.Id = a.ApproveOper\r\n                   left join Dict:DeliveryReturn y on y.Id = a.ReasonId\r\n                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId\r\n                   LEFT JOIN Operator X ON A.CancelOper=X.Id\r\n                   left join (\r\n                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag \r\n                                  from MultipleApproveFlow mf \r\n                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID\r\n                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID \r\n                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( \r\n                                                                                                                            select case when Property = '9' then ParentId else Id end \r\n                                                                                                                              from Branch \r\n                                                                                                                             where Id = a.BranchId \r\n                                                                                                                            )")]
    [OrderBy(" a.OperDate desc ")]
    public class DeliveryReturnRequest : Entity
    {
        [PK]
        [Desc("单据编码")]
        public string Id { get; set; }

        [Desc("原始单号")]
        public string VoucherId { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("单据类型")]
        [Derive("b.SheetName")]
        public string TypeName { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }

        [Desc("要货机构")]
        [Derive("c.Name")]
        public string BranchName { get; set; }

        [Desc("配送中心编码")]
        public string DCBranchId { get; set; }

        [Desc("配送中心")]
        [Derive("d.Name")]
        public string DCBranchName { get; set; }  

        [Desc("有效期")]
        public DateTime ValidityDate { get; set; }

        [Desc("退货原因")]
        public string ReasonId { get; set; }

        [Desc("退货原因")]
        [Derive("y.Name")]
        public string ReasonName { get; set; }

        [Desc("单据金额")]
        public double Amount { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }

        [Desc("制单人")]
        [Derive("f.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("制单机构")]
        [Derive("g.Name")]
        public string OperBranchName { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }

        [Desc("审核人")]
        [Derive("h.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("审核状态")]
        [CharBool()]
        public bool ApproveFlag { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("多级审核")]
        public string StageId { get; set; }

        // Shows '已审核' (approved) once ApproveFlag is 1. Before that it shows the matched stage's
        // name, or null when no stage row matches StageId.
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [Desc("生效状态")]
        [CharBool()]
        public bool EffectFlag { get; set; }

        [Calc]
        [Desc("生效状态")]
        public string EffectFlagName { get; set; }

        [Desc("终止人")]
        public string CancelOper { get; set; }

        [Desc("终止人")]
        [Derive("X.Name")]
        public string CancelOperName { get; set; }

        [Desc("终止日期")]
        public DateTime CancelDate { get; set; }

        [Desc("终止原因")]
        public string CancelReason { get; set; }

        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }

        [Desc("单据摘要")]
        [Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }

        [Desc("是否门店创建")]
        public string IsPosCreate { get; set; }

        // Children are linked by SheetId and stored under the key "Details", which the getter and
        // setter must share.
        [OneToMany("SheetId")]
        public List<DeliveryReturnRequestEntry> Details
        {
            get { return GetChildren<DeliveryReturnRequestEntry>("Details"); }
            set { SetChildren("Details", value); }
        }
    }

    /// <summary>
    /// The d join brings in the header, so the s join can take stock for this item at the header's
    /// branch. A branch with no stock row for the item leaves s.StockQty null.
    /// </summary>
    [Desc("配退申请单子表")]
    [Table("DeliveryReturnRequestEntry")]
    [JoinTables(" left join Item b on b.Id = a.ItemId \r\n                   left join Unit c on c.Id = a.UnitId\r\n                   left join DeliveryReturnRequest d on d.id= a.SheetId\r\n                   left join Supplier e on e.Id = a.SupplierId\r\n                   left join Supplier f on f.Id = b.SupplierId\r\n                   left join itemBarcodeUnit g on g.itemid =a.itemId and g.Barcode = a.Barcode\r\n                   left join Stock s on s.ItemId=a.ItemId and s.BranchId=d.BranchId")]
    public class DeliveryReturnRequestEntry : Entity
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

        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// With no barcode-unit row or a null name, the display name is the item name. A blank name
        /// gives the item name with this line's own unit name in brackets, for example 'Rice(Bag)'.
        /// Otherwise the barcode's own name is used.
        /// </summary>
        [Desc("商品名称")]
        [Derive("case when rtrim(g.BarcodeName) is null then b.Name\r\n\t\t\t\t\t    else case when rtrim(g.BarcodeName) = ''\r\n\t\t\t\t\t\t\t    then b.Name + '('+c.Name+')'\r\n\t\t\t\t\t\t\t    else g.BarcodeName\r\n\t\t\t\t\t\t    end\r\n\t\t\t\t    end")]
        public string ItemName { get; set; }

        [Desc("单位")]
        public string UnitId { get; set; }

        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        [Desc("配退数量")]
        public double ReturnQty { get; set; }

        [Desc("配送规格")]
        public double UnitFactor { get; set; }

        [Desc("库存单位数量")]
        public double ActualQty { get; set; }

        [Desc("单价")]
        public double ActualPrice { get; set; }

        [Desc("金额")]
        public double SubAmt { get; set; }

        [Desc("税率")]
        public double TaxRate { get; set; }

        [Desc("库存数量")]
        [Derive("s.StockQty")]
        public double StockQty { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("零售价")]
        public double RetailPrice { get; set; }

        /// <summary>
        /// Backs tax out of SubAmt with TaxRate taken as a fraction: SubAmt 113 at TaxRate 0.13
        /// gives 113 / 1.13 = 100. It is computed on each read and has no setter.
        /// </summary>
        [Calc()]
        [Desc("未税金额")]
        public double UnTaxSubAmt { get { return this.SubAmt / (1+this.TaxRate); } }

        [Desc("经营方式")]
        [Derive("b.SellWay")]
        public string SellWay { get; set; }

        [Derive("b.SupplierId")]
        public string ItemSupplierId { get; set; }

        /// <summary>
        /// Holds the stored SupplierId column, and the SupplierId property below reads and writes
        /// through it.
        /// </summary>
        [Column("SupplierId")]
        public string TempSupplierId { get; set; }

        /// <summary>
        /// Returns the line's own supplier when TempSupplierId is non-empty, and otherwise the
        /// item's default supplier from b.SupplierId, so '' falls back to the item's supplier. The
        /// setter writes only TempSupplierId, so setting null or an empty string brings the
        /// fallback back.
        /// </summary>
        [Desc("供应商编码")]
        [Calc()]
        public string SupplierId { 
            get {
                if (!string.IsNullOrEmpty(this.TempSupplierId))
                    return this.TempSupplierId;
                return this.ItemSupplierId;
            }
            set {
                this.TempSupplierId = value;
            }
        }

        /// <summary>
        /// Applies the same preference in SQL: the supplier joined on the line's SupplierId, else
        /// the item's supplier. It tests for a missing join row, not for an empty id.
        /// </summary>
        [Desc("供应商名称")]
        [Derive("isnull(e.Name,f.Name)")]
        public string SupplierName { get; set; }

        /// <summary>
        /// '1' when the item and barcode have a barcode-unit row, '0' otherwise.
        /// </summary>
        [Derive("case when g.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
    }

}
