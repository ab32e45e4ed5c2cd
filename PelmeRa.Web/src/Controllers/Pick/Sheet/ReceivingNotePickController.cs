/*
 * Supplies a picker over receiving notes: OnSqlFilter packs the non-empty query fields into an
 * encoded filter string, and OnGetData decodes that string and returns one page of vouchers from a
 * stored-procedure list call. The two methods share SelectOrderVoucherParams, so any field added
 * to one must be handled in the other.
 */
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Pick.Sheet
{
    public class ReceivingNotePickController : Page.PickController<ReceivingNote>
    {
        protected override object OnGetData(EntityParams ps)
        {
            // SqlFilter is expected to hold the string OnSqlFilter encoded; the `as` cast yields
            // null for any other type.
            SelectOrderVoucherParams param = StrUtil.DecodeParams(ps.SqlFilter,
                typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;
            param.SheetType = "PY";

            // User ID, organ number and grant flag come from the session, so the rows returned
            // depend on who is signed in.
            return DataBiz<FBSNew.Bll.SelectOrderVoucherBiz>.Proxy.ListByProc(
                ps.PagerInfo,
                "PY",
                Sess.User.ID,
                Sess.User.OrganNo,
                Sess.User.SuperGrantFlag,
                BaseUtil.VarToStr(param.BranchId),
                BaseUtil.VarToStr(param.DestBranchId),
                BaseUtil.VarToStr(param.SupplierId),
                BaseUtil.VarToStr(param.CustomerId),
                param.VoucherId, BaseUtil.VarToStr(param.OptionId), "", "");
        }

        protected override string OnSqlFilter(object queryParam, object param)
        {
            SelectOrderVoucherParams qp = new SelectOrderVoucherParams();

            // Blank values are skipped, leaving that field at its default; for example, an Id of
            // "" sets no VoucherId.
            if (BaseUtil.VarToStr(((dynamic)queryParam).Id) != "")
                qp.VoucherId = BaseUtil.VarToStr(((dynamic)queryParam).Id);

            if (BaseUtil.VarToStr(((dynamic)queryParam).BranchId) != "")
                qp.BranchId = BaseUtil.VarToStr(((dynamic)queryParam).BranchId);

            if (BaseUtil.VarToStr(((dynamic)queryParam).SupplierId) != "")
                qp.SupplierId = BaseUtil.VarToStr(((dynamic)queryParam).SupplierId);

            if (BaseUtil.VarToStr(((dynamic)queryParam).OptionId) != "")
                qp.OptionId = BaseUtil.VarToStr(((dynamic)queryParam).OptionId);

            return StrUtil.EncodeParams(qp);
        }
    }
}
