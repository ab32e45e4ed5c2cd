using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 商品库存
    ///</summary>
    [Desc("库存表")]
    [Table("Stock")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = b.UnitId
                   left join Branch d on d.Id = a.BranchId ")]
    public class Stock : Entity
    {
        /// <summary>
        /// One row per branch and item. UserFilter limits the rows by a.BranchId to the current
        /// user's branches, and the unit and size are read live from Item through the joins, so
        /// they always follow the current product record.
        /// </summary>
        public Stock() {
        }

        #region Method
        /// <summary>
        /// 库存编码
        ///</summary>
        [PK]
        [Desc("库存编码")]
        public int FlowId { get; set; }
        /// <summary>
        /// 门店编码
        /// </summary>
        [Desc("仓库编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [Desc("仓库名称")]
        [Derive("d.Name")]
        public string BranchName { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }

        /// <summary>
        /// 商品条码
        /// </summary>
        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode { get; set; }

        /// <summary>
        /// 商品单位
        /// </summary>
        [Desc("单位")]
        [Derive("b.UnitId")]
        public string UnitId { get; set; }

        /// <summary>
        /// 商品单位名称
        /// </summary>
        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        [Desc("库存数量")]
        public double StockQty { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        [Desc("成本价")]
        public double CostPrice { get; set; }

        /// <summary>
        /// 库存金额
        /// </summary>
        [Desc("库存金额")]
        public double StockAmt { get; set; }

        /// <summary>
        /// 在途进数量
        /// </summary>
        [Desc("在途进数量")]
        public double InTransitInQty { get; set; }

        /// <summary>
        /// 在途出数量
        /// </summary>
        [Desc("在途出数量")]
        public double InTransitOutQty { get; set; }

        /// <summary>
        /// 要货在途数量
        /// </summary>
        [Desc("要货在途数量")]
        public double InTransferQty { get; set; }

        /// <summary>
        /// 当前进货价
        /// </summary>
        [Desc("当前进货价")]
        public double CurPurchasePrice { get; set; }

        #endregion
    }
}
