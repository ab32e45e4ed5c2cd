/*
 * Describes one recharge scheme for a branch and member class: recharge and present amounts,
 * validity, dates, limits, gift ticket settings and a message template. Amounts, dates and
 * validity are strings, LimitTimes and GiftNumber are ints, and IntegralRate is a double.
 */
namespace JalnoVo
{
    public class RechargeSchemeManage
    {
        public double FlowId { get; set; }

        public string BranchId { get; set; }

        public string VipClsIdStr { get; set; }

        public string SchemeId { get; set; }

        public string SchemeName { get; set; }

        public string VipClsId { get; set; }

        /// <summary>
        /// RechargeAmt and PresentAmt are strings, so any arithmetic on them needs a parse first.
        /// </summary>
        public string RechargeAmt { get; set; }

        public string PresentAmt { get; set; }

        public string Validate { get; set; }

        public string BeginDate { get; set; }

        public string EndDate { get; set; }

        public string Memo { get; set; }

        public int LimitTimes { get; set; }

        public string VipClsCardFlag { get; set; }

        public string PresentType { get; set; }

        public string PresentIntegral { get; set; }

        public string GiftTicketClsId { get; set; }

        public string GiftValidPeriodFlag { get; set; }

        public string GiftBeginDate { get; set; }

        public string GiftEndDate { get; set; }

        public string GiftValidDays { get; set; }

        public int GiftNumber { get; set; }

        public string MessageTemplate { get; set; }

        /// <summary>
        /// These four bools default to false, so all of them read false until they are set.
        /// </summary>
        public bool CashFlag { get; set; }

        public bool GiftTicketFlag { get; set; }

        public bool IntegralFlag { get; set; }

        public bool ItemFlag { get; set; }

        //积分方式
        public string IntegralType { get; set; }

        //积分比例
        public double IntegralRate { get; set; }
        /// <summary>
        /// PlanId is a separate string from SchemeId; nothing here ties the two together.
        /// </summary>
        public string PlanId { get; set; }
    }
}
