using LanteTec.Model;
using System;

namespace PelmeRa.Model
{
    /// <summary>
    /// 供应商单据状态表
    /// </summary>
    [Desc("供应商单据状态表"),
    Table("SupSheetStatus"),
    UserFilter("a.BranchId"),
    JoinTables(@" left join Operator b on b.Id = a.SalesMan
                   left join Operator f on f.Id = a.OperId 
                   left join Supplier d on d.Id = a.SupplierId 
                   left join Branch e on e.Id = a.BranchId
                   left join Dict:ReconciliationFlag k on k.Id = a.ReconciliationFlag  
                   left join SupStatement c on c.VoucherId = a.SheetId
                   left join Operator g on g.id = c.OperId
                   left join SysSheetTemplate z on z.SheetType = a.SheetType 
                   left join (SELECT SheetId,SUM(SubAmt/(1.0+ISNULL(InTaxRate,ISNULL(TaxRate,0)))) as SheetTaxAmt FROM dbo.ReceivingNoteEntry GROUP BY SheetId ) re on re.SheetId= a.SheetId 
                   left join (SELECT SheetId,SUM(-SubAmt/(1.0+ISNULL(InTaxRate,ISNULL(TaxRate,0)))) as SheetTaxAmt FROM dbo.ReturningEntry GROUP BY SheetId ) ret on ret.SheetId= a.SheetId 
                   left join Dict:RPFlag r on r.Id = a.RPFlag "),
    OrderBy(" a.OperDate desc ")]
    public class SupSheetStatus : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号"),PK]
        public string SheetId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string SheetType { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型"),Derive("z.SheetName")]
        public string SheetTypeName { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称"), Derive("e.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        [Desc("供应商名称"), Derive("d.Name")]
        public string SupplierName { get; set; }

        /// <summary>
        /// 收付标志
        /// </summary>
        [Desc("收付标志")]
        public int RPFlag { get; set; }

        /// <summary>
        /// 收付标志
        /// </summary>
        [Desc("收付标志"), Derive("r.Name")]
        public string RPFlagName { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额")]
        public double SheetAmt { get; set; }

        /// <summary>
        /// The untaxed amount is the sum of line SubAmt divided by 1 + rate. The rate is InTaxRate,
        /// falling back to TaxRate, falling back to 0. For example, 113 at a rate of 0.13 gives
        /// 100. Return lines are negated, so RO totals come out negative. PM sheets use SheetAmt
        /// unchanged, and every other sheet type gets 0.
        /// </summary>
        [Desc("单据未税金额"), Derive(" CASE WHEN a.SheetType = 'PI' THEN re.SheetTaxAmt WHEN a.SheetType = 'RO' THEN ret.SheetTaxAmt WHEN a.SheetType = 'PM' Then a.SheetAmt ELSE 0 END ")]
        public double SheetTaxAmt { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额"), Derive("a.SheetAmt")]
        public double SheetAmtAbs { get; set; }
        /// <summary>
        /// 已付金额
        /// </summary>
        [Desc("已付金额")]
        public double PaidAmt { get; set; }
        /// <summary>
        /// 付款状态
        /// </summary>
        [Desc("付款状态")]
        public string PayStatus { get; set; }
        /// <summary>
        /// 付款日期
        /// </summary>
        [Desc("付款日期")]
        public DateTime PayDate { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员")]
        public string SalesMan { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("单据状态备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 对账状态
        /// </summary>
        [Desc("对账状态")]
        public string ReconciliationFlag { get; set; }

        /// <summary>
        /// 对账状态
        /// </summary>
        [Desc("对账状态"), Derive("k.Name")]
        public string ReconciliationFlagName { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        [Desc("结算状态"), Derive(@"CASE a.PayStatus WHEN 0 THEN '未结算' WHEN 1 THEN '部分结算' WHEN 2 THEN '完全结算' ELSE '未结算' END")]
        public string PayStatusName { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人"), Derive("f.Name")]
        public string OperName { get; set; }

        /// <summary>
        /// RPFlagName is the label of RPFlag in the RPFlag dictionary. SupplierAmt is forced to be
        /// negative for RO and PM sheets, matching the sign of return amounts. It is declared as a string even though
        /// the SQL produces a number. The join on SupStatement by VoucherId can give more than one
        /// row per sheet when several statements point to the same voucher.
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }

        /// <summary>
        /// 对账人员
        /// </summary>
        [Desc("对账人员"), Derive("g.Name")]
        public string SupOperName { get; set; }
        /// <summary>
        /// 对账单号
        /// </summary>
        [Desc("对账单号"), Derive("c.Id")]
        public string SupSheetId { get; set; }
        /// <summary>
        /// 对账金额
        /// </summary>
        [Desc("对账金额"), Derive(" case when a.SheetType='RO' then -Abs(c.SupplierAmt) when a.SheetType='PM' then -Abs(c.SupplierAmt) else  c.SupplierAmt end")]
        public string SupplierAmt { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注"), Derive("c.Memo")]
        public string SupMemo { get; set; }
    }
}
