/*
 * Lists retail customers one page at a time, mapping the rows the DAO selects for the operator and
 * SQL filter into RetailCustomer entities.
 */
using System.Collections.Generic;
using ZalvoRa.Core;
using PelmeRa.Dal.Retail;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 顾客信息 业务逻辑
    /// </summary>
    public partial class RetailCustomerBiz : EntityBiz<RetailCustomerBiz, RetailCustomer>
    {
        /// <summary>
        /// 零售提货单客户信息分页列表(操作员有权限的机构)
        /// </summary>
        public virtual List<RetailCustomer> ListBySqlParams(IPagerInfo pagerInfo, string operId, string sqlFilter)
        {
            return Session.ListFromFree<RetailCustomer>(Get<RetailCustomerDao>().listByParamsD(pagerInfo, operId, sqlFilter));
        }
    }
}
