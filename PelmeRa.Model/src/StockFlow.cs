using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    ///<summary>
    ///单据出入库流水
    ///</summary>
    [Desc("出入库流水表")]
    [Table("StockFlow")]
    public class StockFlow : Entity
    {
        /// <summary>
        /// One ledger row per stock movement of a sheet line. Sequence orders the lines within a
        /// sheet, and the Balance fields record the quantity and amount remaining after this
        /// movement. The primary key FlowId is a double, not an integer, so comparing keys for
        /// equality relies on their values staying whole numbers.
        /// </summary>
        public StockFlow() { }

        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        [Desc("单据编码")]
        public string SheetId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string SheetType { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }
        /// <summary>
        /// 操作日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 出入库标识
        /// </summary>
        [Desc("出入库标识")]
        public int IOFlag { get; set; }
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
        /// 组织标识
        /// </summary>
        [Desc("组织标识")]
        public string OrganFlag { get; set; }
        /// <summary>
        /// 组织编码
        /// </summary>
        [Desc("组织编码")]
        public string OrganId { get; set; }
        /// <summary>
        /// 门店编码
        /// </summary>
        [Desc("门店编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 实际数量
        /// </summary>
        [Desc("数量")]
        public double AcqtualQty { get; set; }
        /// <summary>
        /// 实际价格
        /// </summary>
        [Desc("价格")]
        public double AcqtualPrice { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        [Desc("成本价")]
        public double CostPrice { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        [Desc("成本金额")]
        public double CostAmt { get; set; }
        /// <summary>
        /// 结余数量
        /// </summary>
        [Desc("结余数量")]
        public double BalanceQty { get; set; }
        /// <summary>
        /// 结余价格
        /// </summary>
        [Desc("结余价格")]
        public double BalancePrice { get; set; }
        /// <summary>
        /// 结余金额
        /// </summary>
        [Desc("结余金额")]
        public double BalanceAmt { get; set; }
        /// <summary>
        /// 进项税
        /// </summary>
        [Desc("税率")]
        public double TaxRate { get; set; }
        /// <summary>
        /// 未税成本价
        /// </summary>
        [Desc("未税成本价")]
        public double UnTaxCostPrice { get; set; }
        /// <summary>
        /// 未税成本金额
        /// </summary>
        [Desc("未税成本金额")]
        public double UnTaxCostAmt { get; set; }
        /// <summary>
        /// 未税结余金额
        /// </summary>
        [Desc("未税结余金额")]
        public double UnTaxBalanceAmt { get; set; }

        /// <summary>
        /// 件数
        /// </summary>
        [Desc("件数")]
        public double PieceQty { get; set; }

        /// <summary>
        /// 结余件数
        /// </summary>
        [Desc("结余件数")]
        public double PieceBalanceQty { get; set; }

        /// <summary>
        /// 行费
        /// </summary>
        [Desc("行费")]
        public double IndustryAmt { get; set; }

        /// <summary>
        /// 结余行费
        /// </summary>
        [Desc("结余行费")]
        public double IndustryBalanceAmt { get; set; }

        /// <summary>
        /// 进项税率
        /// </summary>
        [Desc("进项税率")]
        public double InTaxRate { get; set; }
    }
}
