using System.Collections.Generic;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 配送分货单子表实体
    /// </summary>
    [Desc("要货申请单子表")]
    [Table("DistributionEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join ItemCls g on g.Id = b.ItemClsId
                   left join Unit c on c.Id = a.UnitId  
                   INNER JOIN Distribution d ON a.SheetId=d.Id
		           LEFT JOIN Stock f ON f.BranchId=d.DCBranchId AND f.ItemId=a.ItemId ")]
    public class DistributionEntry : Entity
    {
        #region 实体属性
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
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
        [Derive("b.Barcode")]
        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Derive("b.Name")]
        [Desc("商品名称")]
        public string ItemName { get; set; }
        /// <summary>
        /// 类别名称
        /// </summary>
        [Derive("g.Name")]
        [Desc("商品类别")]
        public string ItemClsName { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        public string UnitId { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Derive("c.Name")]
        [Desc("单位")]
        public string UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Derive("b.Size")]
        [Desc("规格")]
        public string Size { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Desc("分货数量")]
        public double DistributionQty { get; set; }

        /// <summary>
        /// 配送规格
        /// </summary>
        [Desc("配送规格")]
        public double UnitFactor { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        [Desc("配送中心库存数量")]
        [Derive("f.StockQty")]
        public double StockQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
         ///分货明细
        /// </summary>
        [Desc("分货明细")]
        public string DistributionDetails { get; set; }

        /// <summary>
        /// 子数据
        /// </summary>
        [Desc("子数据")]
        [Calc]
        public List<DistributionBranch> branchDetail { get; set; }

        /// <summary>
        /// 子数据
        /// </summary>
        [Desc("子数据")]
        [Calc]
        public List<DistributionBranchEntry> branchQtyDetail { get; set; }

       #endregion        
    }
}
