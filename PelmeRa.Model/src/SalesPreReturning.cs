/*
 * Maps a sales pre-return document onto the SalesPreReturning and SalesPreReturningEntry tables in
 * the same attribute style: stored columns, Derive SQL over the aliases in each JoinTables, and
 * Calc values computed in C#. The header exposes its lines through Details, linked by the entries'
 * SheetId. Each entry joins its header as f to find the branch used for branch prices and stock.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using ZalvoRa.Core;
namespace PelmeRa.Model
{
    /// <summary>
    /// Sales pre-return header. Stage lookup m matches a flow row of a template with StatusFlag 1,
    /// at SeqNum StageId, for this sheet type. A branch whose Property is '9' is resolved to its
    /// ParentId before matching the template's branch.
    /// </summary>
    [TableAttribute("SalesPreReturning"), Desc("销售预退单主表")]
    [OrderBy(" a.OperDate desc ")]
    [UserFilter("a.BranchId;a.BranchId:a.ApproveFlag='1'")]
    [JoinTables(" left join Operator b on b.Id = a.OperId \r\n                   left join Operator c on c.Id = a.ApproveOper \r\n                   left join Branch d on d.Id = a.BranchId \r\n                   left join Customer e on e.Id = a.CustomerId\r\n                   left join Operator f on f.Id = a.SalesMan \r\n                   left join Dict:SheetType z on z.Id = a.Type  \r\n                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId\r\n                   left join  (\r\n                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag from MultipleApproveFlow mf \r\n                                left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID\r\n                                left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID \r\n                              ) m on (m.StatusFlag=1 and m.SeqNum=a.StageId and  m.SheetType=a.Type and   m.BranchId=(select case when Property='9' then ParentId else Id end from Branch where Id=a.BranchId) )")]
    public class SalesPreReturning : Entity
    {
        [PK][Desc("单据编号")]
        public string Id { get; set; }
        [Desc("单据类型")]
        public string Type { get; set; }
        [Derive("z.Name")][Desc("单据类型")]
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
        [Desc("业务员")]
        public string SalesMan { get; set; }
        [Desc("业务员")]
        [Derive("f.Name")]
        public string SalesManName { get; set; }
        [Desc("原始单号")]
        public string VoucherId { get; set; }
        [Desc("单据金额")]
        public double Amount { get; set; }
        [Desc("税额")]
        public double TaxAmt { get; set; }
        [Desc("付款日期")]
        public DateTime PayDate { get; set; }
        [Desc("制单人")]
        public string OperId { get; set; }
        [Derive("b.Name")]
        [Desc("制单人")]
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
        [Desc("备注")]
        public string Memo { get; set; }
        [Desc("多级审核")]
        public string StageId { get; set; }
        /// <summary>
        /// Approved documents show the fixed approved label; otherwise m's stage name, or null when
        /// no flow row matches.
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }
        [Desc("单据摘要")]
        [Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }
        /// <summary>
        /// No setter is declared; the list comes from the Entity base under the key Details.
        /// </summary>
        [OneToMany("SheetId")]
        public List<SalesPreReturningEntry> Details
        {
            get { return GetChildren<SalesPreReturningEntry>("Details"); }
        }
    }
    /// <summary>
    /// Sales pre-return line. Alias g gives the item's per-branch row for the header's branch.
    /// Stock h is read for the combination parent from sx when the item is a component of a
    /// CombineSplitFlag '2' combination, else for the item itself.
    /// </summary>
    [TableAttribute("SalesPreReturningEntry"), Desc("销售预退单子表")]
    [JoinTables(" left join Item b on b.Id = a.ItemId \r\n                   left join Unit c on c.Id = a.UnitId\r\n                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode\r\n                   left join SalesPreReturning f on f.id= a.SheetId\r\n                   left join ItemBranch g on g.ItemId=a.itemId and g.BranchId=f.BranchId\r\n                   left join (select distinct b.ItemId,a.ParentItemId \r\n                                from ItemCombine a\r\n                           left join ItemCombineEntry b on a.ParentItemId = b.CombineId\r\n                               where a.CombineSplitFlag = '2') sx on sx.ItemId = a.ItemId\r\n                   left join Stock h on h.ItemId=isnull(sx.ParentItemId,a.ItemId) and h.BranchId = f.BranchId\r\n    ")]
    public class SalesPreReturningEntry : Entity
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
        /// Without a barcode-unit row the item name is used. A blank barcode name gives the item
        /// name with the unit name in parentheses. Otherwise the barcode name is used.
        /// </summary>
        [Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					else case when rtrim(e.BarcodeName) = ''
							then b.Name + '('+c.Name+')'
							else e.BarcodeName
						end
				  end")]
        [Desc("商品名称")]
        public string ItemName { get; set; }
        [Desc("单位")]
        public string UnitId { get; set; }
        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }
        [Desc("批发规格")]
        public double UnitFactor { get; set; }
        [Desc("退货数量")]
        public double ReturnQty { get; set; }
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }
        [Desc("单价")]
        public double ActualPrice { get; set; }
        [Desc("金额")]
        public double SubAmt { get; set; }
        [Desc("税率")]
        public double TaxRate { get; set; }        
        [Desc("进项税率")]
        public double InTaxRate { get; set; }        
        [Desc("库存数量")]
        [Derive("h.StockQty")]
        public double StockQty { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        [Desc("进价")]
        [Derive("b.PurchasePrice")]
        public double PurchasePrice { get; set; }
        [Column("RetailPrice")]
        public double TempRetailPrice { get; set; }
        /// <summary>
        /// The branch-level retail price from ItemBranch when present, else the item's own retail
        /// price.
        /// </summary>
        [Desc("参考零售价")]
        [Derive("isnull(g.RetailPrice,b.RetailPrice)")]
        public double CRetailPrice { get; set; }
        [Desc("零售价")]
        [Calc]
        public double RetailPrice
        {
            get
            {
                // A stored non-zero price overrides the reference price. When BaseUtil.Dequal
                // reports the stored value equal to 0 (third argument 4), CRetailPrice is used, so
                // stored 0 and branch price 8.5 give 8.5.
                if (!BaseUtil.Dequal(this.TempRetailPrice, 0, 4))
                {
                    return this.TempRetailPrice;
                }
                return this.CRetailPrice;
            }
            set { this.TempRetailPrice = value; }
        }
        [Desc("未税金额")][Calc]
        public double UnTaxAmt
        {
            // Removes tax with TaxRate as a fraction, so SubAmt 226 at 0.13 gives 200; InTaxRate
            // plays no part here.
            get { return (this.SubAmt / (1.0 + this.TaxRate)); }
        }
        
        /// <summary>
        /// '1' when ItemId and Barcode match an ItemBarcodeUnit row, else '0'.
        /// </summary>
        [Derive(@"case when e.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
        [Desc("批次号")]
        public string BatchId { get; set; }
        [Desc("赠送数量")]
        public double PresentQty { get; set; }
    }
}
