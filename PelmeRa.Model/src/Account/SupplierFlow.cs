/*
 * Records supplier movement rows, each with a sheet id, item, branch, quantity, price, amount,
 * pool rate, royalty and a settled flag. Supplier name, item name and barcode, and branch name
 * come through left joins. Rows sort newest OperDate first, and UserFilter names a.BranchId as the
 * branch column.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.Account
{
    [Desc("供应商流水表")]
    [Table("SupplierFlow")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Supplier b on b.Id = a.SupplierId 
                   left join Item c on c.Id = a.ItemId 
                   left join Branch d on d.Id = a.BranchId")]
    [OrderBy(" a.OperDate desc ")]
    public class SupplierFlow : Entity
    {
        [Desc("流水号")]
        [PK]
        public double FlowId { get; set; }
        [Desc("供应商编码")]
        public string SupplierId { get; set; }
        [Desc("供应商名称")]
        [Derive("b.Name")]
        public string SupplierName { get; set; }
        [Desc("单据编号")]
        public string SheetId { get; set; }
        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("商品名称")]
        [Derive("c.Name")]
        public string ItemName { get; set; }
        [Desc("国际条码")]
        [Derive("c.Barcode")]
        public string Barcode { get; set; }
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Derive("d.Name")]
        public string BranchName { get; set; }
        [Desc("日期")]
        public DateTime OperDate { get; set; }
        [Desc("数量")]
        public double ActualQty { get; set; }
        [Desc("单价")]
        public double ActualPrice { get; set; }
        [Desc("金额")]
        public double ActualAmt { get; set; }
        [Desc("联营扣率")]
        public double PoolRate { get; set; }
        [Desc("分成")]
        public double Royalty { get; set; }
        /// <summary>
        /// Carries the same CharBool mark as ApproveFlag on the sheet headers, so it is mapped the
        /// same way.
        /// </summary>
        [Desc("结算标志")]
        [CharBool]
        public bool SettleFlag { get; set; }
    }
}
