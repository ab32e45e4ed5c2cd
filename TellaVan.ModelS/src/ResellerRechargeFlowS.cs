using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 代理商充值流水模型
    /// </summary>
    public class ResellerRechargeFlowS : EntityS
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 代理商编号
        /// </summary>
        public string ResellerId;
        /// <summary>
        /// 代理商名称
        /// </summary>
        public string ResellerName;
        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal RechargeAmt;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark;
    }
}
