/*
 * Maps a bulk item's composition sheet. Each row shares its Id with an Item, so the name, barcode
 * and purchase, wholesale and retail prices are read from that Item through the join. The
 * component lines are the BulkItemEntry rows whose BulkItemId matches.
 */
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 散装商品
    /// </summary>
    [Desc("散装商品成分单")]
    [Table("BulkItem")]
    [Join("Item", "b", "b.Id=a.Id ")]//商品信息中的数据可能会修改，所以，要连表查询出来
    public class BulkItem : Entity
    {
        [PK, Desc("商品编码")]
        public string Id { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }

        //父件名称
        [Desc("父商品名称"), Derive("b.Name")]
        public string Name { get; set; }

        //散装商品主件 中的 国际条码
        [Desc("国际条码"), Derive("b.Barcode")]
        public string Barcode { get; set; }

        //父件进货价
        [Desc("进货价"), Derive("b.PurchasePrice")]
        public double PurchasePrice { get; set; }

        //父件批发价
        [Desc("批发价"), Derive("b.SalesPrice")]
        public double SalesPrice { get; set; }

        //父件零售价
        [Desc("零售价"), Derive("b.RetailPrice")]
        public double RetailPrice { get; set; }

        /// <summary>
        /// Linked by BulkItemId rather than by SheetId as on the settlement sheets.
        /// </summary>
        [OneToMany("BulkItemId")]
        public List<BulkItemEntry> Details
        {
            get { return GetChildren<BulkItemEntry>("Details"); }
            set { SetChildren("Details", value); }
        }

    }
}
