/*
 * Customer grade prices. The grade tree comes back as a DataTable through DbUtil.ConvertTable, and
 * the paged price list is built by CustomerGradePriceDao from the pager, filter and operator, then
 * mapped to entities by Session.ListFromFree.
 */
using System.Collections.Generic;
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal.Sale;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 客户等级价格 业务逻辑
    /// </summary>
    public partial class CustomerGradePriceBiz : EntityBiz<CustomerGradePriceBiz, CustomerGradePrice>
    {
        /// <summary>
        /// 客户等级树
        /// </summary>
        public virtual DataTable ListForTree()
        {
            return DbUtil.ConvertTable(Get<CustomerGradePriceDao>().ListForTree());
        }

        /// <summary>
        /// 客户等级价格分页列表(操作员有权限的商品)
        /// </summary>
        public virtual List<CustomerGradePrice> ListAllByCustomerGradePrice(IPagerInfo pagerInfo, string sqlFilter, string operId)
        {
            return Session.ListFromFree<CustomerGradePrice>(Get<CustomerGradePriceDao>().ListAllByCustomerGradePrice(pagerInfo, sqlFilter, operId));
        }
    }
}
