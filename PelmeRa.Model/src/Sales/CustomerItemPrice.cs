/*
 * Maps one special price row per FlowId for a customer and item, optionally tied to one barcode.
 * Names, unit, size and list prices are derived from the item, its base unit, the ItemBarcodeUnit
 * row matched on both item and barcode, the price-flag lookup and the customer.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Sales
{
    /// <summary>
    /// 客户商品价格管理
    /// </summary>
    [Table("CustomerItemPrice")]
    [Desc("客户商品价格管理")]
    [JoinTables(" left join Item b on b.Id = a.ItemId \r\n                   left join Unit c on c.Id = b.UnitId\r\n                   left join ItemCls d on d.Id = b.ItemClsId\r\n                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode \r\n                   left join Unit f on f.Id = e.UnitId\r\n                   left join Dict:CustomerItemPrice_PriceFlag y on y.Id = a.PriceFlag\r\n                   left join Customer g on g.Id = a.CustomerId\r\n                ")]
    [OrderBy(" a.CustomerId desc ")]
    public class CustomerItemPrice : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("客户编码")]
        public string CustomerId { get; set; }

        [Desc("客户名称")]
        [Derive("g.Name")]
        public string CustomerName { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// With no matching ItemBarcodeUnit row, rtrim of null stays null and the item name is
        /// used. A matched row with a blank name gives the item name plus its base unit, for
        /// example item Cola with unit Bottle gives Cola(Bottle). Otherwise the barcode's own name
        /// is used.
        /// </summary>
        [Desc("商品名称")]
        [Derive("case when rtrim(e.BarcodeName) is null then b.Name\r\n\t\t\t\t\t    else case when rtrim(e.BarcodeName) = ''\r\n\t\t\t\t\t\t\t    then b.Name + '('+c.Name+')'\r\n\t\t\t\t\t\t\t    else e.BarcodeName\r\n\t\t\t\t\t\t    end\r\n\t\t\t\t    end")]
        public string ItemName { get; set; }

        [Desc("国际条码")]
        public string Barcode { get; set; }

        [Desc("价格类型")]
        public string PriceFlag { get; set; }

        [Desc("价格类型")]
        [Derive("y.Name")]
        public string PriceFlagName { get; set; }

        /// <summary>
        /// When no ItemBarcodeUnit row matches, e.itemId is null and the item's base unit c is
        /// used; otherwise the barcode's unit f is used. UnitName and RetailPrice apply the same
        /// test.
        /// </summary>
        [Desc("单位")]
        [Derive("case when e.itemId is null then  c.Id else f.Id end")]
        public string UnitId { get; set; }

        [Desc("单位")]
        [Derive("case when e.itemId is null then  c.Name else f.Name end")]
        public string UnitName { get; set; }

        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        [Desc("批发价")]
        [Precision(4)]
        public double PreferentialPrice { get; set; }

        [Desc("浮动比例")]
        [Precision(4)]  
        public double Discount { get; set; }

        [Desc("零售价")]
        [Derive("case when e.itemId is null then b.RetailPrice else e.RetailPrice end")]
        public double RetailPrice { get; set; }

        [Desc("批发价")]
        [Derive("b.SalesPrice")]
        [Precision(4)]
        public double SalesPrice { get; set; }

    }
}
