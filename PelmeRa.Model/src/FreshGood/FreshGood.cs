/*
 * Maps item, picking-group line and tare-weight tables to entities, and defines SendScale, a plain
 * carrier of item fields with no table mapping. PickingItem's display name is built in SQL from
 * the Item, Unit and ItemBarcodeUnit joins. TareSetting adds a row number computed at query time
 * and a formatted weight string.
 */
using LanteTec.Model;

namespace PelmeRa.Model.FreshGood
{
    [Table("Item")]
    [Desc("文件")]
    public class FreshGood : Entity
    {
        /// <summary>
        /// FreshGood maps only a double Id onto the Item table.
        /// </summary>
        [PK]
        public double Id { get; set; }
    }
    /// <summary>
    /// 拣货组明细
    /// </summary>
    [Desc("拣货组明细表")]
    [Table("PickingItem")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId
                   left join ItemBarcodeUnit f on f.ItemId=a.ItemId and f.Barcode=a.Barcode
    ")]
    [OrderBy(" a.Sequence")]
    public class PickingItem:Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("拣货商品Id")]
        public string ItemId { get; set; }

        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// With no matching barcode row or a null BarcodeName, the item name is used. A blank
        /// BarcodeName gives the item name plus the unit name in parentheses, such as Name(Unit).
        /// Any other BarcodeName is used as is. The ItemBarcodeUnit join matches ItemId and Barcode
        /// together, so a barcode not registered for that item falls into the first case.
        /// </summary>
        [Desc("拣货商品名称")]
        [Derive(@"case when rtrim(f.BarcodeName) is null then b.Name
					else case when rtrim(f.BarcodeName) = ''
							then b.Name + '('+c.Name+')'
							else f.BarcodeName
						end
				  end")]
        public string ItemName { get; set; } 
    }

    /// <summary>
    /// 商品信息类
    /// </summary>
    public class SendScale
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string ItemScaleCode { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string ItemId { get; set; }
        /// <summary>
        /// 国际条码
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 副名称
        /// </summary>
        public string SubName { get; set; }
        /// <summary>
        /// 门店零售价
        /// </summary>
        public decimal Retailprice { get; set; }
        /// <summary>
        /// 促销价
        /// </summary>
        public decimal PromotionPrice { get; set; }
        /// <summary>
        /// 类别ID
        /// </summary>
        public string ItemClsId { get; set; }
        /// <summary>
        /// 商品类别名称
        /// </summary>
        public string ItemclsName { get; set; } 
        /// <summary>
        /// 保质期
        /// </summary>
        public string ShelfLife { get; set; }
        /// <summary>
        /// 计量单位名称
        /// </summary>
        public string UnitName { get; set; } 
        /// <summary>
        /// 计价类型标识
        /// </summary>
        public string ValuationFlag { get; set; }
    }

    [Desc("预置框表")]
    [Table("TareSetting")]
    [OrderBy(" a.Id")]
    public class TareSetting : Entity
    {
        [PK]
        [Desc("自增ID")]
        public int Id { get; set; } 

        [Desc("名称")]
        public string Name { get; set; } 

        [Desc("重量")]
        public double TareWeight { get; set; }

        /// <summary>
        /// row_number() numbers rows 1..n in Id order when queried, so Ids 3, 7 and 9 get Sequence
        /// 1, 2 and 3, and the numbers shift when a row is added or removed.
        /// </summary>
        [Desc("序号Id")]
        [Derive("row_number() over(order by Id)")]
        public int Sequence { get; set; }

        /// <summary>
        /// "0.###" keeps up to three decimals and drops trailing zeros: 1.5 gives "1.5kg", 2 gives
        /// "2kg", 0.12345 gives "0.123kg"; the decimal separator follows the current culture.
        /// </summary>
        [Calc]
        public string TareWeightText { get { return TareWeight.ToString("0.###") + "kg"; } }
    }
}
