/*
 * Reads the Item table, taking stock quantity and cost price from the StocktakingBackup row for
 * the same item. Because the join is a left join, an item with no backup row still appears but
 * without those values.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.StockManage
{
    /// <summary>
    /// 商品
    /// </summary>
    [Table("Item")]
    [JoinTables(" left join StocktakingBackup b on b.ItemId = a.Id ")]
    public class ItemStockQty : Entity
    {
        [PK]
        [Desc("商品编码")]
        public String Id { get; set; }

        [Desc("国际条码")]
        public String Barcode { get; set; }

        [Desc("商品名称")]
        public String Name { get; set; }

        [Desc("单位编码")]
        [Derive("a.UnitId")]
        public String UnitId { get; set; }

        [Desc("库存数量")]
        [Derive("b.StockQty")]
        public Double StockQty { get; set; }

        [Derive("b.CostPrice")]
        public Double CostPrice { get; set; }
    }

}
