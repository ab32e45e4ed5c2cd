/*
 * Maps a pool account sheet as a header row plus detail rows. The header holds supplier, branch,
 * date range, amount and approval fields, and fills operator, supplier, approver and sheet type
 * names through left joins. Details loads the entry rows whose SheetId equals the header's Id.
 * Each entry adds item barcode, item name and branch name through its own joins. A third type
 * carries only a sheet id key.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// Aliases b and f both point at Operator, one for the creator and one for the approver.
    /// Because all four joins are left joins, a missing operator, supplier or template leaves its
    /// derived name null rather than dropping the sheet.
    /// </summary>
    [Desc("联营账款单主表")]
    [Table("PoolAccount")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Supplier d on d.Id = a.SupplierId 
                   left join Operator f on f.Id = a.ApproveOper 
                   left join SysSheetTemplate z on z.SheetType = a.Type")]
    [OrderBy(" a.OperDate desc ")]
    public class PoolAccount : Entity
    {
        [Desc("单据编号")]
        [PK]
        public string Id { get; set; }
        [Desc("单据类型")]
        public string Type { get; set; }
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string TypeName { get; set; }
        [Desc("供应商编码")]
        public string SupplierId { get; set; }
        [Desc("供应商")]
        [Derive("d.Name")]
        public string SupplierName { get; set; }
        [Desc("机构范围")]
        public string BranchFlag { get; set; }
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("单据金额")]
        public double SheetAmt { get; set; }
        [Desc("开始日期")]
        public DateTime BeginDate { get; set; }
        [Desc("结束日期")]
        public DateTime EndDate { get; set; }
        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人")]
        [Derive("f.Name")]
        public string ApproveOperName { get; set; }
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// Read-only: there is no setter, so detail rows come only through GetChildren under the
        /// key "Details".
        /// </summary>
        [OneToMany("SheetId")]
        public List<PoolAccountEntry> Details { get { return GetChildren<PoolAccountEntry>("Details"); } }
    }

    /// <summary>
    /// Each row records one sale with quantity, price, amount, pool discount and royalty; SheetId
    /// ties it back to PoolAccount.Id.
    /// </summary>
    [Desc("联营账款单子表")]
    [Table("PoolAccountEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Branch c on c.Id = a.BranchId")]
    public class PoolAccountEntry : Entity
    {
        [Desc("流水号")]
        [PK]
        public double FlowId { get; set; }
        [Desc("单据编号")]
        public string SheetId { get; set; }
        [Desc("序号")]
        public int Sequence { get; set; }
        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode { get; set; }
        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Derive("c.Name")]
        public string BranchName { get; set; }
        [Desc("原始单号")]
        public string VoucherId { get; set; }
        [Desc("销售日期")]
        public DateTime OperDate { get; set; }
        [Desc("销售数量")]
        public double ActualQty { get; set; }
        [Desc("单价")]
        public double ActualPrice { get; set; }
        [Desc("销售金额")]
        public double ActualAmt { get; set; }
        [Desc("联营扣率")]
        public double PoolDiscount { get; set; }
        [Desc("分成")]
        public double Royalty { get; set; }
    }

    /// <summary>
    /// Has no Table or Desc attribute and holds nothing beyond a single sheet id key.
    /// </summary>
    public class SheetNosHelp:Entity
    {
        [PK]
        public string SheetId { get; set; }
    }
}
