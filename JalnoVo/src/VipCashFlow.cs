using System;

namespace JalnoVo
{
    /// <summary>
    /// VipCashFlow
    /// </summary>
    public class VipCashFlow
    {
        /// <summary>
        /// VipId
        /// </summary>
        public string VipId { get; set; }
        /// <summary>
        /// AcqtualAmt
        /// </summary>
        public double AcqtualAmt { get; set; }
        /// <summary>
        /// PayAmt
        /// </summary>
        public double PayAmt { get; set; }
        /// <summary>
        /// PresentAmt
        /// </summary>
        public double PresentAmt { get; set; }
        /// <summary>
        /// BalanceAmt
        /// </summary>
        public double BalanceAmt { get; set; }
        /// <summary>
        /// Type
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// OperId
        /// </summary>
        public string OperId { get; set; }
        /// <summary>
        /// OperDate
        /// </summary>
        public string OperDate { get; set; }
        /// <summary>
        /// BranchId
        /// </summary>
        public string BranchId { get; set; }
        /// <summary>
        /// Memo
        /// </summary>
        public string Memo { get; set; }
        /// <summary>
        /// RechargeSchemeId
        /// </summary>
        public string RechargeSchemeId { get; set; }
        /// <summary>
        /// ItemId
        /// </summary>
        public string ItemId { get; set; }
        /// <summary>
        /// ItemName
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// UseCounter
        /// </summary>
        public int UseCounter { get; set; }
        /// <summary>
        /// RemainCounter
        /// </summary>
        public int RemainCounter { get; set; }
        /// <summary>
        /// PayFlag
        /// </summary>
        public string PayFlag { get; set; }
    }
}
