/*
 * Supplies a pick list of enquiry requests. OnSqlFilter encodes the query's voucher id and two
 * decoded branch keys into a SelectOrderVoucherParams string. OnGetData decodes that string from
 * ps.SqlFilter and hands its fields, with sheet type "DS" and the current user's session details,
 * to SelectOrderVoucherBiz.ListByProc.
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
    public class EnquiryRequestPickController : PickController<EnquiryRequest>
    {
        protected override object OnGetData(EntityParams ps)
        {
            SelectOrderVoucherParams sop = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;
            // Setting SheetType here does not affect the call below, which passes the literal "DS"
            // directly.
            sop.SheetType = "DS";

            // DestBranchId fills the first branch position and BranchId the second; the last two
            // arguments are empty strings.
            return DataBiz<SelectOrderVoucherBiz>.Proxy.ListByProc(ps.PagerInfo, "DS", Sess.User.ID, Sess.User.OrganNo, Sess.User.SuperGrantFlag, sop.DestBranchId.VarToStr(), sop.BranchId.VarToStr(), sop.SupplierId.VarToStr(), sop.CustomerId.VarToStr(), sop.VoucherId, sop.OptionId.VarToStr(), "", "");
        }

        protected override string OnSqlFilter(object queryParam, object param)
        {
            SelectOrderVoucherParams p = new SelectOrderVoucherParams();
            string voucherId = (queryParam as dynamic).Id;
            string fengeName = (queryParam as dynamic).BranchName;
            // DCBranchName supplies the destination branch, which this filter carries unlike the
            // delivery pick.
            string fanhuiName = (queryParam as dynamic).DCBranchName;
            // Each criterion is set only when its input is non-empty, so an empty query leaves
            // voucher and both branch fields unset.
            if (voucherId.VarToStr() != "") p.VoucherId = voucherId.VarToStr();
            if (fengeName.DecodeKeyAsStr() != "") p.BranchId = fengeName.DecodeKeyAsStr();
            if (fanhuiName.DecodeKeyAsStr() != "") p.DestBranchId = fanhuiName.DecodeKeyAsStr();

            return p.EncodeParams();
        }
    }
}
