/*
 * Reads items from the Item table together with the stock quantity and cost price from Stock and
 * the trimmed unit name from Unit.
 */
namespace PelmeRa.Model.BaseInfo
{
    using Model = LanteTec.Model;

    [Model.Desc("商品")]
    [Model.Table("Item")]
    [Model.JoinTables(@" left join Stock b on b.ItemId = a.Id 
                   left join Unit c on c.Id = a.UnitId ")]
    public class ItemStock : Model.Entity
    {
        [Model.PK]
        [Model.Desc("商品编码")]
        public string Id { get; set; }

        [Model.Desc("国际条码")]
        public string Barcode { get; set; }

        [Model.Desc("商品名称")]
        public string Name { get; set; }

        [Model.Desc("规格")]
        public string Size { get; set; }

        [Model.Desc("单位")]
        [Model.Derive("a.UnitId")]
        public string UnitId { get; set; }
        [Model.Desc("单位")]
        [Model.Derive("rtrim(c.Name)")]
        public string UnitName { get; set; }

        [Model.Desc("库存数量")]
        [Model.Derive("b.StockQty")]
        public double StockQty { get; set; }

        [Model.Derive("b.CostPrice")]
        public double CostPrice { get; set; }
    }
}
