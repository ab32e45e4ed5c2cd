/*
 * Provides the supplier tree query for delivery items: the caller's extra condition goes unchanged
 * to DeliveryItemDao, and the result is converted into a DataTable.
 */
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal.Purchase;
using PelmeRa.Model.Purchase;

namespace PelmeRa.Bll.Purchase
{
    /// <summary>
    /// 配送商品 业务逻辑
    /// </summary>
    public partial class DeliveryItemBiz : EntityBiz<DeliveryItemBiz, DeliveryItem>
    {
        /// <summary>
        /// 供应商树(附加条件)
        /// </summary>
        public virtual DataTable ListForTree(string strSql)
        {
            return DbUtil.ConvertTable(Get<DeliveryItemDao>().ListForTree(strSql));
        }
    }
}
