/*
 * Maps a purchase return header onto the Returning table, carrying [UserFilter] on a.BranchId and
 * listed newest OperDate first. JoinTables supplies the aliases Derive reads: operators b, c and
 * f, supplier d, branch e, dictionaries k, y, x and ds, sheet template z matched on sheet type,
 * settlement status sss and settlement sse. Subquery m picks the approval stage as in
 * QuotationForm, with a Property '9' branch using its ParentId. Subquery t sums
 * ReturningEntry.ReturnQty per sheet, so lines of 3 and 5 give SheetQty 8, while a sheet with no
 * lines gets a null sum.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 采购退货单主表
    /// </summary>
    [Desc("采购退货单主表")]
    [Table("Returning")]
    [UserFilter("a.BranchId")]
    [JoinTables(" left join Operator b on b.Id = a.OperId \r\n                   left join Operator c on c.Id = a.SalesMan \r\n                   left join Supplier d on d.Id = a.SupplierId \r\n                   left join Branch e on e.Id = a.BranchId \r\n                   left join Operator f on f.Id = a.ApproveOper \r\n                   left join Dict:ReconciliationFlag k on k.Id = a.ReconciliationFlag \r\n                   left join SysSheetTemplate z on z.SheetType = a.Type\r\n                   left join Dict:PurchaseReturn y on y.Id = a.ReasonId\r\n                   left join Dict:SaleWay x on x.Id = a.SaleWay \r\n                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId\r\n                   left join SupSheetStatus sss ON sss.SheetId = a.Id \r\n                   left join SupSettle sse on sse.Id= a.Id and sse.RedState='0'\r\n                   left join (\r\n                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag \r\n                                  from MultipleApproveFlow mf \r\n                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID\r\n                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID \r\n                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( \r\n                                                                                                                            select case when Property = '9' then ParentId else Id end \r\n                                                                                                                              from Branch \r\n                                                                                                                             where Id = a.BranchId \r\n                                                                                                                            )\r\n                   left join (select h.Id as SheetId, sum(re.ReturnQty) as SheetQty \r\n                                from Returning h \r\n                           left join ReturningEntry re on h.Id=re.SheetId group by h.Id\r\n                              ) t on a.Id=t.SheetId")]
    [OrderBy(" a.OperDate desc ")]
    public class Returning : Entity
    {
        /// <summary>
        /// 单据编码
        /// </summary>
        [PK, Desc("单据编码")]
        public string Id { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string TypeName { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 采购仓
        /// </summary>
        [Desc("采购仓")]
        [Derive("e.Name")]
        public string BranchName { get; set; }
        /// <summary>
        /// 原始单号
        /// </summary>
        [Desc("原始单号")]
        public string VoucherId { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        [Desc("供应商")]
        [Derive("d.Name")]
        public string SupplierName { get; set; }
        /// <summary>
        /// 退货原因
        /// </summary>
        [Desc("退货原因")]
        public string ReasonId { get; set; }
        /// <summary>
        /// 退货原因
        /// </summary>
        [Desc("退货原因")]
        [Derive("y.Name")]
        public string ReasonName { get; set; }
        /// <summary>
        /// 退货数量
        /// </summary>
        [Desc("退货数量")]
        [Derive("t.SheetQty")]
        public double SheetQty { get; set; }
        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额")]
        public double Amount { get; set; }
        /// <summary>
        /// 单据行费
        /// </summary>
        [Desc("单据行费")]
        public double IndustryAmt { get; set; }
        /// <summary>
        /// 经销方式
        /// </summary>
        [Desc("经销方式")]
        public string SaleWay { get; set; }
        /// <summary>
        /// 经销方式
        /// </summary>
        [Desc("经销方式")]
        [Derive("x.Name")]
        public string SaleWayName { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        [Desc("税额")]
        public double TaxAmt { get; set; }
        /// <summary>
        /// 付款日期
        /// </summary>
        [Desc("付款日期")]
        public DateTime PayDate { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员")]
        public string SalesMan { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员")]
        [Derive("c.Name")]
        public string SalesManName { get; set; }
        /// <summary>
        /// 创建人编码
        /// </summary>
        [Desc("创建人编码")]
        public string OperId { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        [Desc("创建日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        /// <summary>
        /// 审核人编码
        /// </summary>
        [Desc("审核人编码")]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        [Derive("f.Name")]
        public string ApproveOperName { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }
        // Raw reconciliation code; the display name below comes from the ReconciliationFlag
        // dictionary joined as k on this value, so a code missing from that dictionary leaves the
        // name null.
        [Desc("对账标志")]
        public string ReconciliationFlag { get; set; }
        // Display text for the code above, taken from k.Name; it depends on the alias k staying in
        // JoinTables.
        [Desc("对账状态")]
        [Derive("k.Name")]
        public string ReconciliationFlagName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }
        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        /// <summary>
        /// 单据摘要编码
        /// </summary>
        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }
        /// <summary>
        /// 单据摘要
        /// </summary>
        [Desc("单据摘要")]
        [Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }
        /// <summary>
        /// 结算状态
        /// </summary>
        [Derive("CASE sss.PayStatus WHEN 0 THEN '未结算' WHEN 1 THEN '部分结算' WHEN 2 THEN '完全结算' ELSE '未结算' END")]
        [Desc("结算状态")]
        public string PayStatusName { get; set; }
        // sse joins only a settlement whose Id equals this sheet's Id and whose RedState is '0',
        // so this reads '0' when such a row exists and null otherwise, including when the matching
        // settlement has another RedState. PayStatusName above maps sss.PayStatus 0, 1 and 2 to
        // its three texts, and a missing status row also reads '未结算'.
        [Desc("结算单红冲状态"),Derive("sse.RedState")]
        public string ssRedState { get; set; }
        // The sheet's own red-reversal code as stored, read by RedStateName below; it is separate
        // from ssRedState, which comes from the settlement.
        [Desc("红冲状态")]
        public string RedState { get; set; }
        // Maps RedState '0' to '未红冲' and '1' to '已红冲'; any other value, null included, falls into
        // the else branch and reads '红冲'.
        [Desc("红冲状态"),Derive("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]
        public string RedStateName { get; set; }
        // Stored as plain text with no join, so no name or status of the sheet it names is derived
        // here.
        [Desc("红冲单据")]
        public string RedSheetId { get; set; }
        // Stored as plain text; nothing in this class reads or derives from it.
        [Desc("是否门店创建")]
        public string IsPosCreate { get; set; }
        /// <summary>
        /// 源单类型
        /// </summary>
        [Desc("原始单据类型"), Calc]
        public string SheetType { get; set; }
        #region Lazy loading

        /// <summary>
        /// 退货明细
        /// </summary>
        [OneToMany("SheetId")]
        public List<ReturningEntry> Details
        {
            // Read-only list of the return's lines, tied by ReturningEntry.SheetId to this Id
            // through [OneToMany("SheetId")]; the GetChildren key repeats the property name.
            // SheetQty above sums the same lines' ReturnQty in SQL through subquery t rather than
            // through this list, and each line joins this header back to take BranchId for stock
            // and branch prices.
            get { return GetChildren<ReturningEntry>("Details"); }
        }
        #endregion
    }
}
