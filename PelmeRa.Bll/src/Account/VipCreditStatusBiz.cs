/*
 * Lists a member's unsettled credit sheets by passing the member and operator ids to
 * VipCreditStatusDao and turning its result into a DataTable with DbUtil.ConvertTable.
 */
using System.Data;
using PelmeRa.Dal.Account;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 会员挂账 业务逻辑
    /// </summary>
    public partial class VipCreditStatusBiz : EntityBiz<VipCreditStatusBiz, VipCreditStatus>
    {
        /// <summary>
        /// 会员未结清的挂账单据(含期初账款)
        /// </summary>
        public virtual DataTable ListByVipId(string vipId, string operId)
        {
            return DbUtil.ConvertTable(Get<VipCreditStatusDao>().ListByVipId(vipId, operId));
        }
    }
}
