using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 供应商预付款单子表
    /// </summary>
    [Desc("供应商预付款单子表"), Table("SupAdvPaymentEntry"),JoinTables(" left join Dict:PayWay b on b.Id=a.PayWay")]
    public class SupAdvPaymentEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号"),PK]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>

        [Desc("单据编号"), Derive("a.SheetId")]
        public string SheetId { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public int Sequence { get; set; }
        /// <summary>
        /// 付款方式
        /// </summary>
        [Desc("付款方式")]
        public string PayWay { get; set; }
        /// <summary>
        /// 付款方式
        /// </summary>
        [Desc("付款方式"), Derive("b.Name")]
        public string PayWayName { get; set; }
        /// <summary>
        /// 付款金额
        /// </summary>
        [Desc("付款金额")]
        public double PayAmt { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
