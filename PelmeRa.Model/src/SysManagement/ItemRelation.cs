/*
 * Pairs an online-store item code with a local item, and pulls the local item's barcode, name,
 * class, size, unit and retail price through Item, ItemCls and Unit. Item is joined with a right
 * join, so every Item row comes back, even one with no relation row. For such items ItemIdTop and
 * ItemNameTop are null.
 */
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    [Desc("淘宝商品表")]
    [Table("ItemRelation")]
    [JoinTables(@" right join Item b on b.Id = a.ItemIdTop 
               left join ItemCls d on d.Id = b.ItemClsId 
               left join Unit c on c.Id = b.UnitId ")]
    public class ItemRelation : Entity
    {
        [PK]
        [Desc("淘宝商品编码")]
        public string ItemIdTop { get; set; }
        [Desc("淘宝商品名称")]
        public string ItemNameTop { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }
        /// <summary>
        /// Taken from b.Id rather than a.ItemId. It is filled even for items with no relation row,
        /// while ItemId is null for those.
        /// </summary>
        [Desc("商品编码")]
        [Derive("b.Id")]
        public string Id { get; set; }
        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode { get; set; }
        [Desc("商品名称")]
        [Derive("b.Name")]
        public string Name { get; set; }
        [Desc("类别编码")]
        [Derive("b.ItemClsId")]
        public string ItemClsId { get; set; }
        [Desc("类别名称")]
        [Derive("d.Name")]
        public string ItemClsName { get; set; }
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }
        [Desc("单位")]
        [Derive("b.UnitId")]
        public string UnitId { get; set; }
        [Desc("库存单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }
        [Desc("零售价")]
        [Derive("b.RetailPrice")]
        public double RetailPrice { set; get; }
    }
}
