/*
 * Maps a settlement line onto SupSettleEntry, aliased a, linking it to the source sheet named by
 * VoucherId. The seo subquery unions Id, amount and OperDate from seven sheet tables; UNION drops
 * identical rows, yet ids must still be unique across those tables to give one seo row per line.
 * SheetTypeName labels the line by the first two characters of VoucherId, so 'PI0001' gives the
 * receiving label and 'RO0001' the purchase-return label; a prefix not listed yields NULL, since
 * the CASE has no ELSE. NotPaidAmt is SheetAmt minus PaidAmt rounded to two places by formatting,
 * e.g. 10 − 3.333 gives 6.67.
 */
using LanteTec.Model;
using System;
using System.Linq;

namespace PelmeRa.Model
{
    /// <summary>
    /// 供应商结算单子表
    /// </summary>
    [Desc("供应商结算单子表"), 
    Table("SupSettleEntry"),
    JoinTables(@" left join Dict:RPFlag b on b.Id=a.RPFlag
                   left join 
                   (select Id,SheetAmt,OperDate as OriOperDate from SupExpenseOrder 
                   union 
                   select Id,SheetAmt,OperDate as OriOperDate from  SupAdvPayment 
                   union
                   select Id,VoucherAmt as SheetAmt,OperDate as OriOperDate from SupStatement
                   union
                   select Id,Amount as SheetAmt,OperDate as OriOperDate from ReceivingNote
                   union
                   select Id,Amount as SheetAmt,OperDate as OriOperDate from Returning
                    union
                   select Id,Amount as SheetAmt,OperDate as OriOperDate from PromotionMargin
                    union
                   select Id,SheetAmt ,OperDate as OriOperDate from ReceivingCostAdjust
                   ) seo on seo.Id=a.VoucherId ")]
    public class SupSettleEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号"),PK]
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
        /// 收付标志
        /// </summary>
        [Desc("收付标志")]
        public int RPFlag { get; set; }
        /// <summary>
        /// 收付标志
        /// </summary>
        [Desc("收付标志"), Derive("b.Name")]
        public string RPFlagName { get; set; }

        /// <summary>
        /// 原始单号
        /// </summary>
        [Desc("原始单号")]
        public string VoucherId { get; set; }
         /// <summary>
        /// 交易来源类型
        /// </summary>
        [Desc("业务类型"),Derive(@" (case left(a.VoucherId,2)    
                         when 'SF' then '供应商费用单'
                         when 'SY' then '供应商预付款单' 
                         when 'SD' then '供应商对账单' 
                         when 'SS' then '供应商结算单'    
                         when 'PI' then '验收入库单'  
                         when 'RO' then '采购退货单'
                         when 'PM' then '促销补差单'   
                         when 'KJ' then '采购成本调整单'  
                         when '' then '期初账款'           
                    end) ")]
        public string SheetTypeName { get;  set; }

        /// <summary>
        /// 应付金额
        /// </summary>
        [Desc("应付金额")]
        public double SheetAmt { get; set; }
        /// <summary>
        /// 已付金额
        /// </summary>
        [Desc("已付金额")]
        public double PaidAmt { get; set; }
        /// <summary>
        /// 未付金额
        /// </summary>
        [Desc("未付金额"),Calc]
        public double NotPaidAmt { get { return Double.Parse((SheetAmt - PaidAmt).ToString("f2")); } }
        /// <summary>
        /// 实付金额
        /// </summary>
        [Desc("实付金额")]
        public double PayAmt { get; set; }

        /// <summary>
        /// 抹零金额
        /// </summary>
        [Desc("抹零金额")]
        public double SmallAmt { get; set; }
        /// <summary>
        /// 应付日期
        /// </summary>
        [Desc("应付日期")]
        public DateTime PayDate { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        [Desc("折扣")]
        public double Discount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额"),Derive("a.SheetAmt")]
        public double VoucherAmount { get; set; }

        /// <summary>
        /// Filled from seo.OriOperDate, the OperDate of the source sheet whose Id equals VoucherId.
        /// Because the join is a left join, a line with no matching source row gets NULL here; that
        /// is the case for the 'SS' prefix, since the SupSettle table is not among the unioned
        /// tables. VoucherAmount, by contrast, reads this line's own a.SheetAmt rather than the
        /// amount from seo.
        /// </summary>
        [Desc("单据金额"), Derive("seo.OriOperDate")]
        public DateTime OriOperDate { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        public string BranchName { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
    }
}
