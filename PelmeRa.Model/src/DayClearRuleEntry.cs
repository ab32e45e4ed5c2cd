using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 日清规则单子表
    /// </summary>
    [Desc("日清规则单子表")]
    [Table("DayClearRuleEntry")]
    [JoinTables(@" left join item b on b.Id = a.ItemId
                   left join Unit c on c.Id = a.UnitId
                   left join DayClearRule r on r.Id = a.SheetId
                   left join ItemBranch ib on ib.ItemId = a.ItemId and ib.BranchId = r.BranchId
    ")]
    public class DayClearRuleEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号")]
        [PK]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        public string SheetId { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public int Sequence { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        public string UnitId { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("单位")]
        [Derive("isnull(ib.RetailPrice, b.RetailPrice)")]
        public string RetailPrice { get; set; }
    }
}
