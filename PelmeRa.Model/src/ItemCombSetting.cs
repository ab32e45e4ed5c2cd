/*
 * Maps one row of ItemCombSetting, which pairs a combined parent item with one component item and
 * its quantity. Two left joins on Item supply lookup details: alias b for the parent through
 * ParentItemId, and alias c for the component through ItemId. Fields prefixed with C come from c
 * and the others from b, and each side also gets an '[id]name' label.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 组合商品实体
    /// </summary>
    [Desc("组合商品")]
    [Table("ItemCombSetting")]
    [JoinTables("  left join Item b on b.Id=a.ParentItemId\r\n" +
                    "                    left join Item c on c.Id=a.ItemId")]
    public class ItemCombSetting : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }

        /// <summary>
        /// 父商品编码
        /// </summary>
        [Desc("组合商品编码")]
        public string ParentItemId
        {
            // Key into Item for alias b, which feeds Barcode, Name, ZName and the three parent
            // prices.
            get;
            set;
        }

        /// <summary>
        /// 成分商品编码
        /// </summary>
        [Desc("成分商品编码")]
        public string ItemId
        {
            // Key into Item for alias c, which feeds every C-prefixed field.
            get;
            set;
        }

        /// <summary>
        /// 成分商品数量
        /// </summary>
        [Desc("成分商品数量")]
        public double ItemQty
        {
            // Quantity of the component in this pairing; it is a double, so fractional quantities
            // fit.
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo
        {
            get;
            set;
        }

        /// <summary>
        /// 父商品国际条码
        /// </summary>
        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode
        {
            get;
            set;
        }

        /// <summary>
        /// 父商品名称
        /// </summary>
        [Desc("组合商品名称")]
        [Derive("b.Name")]
        public string Name
        {
            get;
            set;
        }/// <summary>
        /// 父商品名称
        /// </summary>
        [Desc("组合商品名称")]
        [Derive("'['+rtrim(b.id)+']'+rtrim(b.Name)")]
        public string ZName
        {
            // Trims trailing spaces from b.id and b.Name and wraps the id in square brackets, so
            // item 1001 named Cola gives [1001]Cola.
            get;
            set;
        }

        /// <summary>
        /// 父商品父商品进货价
        /// </summary>
        [Desc("进货价")]
        [Derive("b.PurchasePrice")]
        public double PurchasePrice
        {
            // The parent's own list prices come from b and are not a sum over its components.
            get;
            set;
        }

        /// <summary>
        /// 父商品批发价
        /// </summary>
        [Desc("批发价")]
        [Derive("b.SalesPrice")]
        public double SalesPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Derive("b.RetailPrice")]
        public double RetailPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 成分商品国际条码
        /// </summary>
        [Desc("国际条码")]
        [Derive("c.Barcode")]
        public string CBarcode
        {
            get;
            set;
        }

        /// <summary>
        /// 成分商品名称
        /// </summary>
        [Desc("成分商品名称")]
        [Derive("c.Name")]
        public string CName
        {
            get;
            set;
        }/// <summary>
        /// 成分商品名称
        /// </summary>
        [Desc("成分商品名称")]
        [Derive("'['+rtrim(c.Id)+']'+rtrim(c.Name)")]
        public string CName1
        {
            // Same '[id]name' pattern as ZName, but built from the component row c.
            get;
            set;
        }

        /// <summary>
        /// 成分商品父商品进货价
        /// </summary>
        [Desc("进货价")]
        [Derive("c.PurchasePrice")]
        public double CPurchasePrice
        {
            // Read from c, so this is the component item's own purchase price.
            get;
            set;
        }

        /// <summary>
        /// 成分商品父商品批发价
        /// </summary>
        [Desc("批发价")]
        [Derive("c.SalesPrice")]
        public double CSalesPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 成分商品零售价
        /// </summary>
        [Desc("零售价")]
        [Derive("c.RetailPrice")]
        public double CRetailPrice
        {
            get;
            set;
        }
    }
}
