using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 套餐子商品可替换商品实体
    /// </summary>
    [Desc("套餐子项可替换商品")]
    [Table("ComboItemEntryReplace")]
    [JoinTables(@" left join Item b on b.Id = a.ReplaceItemId
                   left join Unit c on b.UnitId = c.Id
    ")]
    public class ComboItemEntryReplace : Entity
    {
        #region 实体属性
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 套餐商品编码
        /// </summary>
        [Desc("套餐主商品编码")]
        public string ComboItemId { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public int Sequence { get; set; }

        /// <summary>
        /// 子商品编码
        /// </summary>
        [Desc("子商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 子商品单价
        /// </summary>
        [Desc("子商品单价")]
        public double ActualPrice { get; set; }

        /// <summary>
        /// 替换商品编码
        /// </summary>
        [Desc("替换商品编码")]
        public string ReplaceItemId { get; set; }

        /// <summary>
        /// 替换商品单价
        /// </summary>
        [Desc("替换商品单价")]
        public double ReplacePrice { get; set; }

        /// <summary>
        /// 替换商品名称
        /// </summary>
        [Desc("替换商品名称")]
        [Derive("b.Name")]
        public string ReplaceItemName { get; set; }

        /// <summary>
        /// 替换商品单位
        /// </summary>
        [Desc("替换商品单位")]
        [Derive("c.Name")]
        public string ReplaceUnitName { get; set; }

        #endregion       
    }
}
