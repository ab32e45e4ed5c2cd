using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 快速盘点单子表实体
    /// </summary>
    [Desc("快速盘点单子表")]
    [Table("BeginStocktakingEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId 
                   left join BeginStocktaking d on d.id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId")]
    public class BeginStocktakingEntry : Entity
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
        /// 成本价
        /// </summary>
        [Desc("成本价")]
        public Double BasicPrice { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        [Desc("成本金额")]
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
        /// 税率
        /// </summary>
        [Desc("税率")]
        public Double TaxRate { get; set; }
        /// <summary>
        /// 进项税率
        /// </summary>
        [Desc("进项税率")]
        public Double InTaxRate { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public String Memo { get; set; }
    }
}
