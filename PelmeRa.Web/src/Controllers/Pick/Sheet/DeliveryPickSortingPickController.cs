/*
 * Supplies a pick list of delivery sheets. OnSqlFilter packs the query's voucher id and decoded
 * branch key into an encoded SelectOrderVoucherParams string. OnGetData later decodes that string
 * from ps.SqlFilter and passes its fields, with the current user's session details, to
 * SelectOrderVoucherBiz.ListByProc.
 */
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;

using PelmeRa.Web;
using PelmeRa.Bll;
using PelmeRa.Model;
using TellaVan.Model;
using PelmeRa.Web.Controllers.Page;
using FBSNew.Bll;

namespace PelmeRa.Web.Controllers.Pick.Sheet
{
    public class DeliveryPickSortingPickController : PickController<DeliveryMaster>
    {
        protected override object OnGetData(EntityParams ps)
        {
            SelectOrderVoucherParams sop = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;
            // The sheet type is always forced to "ZG" after decoding, whatever the filter held.
            sop.SheetType = "ZG";
            // p refers to the same object as sop, so assigning through p also changes sop.
            SelectOrderVoucherParams p = sop;
            // The destination branch comes from ps.Param rather than the encoded filter, because
            // OnSqlFilter never sets it.
            p.DestBranchId = ps.Param.DestBranchId;
            // Arguments are positional: branch id first, then destination branch, with the last
            // two passed as empty strings.
            return DataBiz<SelectOrderVoucherBiz>.Proxy.ListByProc(ps.PagerInfo, p.SheetType, Sess.User.ID, Sess.User.OrganNo, Sess.User.SuperGrantFlag, p.BranchId.VarToStr(), p.DestBranchId.VarToStr(), p.SupplierId.VarToStr(), p.CustomerId.VarToStr(), p.VoucherId, p.OptionId.VarToStr(), "", "");
        }

        protected override string OnSqlFilter(object queryParam, object param)
        {
            SelectOrderVoucherParams p = new SelectOrderVoucherParams();
            string voucherId = (queryParam as dynamic).Id;
            string fengeName = (queryParam as dynamic).BranchName;
            // Each field is set only when its input is non-empty, so an empty query leaves both
            // unset in the encoded filter.
            if (voucherId.VarToStr() != "") p.VoucherId = voucherId.VarToStr();
            if (fengeName.DecodeKeyAsStr() != "") p.BranchId = fengeName.DecodeKeyAsStr();

            return p.EncodeParams();
        }
    }
}
