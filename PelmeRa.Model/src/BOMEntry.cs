/*
 * Maps one line of a BOM recipe, tied to its header by SheetId. Each line gives an item, its
 * processing quantity, an in/out flag and a main-material or finished-goods marker. The item name,
 * retail price and valuation flag are read from the joined Item row.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// BOM配方子表
    /// </summary>
    [Desc("BOM配方子表")]
    [Table("BOMEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId    
                   left join BOM d on d.Id =a.SheetId 
                    ")]
    public class BOMEntry : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// Reads the column from the entry's own alias a; the joined BOM table is aliased d.
        /// </summary>
        [Derive("a.SheetId")]
        [Desc("单据编号")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("商品名称"), Derive("b.Name")]
        public string ItemName { get; set; }

        [Desc("加工数量")]
        public double BOMQty { get; set; }
        /// <summary>
        /// 辅助属性
        /// </summary>
        [Desc("单价"), Derive("b.RetailPrice")]
        public double RetailPrice { get; set; }

        [Desc("加工进出标志")]
        public string Flag { get; set; }

        [Desc("主原料/成品标志"), CharBool]
        public bool MasterFlag { get; set; }

        /// <summary>
        /// 辅助属性
        /// </summary>
        [Desc("计价方式"), Derive("b.ValuationFlag")]
        public string ItemValuationFlag { get; set; }

    }
}
