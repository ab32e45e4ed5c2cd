/*
 * Describes a shelf header and its lines, keyed by UniquenessStr rather than by the shelf Id. The
 * header's Details getter returns the child lines through GetChildren, and the OneToMany attribute
 * names UniquenessStr as the link. Each line reaches its header with the join e.UniquenessStr =
 * a.UniquenessStr, and reaches the branch through that header's BranchId. So the line's Id, Name,
 * BranchName and ParentMemo come from joined rows, not from columns of the line table.
 */
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Desc("商品陈列货架")]
    [Table("ItemShelf")]
    [JoinTables(@" left join Branch b on b.Id = a.BranchId ")]
    [OrderBy(@"a.Id asc")]
    public class ItemShelf:Entity
    {
        /// <summary>
        /// UniquenessStr is the primary key, and Id is a separate shelf number. Lines, and
        /// StockPretaking.ItemShelfId, point at UniquenessStr, not at Id.
        /// </summary>
        [PK]
        [Desc("编号")]
        public string UniquenessStr { get; set; }

        [Desc("货架编号")]
        public string Id { get; set; }

        [Desc("货架名称")]
        public string Name { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// BranchName is read from the Branch row joined as b on BranchId. Because the join is a
        /// left join, a missing branch row leaves it without a value.
        /// </summary>
        [Desc("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// Details has only a getter, so lines are read through GetChildren. Unlike
        /// Processing.Details, there is no SetChildren path here.
        /// </summary>
        [OneToMany("UniquenessStr")]
        public List<ItemShelfEntry> Details
        {
            get { return GetChildren<ItemShelfEntry>("Details"); }
        }
    }
    [Desc("商品陈列子表")]
    [Table("ItemShelfEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId 
                   left join ItemShelf e on e.UniquenessStr = a.UniquenessStr
                   left join Branch d on d.Id = e.BranchId ")]
    [OrderBy(@" a.FlowId ")]
    public class ItemShelfEntry : Entity
    {
        /// <summary>
        /// FlowId is a double primary key. ItemShelfId is a plain stored column, while the joins
        /// link a line to its header through UniquenessStr.
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("货架编号")]
        public string ItemShelfId { get; set; }
        /// <summary>
        /// Id and Name here are the parent shelf's number and name, read through alias e. They are
        /// not the line's own identity.
        /// </summary>
        [Desc("货架编号")]
        [Derive("e.Id")]
        public string Id { get; set; }
        [Desc("货架名称")]
        [Derive("e.Name")]
        public string Name { get; set; }
        [Desc("机构名称")]
        [Derive("d.Name")]
        public string BranchName { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode { get; set; }

        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }

        /// <summary>
        /// Both unit fields come from the item: UnitId is b.UnitId, and UnitName comes from Unit c,
        /// joined on that id.
        /// </summary>
        [Desc("单位")]
        [Derive("b.UnitId")]
        public string UnitId { get; set; }

        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        /// <summary>
        /// SectionQty, LayerQty and ShelfQty are stored independently; no formula in this class
        /// ties ShelfQty to the other two.
        /// </summary>
        [Desc("节数")]
        public double SectionQty { get; set; }

        [Desc("层数")]
        public double LayerQty { get; set; }

        [Desc("可陈列数量")]
        public double ShelfQty { get; set; }
        
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// ParentMemo is the header's Memo read through alias e. It is kept apart from the line's
        /// own Memo.
        /// </summary>
        [Desc("备注")]
        [Derive("e.Memo")]
        public string ParentMemo { get; set; }

        [Desc("货架外键")]
        public string UniquenessStr { get; set; }
    }
}
