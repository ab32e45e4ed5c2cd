using System;
using System.Collections.Generic;

namespace JalnoVo
{
    /// <summary>
    /// VipRecharge
    /// </summary>
    public class VipRecharge
    {
        /// <summary>
        ///打印优惠券
        /// </summary>
        public List<PromotionCertificate> PrintCertificateList;
        /// <summary>
        /// Public field, not a property, like PrintCertificateList above; it is never initialised
        /// here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<PrintGiftCertificateInfo> PrintGiftCertificateInfo;

        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Type
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// BranchId
        /// </summary>
        public string BranchId { get; set; }
        /// <summary>
        /// VipId
        /// </summary>
        public string VipId { get; set; }
        /// <summary>
        /// OperId
        /// </summary>
        public string OperId { get; set; }
        /// <summary>
        /// OperName
        /// </summary>
        public string OperName { get; set; }
        /// <summary>
        /// OperDate
        /// </summary>
        public string OperDate { get; set; }
        /// <summary>
        /// OperBranchId
        /// </summary>
        public string OperBranchId { get; set; }
        /// <summary>
        /// Amount
        /// </summary>
        public double Amount { get; set; }
        /// <summary>
        /// PresentAmt
        /// </summary>
        public double PresentAmt { get; set; }
        /// <summary>
        /// LimitPresentAmt
        /// </summary>
        public double LimitPresentAmt { get; set; }

        /// <summary>
        /// BusinessDate
        /// </summary>
        public string BusinessDate { get; set; }
        /// <summary>
        /// Memo
        /// </summary>
        public string Memo { get; set; }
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
        /// SaleManName
        /// </summary>
        public string SaleManName { get; set; }
        /// <summary>
        /// PayAmt
        /// </summary>
        public double PayAmt { get; set; }
        /// <summary>
        /// 0未上送,1已上送，2上送失败
        /// </summary>
        public string TransFlag { get; set; }

        /// <summary>
        /// 储值详细
        /// </summary>
        public List<VipRechargeEntry> VipRechargeEntryList { get; set; }

        /// <summary>
        /// retailPay
        /// </summary>
        public List<RetailPay> retailPay { get; set; }
        /// <summary>
        /// Vip
        /// </summary>
        public Vip vip { get; set; }

        /// <summary>
        /// ReturnDeposit
        /// </summary>
        public string ReturnDeposit { get; set; }

        /// <summary>
        /// DutyTime
        /// </summary>
        public DateTime DutyTime { get; set; }

        /// <summary>
        /// PicCode64
        /// </summary>
        public string PicCode64 { get; set; }
    }
}
