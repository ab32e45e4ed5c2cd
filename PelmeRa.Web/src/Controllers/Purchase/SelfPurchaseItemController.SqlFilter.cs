/*
 * Builds a SQL filter string for this delivery-item tree page from a dynamic filter object, where
 * each filter property is paired with an aliased column.
 */
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Web.Controllers.Purchase
{
    public partial class SelfPurchaseItemController : PelmeRa.Web.Controllers.Page.TreePageController<PelmeRa.Model.DeliveryItemZC>
    {

        protected override string OnSqlFilter(dynamic obj)
        {
            // The always-true seed lets each later condition be appended after it.
            var search = " 1=1 ";

            // A null filter object returns just " 1=1 ", matching every row.
            if (obj != null)
            {
                // Each helper takes search by ref and may extend it with a condition.
                SqlUtil.AndQDoubleLike(ref search, "d.BranchIds", BaseUtil.VarToStr(obj.BranchId));
                SqlUtil.AndQSame(ref search, "a.ItemId", BaseUtil.VarToStr(obj.ItemId));
                SqlUtil.AndQSame(ref search, "a.SupplierId", BaseUtil.VarToStr(obj.SupplierId));

                SqlUtil.AndQDoubleLike(ref search, "c.Barcode", BaseUtil.VarToStr(obj.ItemBarcode));
                SqlUtil.AndQDoubleLike(ref search, "c.Name", BaseUtil.VarToStr(obj.ItemName));
                SqlUtil.AndQDoubleLike(ref search, "a.Dtype", BaseUtil.VarToStr(obj.Dtype));
                
            }

            return search;
        }
    }
}
