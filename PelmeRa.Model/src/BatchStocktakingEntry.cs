using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 批次盘点单子表实体
    /// </summary>
    [Desc("快速盘点单子表")]
    [Table("BatchStocktakingEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId 
                   left join BatchStocktaking d on d.id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId")]
    public class BatchStocktakingEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK, Desc("流水号")]
        public Double FlowId { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public String SheetId { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        [Desc("批次号")]
        public String BatchId { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public Int32 Sequence { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public String ItemId { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive("b.Name")]
        public String ItemName { get; set; }
        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public String Barcode { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        public String UnitId { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("c.Name")]
        public String UnitName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格")]
        [Derive("b.Size")]
        public String Size { get; set; }
        /// <summary>
        /// 采购规格
        /// </summary>
        [Desc("采购规格")]
        public Double UnitFactor { get; set; }
        /// <summary>
        /// 盘点数量
        /// </summary>
        [Desc("盘点数量")]
        public Double StocktakingQty { get; set; }
        /// <summary>
        /// 库存单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public Double ActualQty { get; set; }
        /// <summary>
        /// 系统库存
        /// </summary>
        [Desc("系统库存")]
        public Double SystemQty { get; set; }
        /// <summary>
        /// 盈亏数量
        /// </summary>
        [Desc("盈亏数量")]
        public Double BalanceQty { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        [Desc("成本价")]
        public Double CostPrice { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        [Desc("成本金额")]
        [Derive("ActualQty * CostPrice")]
        public Double SumPrice { get; set; }
        /// <summary>
        /// 盈亏金额
        /// </summary>
        [Desc("盈亏金额")]
        public Double BalanceAmount { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Derive("isnull(e.RetailPrice,b.RetailPrice)")]
        public Double CRetailPrice { get; set; }
        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额")]
        [Derive("isnull(e.RetailPrice,b.RetailPrice)*StocktakingQty*UnitFactor")]
        public Double CRetailSubAmt { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public String Memo { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        [Desc("成本金额")]
        [Calc]
        public Double CostAmt
        {
            // CostAmt is computed in memory from the two fields rather than read from a column, so
            // it follows any edit to CostPrice or ActualQty before save. Example: CostPrice 2.5
            // and ActualQty 40 give 100. It matches the SQL-derived SumPrice only while both
            // inputs are unchanged since the row was loaded, because SumPrice is fixed at query
            // time.
            get { return CostPrice * ActualQty; }
        }
        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式")]
        [Derive("b.SellWay")]
        public String SellWay { get; set; }
        /// <summary>
        /// 批次管理标识
        /// </summary>
        [Desc("批次管理标识")]
        [Derive("b.BatchMGTFlag")]
        public String BatchMGTFlag { get; set; }
    }
}
