using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 供应商对账单子表
    /// </summary>
    [Desc("供应商对账单子表"), Table("SupStatementEntry"),
    JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = b.UnitId")]
    public class SupStatementEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号"), PK]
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
        [Desc("国际条码"), Derive("b.Barcode")]
        public string Barcode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称"),Derive("b.Name")]
        public string ItemName { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位"),Derive("c.Id")]
        public string UnitId { get; set; }
        /// <summary>
        /// 库存单位
        /// </summary>
        [Desc("库存单位"),Derive("c.Name")]
        public string UnitName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格"),Derive("b.Size")]
        public string Size { get; set; }
        /// <summary>
        /// 供应商数量
        /// </summary>
        [Desc("供应商数量")]
        public double SupplierQty { get; set; }
        /// <summary>
        /// 供应商单价
        /// </summary>
        [Desc("供应商单价")]
        public double SupplierPrice { get; set; }
        /// <summary>
        /// 供应商金额
        /// </summary>
        [Desc("供应商金额")]
        public double SupplierAmt { get; set; }
        /// <summary>
        /// 系统数量
        /// </summary>
        [Desc("系统数量")]
        public double SystemQty { get; set; }
        /// <summary>
        /// 系统单价
        /// </summary>
        [Desc("系统单价")]
        public double SystemPrice { get; set; }
        /// <summary>
        /// 系统金额
        /// </summary>
        [Desc("系统金额")]
        public double SystemAmt { get; set; }
        /// <summary>
        /// 差异数量
        /// </summary>
        [Desc("差异数量")]
        public double BalanceQty { get; set; }
        /// <summary>
        /// 差异单价
        /// </summary>
        [Desc("差异单价")]
        public double BalancePrice { get; set; }
        /// <summary>
        /// 差异金额
        /// </summary>
        [Desc("差异金额")]
        public double BalanceAmt { get; set; }

        /// <summary>
        /// 确认数量
        /// </summary>
        [Desc("确认数量")]
        public double ActualQty { get; set; }
        /// <summary>
        /// 确认单价
        /// </summary>
        [Desc("确认单价")]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 确认金额
        /// </summary>
        [Desc("确认金额")]
        public double ActualAmt { get; set; }
    }
}
