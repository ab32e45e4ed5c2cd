/*
 * Customer item price logic: a tree of customers that have prices, returned by the DAO as a
 * DataTable, and a duplicate check on customer, item and barcode.
 */
using System.Data;
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Model.Sales;

namespace PelmeRa.Bll.Sales
{
    /// <summary>
    /// 客户商品价格 业务逻辑
    /// </summary>
    public partial class CustomerItemPriceBiz : EntityBiz<CustomerItemPriceBiz, CustomerItemPrice>
    {
        /// <summary>
        /// 有商品价格的客户树
        /// </summary>
        public virtual DataTable ListForTree(string where)
        {
            return DbUtil.ConvertTable(Get<CustomerItemPriceDao>().ListForTree(where));
        }

        /// <summary>
        /// 客户是否已有此商品(条码)的价格
        /// </summary>
        public virtual bool IsExistCustomerItemPrice(string itemId, string barcode, string customerId)
        {
            // The ';'-separated field list pairs in order with the three values: customerId with
            // CustomerId, itemId with ItemId and barcode with Barcode. Any matching row counts as
            // existing.
            return Session.ListBy<CustomerItemPrice>("CustomerId;ItemId;Barcode",
                BaseUtil.VarToStr(customerId), BaseUtil.VarToStr(itemId), BaseUtil.VarToStr(barcode)).Any();
        }
    }
}
