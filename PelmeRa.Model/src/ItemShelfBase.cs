/*
 * Describes a header of shelf-location records and its lines, linked by the line's SheetId to the
 * header's Id. The header's Details getter reads the lines through GetChildren, with OneToMany
 * naming SheetId. Lines pull their branch name, area name, barcode, item name, unit, pack factor,
 * size and stock quantity from joined tables. The area is reached through the header's
 * ShelfAreaId, and the stock row must match both item and branch.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Desc("商品货位档案主表")]
    [Table("ItemShelfBase")]
    [JoinTables(@"  left join Branch d on a.BranchId=d.Id ")]
    public class ItemShelfBase:Entity
    {
        /// <summary>
        /// Id is the value that each line's SheetId must equal for the join b and for Details to
        /// find that line.
        /// </summary>
        [PK]
        [Desc("单据编码")]
        public string Id { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Derive(@"d.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// The line join c reads AreaName through the header's ShelfAreaId, so every line of one
        /// sheet shows the same area.
        /// </summary>
        [Desc("货位编码")]
        public string ShelfAreaId { get; set; }

        [Desc("创建时间")]
        public DateTime OperDate { get; set; }

        [Desc("操作员")]
        public string OperId { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [OneToMany("SheetId")]
        public List<ItemShelfBaseEntry> Details
        {
            get
            {
                return GetChildren<ItemShelfBaseEntry>("Details");
            }
        }
    }

    /// <summary>
    /// Branch d is joined on the line's own BranchId, not the header's. Stock g needs both a.ItemId
    /// and a.BranchId to match.
    /// </summary>
    [Desc("商品货位档案子表")]
    [Table("ItemShelfBaseEntry")]
    [JoinTables(@"  left join ItemShelfBase b on a.SheetId=b.Id
                    left join ShelfArea c on b.ShelfAreaId=c.Id
                    left join Branch d on a.BranchId=d.Id
                    left join Item e on a.ItemId=e.Id
                    left join Unit f on e.UnitId=f.Id
                    left join Stock g on a.ItemId=g.ItemId and a.BranchId=g.BranchId
    ")]
    [OrderBy(@" SheetId asc ")]
    public class ItemShelfBaseEntry:Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编码")]
        public string SheetId { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        [Desc("货位编码")]
        public string ShelfNo { get; set; }
        
        [Desc("货架编码")]
        public string ShelfCode { get; set; }

        [Desc("单据编码")]
        public DateTime OperDate { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("机构名称")]
        [Derive(@"d.Name")]
        public string BranchName { get; set; }

        [Desc("货位区域")]
        [Derive(@"c.AreaName")]
        public string AreaName { get; set; }

        [Desc("国际条码")]
        [Derive(@"e.Barcode")]
        public string Barcode { get; set; }

        [Desc("商品名称")]
        [Derive(@"e.Name")]
        public string ItemName { get; set; }

        /// <summary>
        /// StockQty has no isnull wrapper, unlike ProcessingEntry.StockQty. An item with no Stock
        /// row at that branch gets no value from the left join.
        /// </summary>
        [Desc("存放数量")]
        [Derive(@"g.StockQty")]
        public double StockQty { get; set; }

        [Desc("单位")]
        [Derive(@"f.Name")]
        public string UnitName { get; set; }

        /// <summary>
        /// UnitFactor is declared as a string, yet it is read from the item's PurchaseFactor
        /// column.
        /// </summary>
        [Desc("包装因子")]
        [Derive(@"e.PurchaseFactor")]
        public string UnitFactor { get; set; }

        [Desc("规格")]
        [Derive(@"e.Size")]
        public string Size { get; set; }
    }
}
