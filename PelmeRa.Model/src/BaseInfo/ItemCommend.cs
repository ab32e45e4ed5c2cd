/*
 * Maps ItemCommend rows: one recommendation per item, with its pictures, detail text, an on-shelf
 * flag and a BeginDate to EndDate window. Name, barcode, size, status and prices are read from the
 * Item row joined as b. The category and brand names come through that item's ItemClsId and
 * ItemBrandId.
 */
using System;

namespace PelmeRa.Model.BaseInfo
{
    using Model = LanteTec.Model;

    [Model.Desc("商品推荐")]
    [Model.Table("ItemCommend ")]
    [Model.JoinTables(" left join Item b on b.Id = a.ItemId\r\n                   left join ItemCls c on c.Id = b.ItemClsId\r\n                   left join ItemBrand d on d.Id = b.ItemBrandId  \r\n                   left join Supplier e on e.Id = b.SupplierId")]
    public class ItemCommend : Model.Entity
    {
       
        /// <summary>
        /// Keyed by the item itself, so rows are told apart by ItemId alone.
        /// </summary>
        [Model.PK]
        [Model.Desc("商品编码")]
        public string ItemId { get; set; }

        [Model.Desc("商品名称")]
        [Model.Derive("b.Name")]
        public string ItemName { get; set; }

        [Model.Desc("国际条码")]
        [Model.Derive("b.Barcode")]
        public string Barcode { get; set; }


        [Model.Desc("类别名称")]
        [Model.Derive("c.Name")]
        public string ClsName { get; set; }
        [Model.Desc("品牌名称")]
        [Model.Derive("d.Name")]
        public string BrandName { get; set; }
        /// <summary>
        /// This reads the raw b.ItemStatus code, not a label; NewItemApply turns the same kind of
        /// code into text with a case expression.
        /// </summary>
        [Model.Desc("商品状态")]
        [Model.Derive("b.ItemStatus")]
        public string ItemStatusName { get; set; }

        [Model.Desc("规格")]
        [Model.Derive("b.Size")]
        public string Size { get; set; }

        [Model.Desc("零售价")]
        [Model.Derive("b.RetailPrice")]
        public double RetailPrice { get; set; }       

        [Model.Desc("会员价")]
        [Model.Derive("b.VipPrice")]
        public double VipPrice { get; set; }
        
        [Model.Desc("商品图片")]
        public string PicNames { get; set; }

            [Model.Desc("详情")]
        public string ContentDetail { get; set; }
        [Model.Desc("上架标志")]
        [Model.CharBool]
        public Boolean OnShelfFlag { get; set; }

        [Model.Desc("开始时间")]
        public DateTime BeginDate { get; set; }

        [Model.Desc("结束时间")]
        public DateTime EndDate { get; set; }
 
     


    }
}
