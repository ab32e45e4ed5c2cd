using System.Collections.Generic;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 套餐子商品实体
    /// </summary>
    [Desc("套餐子商品")]
    [Table("ComboItemEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on b.UnitId = c.Id
    ")]
    public class ComboItemEntry:Entity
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
        /// 子商品名称
        /// </summary>
        [Desc("子商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Desc("数量")]
        public double ActualQty { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public double ActualPrice { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt { get; set; }

     
        /// <summary>
        /// 计价方式
        /// </summary>
        [Desc("计价方式")]
        [Derive("b.ValuationFlag")]
        public string ValuationFlag { get; set; }

        /// <summary>
        /// 子商品可替换集合
        /// </summary>
        [Calc]
        public List<ComboItemEntryReplace> ReplaceDetails { get; set; }
       #endregion       
    }
}
