using System;

namespace JalnoVo
{
    /// <summary>
    /// class VipDepositInfo
    /// </summary>
    public class VipDepositInfo
    {
        /// <summary>
        /// VipId
        /// </summary>
        public string VipId { get; set; }
        /// <summary>
        /// VipClsId
        /// </summary>
        public string VipClsId { get; set; }
        /// <summary>
        /// ActualAmt
        /// </summary>
        public double ActualAmt { get; set; }
        /// <summary>
        /// PresentAmt
        /// </summary>
        public double PresentAmt { get; set; }
        /// <summary>
        /// LimitPresentAmt
        /// </summary>
        public double LimitPresentAmt { get; set; }
        /// <summary>
        /// SubAmt
        /// </summary>
        public double SubAmt { get; set; }
        /// <summary>
        /// PayAmt
        /// </summary>
        public double PayAmt { get; set; }
        /// <summary>
        /// OperId
        /// </summary>
        public string OperId { get; set; }
        /// <summary>
        /// PosBranchId
        /// </summary>
        public string PosBranchId { get; set; }
        /// <summary>
        /// OperDate
        /// </summary>
        public string OperDate { get; set; }
        /// <summary>
        /// RechargeSchemeId
        /// </summary>
        public string RechargeSchemeId { get; set; }
        /// <summary>
        /// OnlineRechargeSchemeId
        /// </summary>
        public string OnlineRechargeSchemeId { get; set; }
        /// <summary>
        /// OnlinePresentIntegral
        /// </summary>
        public double OnlinePresentIntegral { get; set; }

        /// <summary>
        /// SalesMan
        /// </summary>
        public string SalesMan { get; set; }
        /// <summary>
        /// 0未上送,1已上送，2上送失败
        /// </summary>
        public string TransFlag { get; set; }
        /// <summary>
        /// 备用字符串(标记是线上还是线下储值)
        /// </summary>
        public string Sysstr { get; set; }
        /// <summary>
        /// DutyTime
        /// </summary>
        public DateTime DutyTime { get; set; }


    }
}
