/*
 * Lists "ZX" vouchers for a paged pick list. OnSqlFilter packs the non-empty query fields into an
 * encoded SelectOrderVoucherParams string. OnGetData decodes ps.SqlFilter as that same type and
 * passes its fields, along with the current user's ID, organ number and grant flag, to a
 * stored-procedure listing.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelmeRa.Web.Controllers.Pick.Sheet
{
    public class ReceivingNotePickForDisController : PickController<ReceivingNote>
    {
        protected override object OnGetData(EntityParams ps)
        {
            SelectOrderVoucherParams p = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;
            // The listing call below passes "ZX" as a literal, so this assignment does not change
            // what it queries.
            p.SheetType = "ZX";
            // DestBranchId and CustomerId are never set by OnSqlFilter, so they reach the
            // procedure unchanged by the query.
            return DataBiz<FBSNew.Bll.SelectOrderVoucherBiz>.Proxy.ListByProc(ps.PagerInfo, "ZX", Sess.User.ID, Sess.User.OrganNo, Sess.User.SuperGrantFlag, BaseUtil.VarToStr(p.BranchId), BaseUtil.VarToStr(p.DestBranchId), BaseUtil.VarToStr(p.SupplierId), BaseUtil.VarToStr(p.CustomerId), p.VoucherId, BaseUtil.VarToStr(p.OptionId), "", "");
        }
        protected override string OnSqlFilter(dynamic queryParam, object param)
        {
            SelectOrderVoucherParams p = new SelectOrderVoucherParams();
            // A field is copied only when its string form is non-empty; otherwise it keeps its
            // default from the new object.
            if (BaseUtil.VarToStr(queryParam.Id) != "")
            {
                // The query's Id becomes the voucher id filter.
                p.VoucherId = BaseUtil.VarToStr(queryParam.Id);
            }
            if (BaseUtil.VarToStr(queryParam.BranchId) != "")
            {
                p.BranchId = BaseUtil.VarToStr(queryParam.BranchId);
            }
            if (BaseUtil.VarToStr(queryParam.SupplierId) != "")
            {
                p.SupplierId = BaseUtil.VarToStr(queryParam.SupplierId);
            }
            if (BaseUtil.VarToStr(queryParam.OptionId) != "")
            {
                p.OptionId = BaseUtil.VarToStr(queryParam.OptionId);
            }
            return StrUtil.EncodeParams(p);
        }
    }
}
