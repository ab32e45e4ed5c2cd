/*
 * Maps one packaging unit of an item in the ItemUnit table, keyed by FlowId, with item and unit
 * names read through joins. UnitFactor holds the purchase pack factor. StockFlag and PurchaseFlag
 * mark whether this unit serves as the item's stock or purchasing unit.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Desc("一品多包装对应关系表"),
    Table("ItemUnit"),
    JoinTables(@" left join Item I on I.Id = a.ItemId 
                   left join Unit U on U.Id = a.UnitId ")]
    public class ItemUnit : LanteTec.Model.Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK, Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }
        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId
        {
            get;
            set;
        }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品"), Derive("I.Name")]
        public string ItemName
        {
            get;
            set;
        }
        /// <summary>
        /// 单位编码
        /// </summary>
        [Desc("单位编码")]
        public string UnitId
        {
            get;
            set;
        }
        /// <summary>
        /// 单位名称
        /// </summary>
        [Desc("单位"), Derive("U.Name")]
        public string UnitName
        {
            get;
            set;
        }
        /// <summary>
        /// 采购规格
        /// </summary>
        [Desc("采购规格")]
        public double UnitFactor
        {
            get;
            set;
        }
        /// <summary>
        /// 库存单位标志
        /// </summary>
        [Desc("库存单位标志"), CharBool]
        public bool StockFlag
        {
            // CharBool maps this bool to a character column, the '0'/'1' form that the other
            // entities' SQL compares against.
            get;
            set;
        }
        /// <summary>
        /// 采购单位标志
        /// </summary>
        [Desc("采购单位标志"), CharBool]
        public bool PurchaseFlag
        {
            get;
            set;
        }
    }
}
