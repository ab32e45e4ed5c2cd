/*
 * Maps one line of a promotion-cancel sheet onto the PromotionCancelEntry table, aliased a. A line
 * names an item and barcode, a category or a brand. The display names come from left joins on
 * those ids, so each is null when its id has no match.
 */
using System;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    [Table("PromotionCancelEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join ItemCls c on c.Id = a.ItemClsId 
                   left join ItemBrand d on d.Id = a.BrandId
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode 
                   left join Unit f on f.Id = e.UnitId
                ")]
    public class PromotionCancelEntry : Entity
    {
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        
        /// <summary>
        /// Reads the row's own SheetId column explicitly.
        /// </summary>
        [Desc("单据编号"), Derive("a.SheetId")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public Int32 Sequence { get; set; }
        
        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// Uses the item name only when the barcode name is null; unlike the price-adjust line, a
        /// blank barcode name is returned as is.
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
							    else e.BarcodeName
				    end")]
        public string ItemName { get; set; }

        [Desc("规格"), Derive("b.Size")]
        public string Size { get; set; }

        [Desc("类别编码")]
        public string ItemClsId { get; set; }
        /// <summary>
        /// Null when ItemClsId is empty or matches no category row.
        /// </summary>
        [Desc("类别名称"), Derive("c.Name")]
        public string ItemClsName { get; set; }

        [Desc("品牌编码")]
        public string BrandId { get; set; }
        /// <summary>
        /// Null when BrandId matches no brand row.
        /// </summary>
        [Desc("品牌名称"), Derive("d.Name")]
        public string BrandName { get; set; }

    }
}
