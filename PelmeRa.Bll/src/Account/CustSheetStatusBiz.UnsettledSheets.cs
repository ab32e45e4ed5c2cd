/*
 * Lists a customer's unsettled sheets through CustSheetStatusDao and converts the DAO result with
 * DbUtil.ConvertTable before returning it.
 */
using System.Data;
using PelmeRa.Dal.Account;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    public partial class CustSheetStatusBiz : EntityBiz<CustSheetStatusBiz, CustSheetStatus>
    {
        /// <summary>
        /// 客户在结算机构范围内未结清的单据(含期初账款)
        /// </summary>
        public virtual DataTable ListByCustomerId(string customerId, string operId, string branchId)
        {
            return DbUtil.ConvertTable(Get<CustSheetStatusDao>().ListByCustomerId(customerId, operId, branchId));
        }
    }
}
