/*
 * Builds and runs a paged pick list of order vouchers for delivery sheets. OnSqlFilter packs the
 * query form and an optional extra parameter into an encoded SelectOrderVoucherParams string.
 * OnGetData decodes that same type from ps.SqlFilter and passes its fields, with the session
 * user's ID, organ and grant flag, to ListByProc.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Web;
using PelmeRa.Web.Controllers.Page;
using FBSNew.Bll;

namespace PelmeRa.Web.Controllers.Pick.Sheet
{
    public class DeliveryPickController : PickController<DeliveryMaster>
    {
        protected override object OnGetData(EntityParams ps)
        {
            SelectOrderVoucherParams p = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;
            // An empty sheet type becomes "DI". "LS" is the only other value OnSqlFilter writes.
            if (string.IsNullOrEmpty(p.SheetType)) { p.SheetType = "DI"; }
            return DataBiz<SelectOrderVoucherBiz>.Proxy.ListByProc(ps.PagerInfo, p.SheetType, Sess.User.ID, Sess.User.OrganNo, Sess.User.SuperGrantFlag, BaseUtil.VarToStr(p.BranchId), BaseUtil.VarToStr(p.DestBranchId), BaseUtil.VarToStr(p.SupplierId), BaseUtil.VarToStr(p.CustomerId), p.VoucherId, BaseUtil.VarToStr(p.OptionId), "", "");
        }
        protected override string OnSqlFilter(object queryParam, object param)
        {
            SelectOrderVoucherParams p = new SelectOrderVoucherParams();
            dynamic v = queryParam;
            string strId = v.Id;
            string strBranchName = v.BranchName;
            string strDestBranchName = v.DCBranchName;
            // Each form value is copied only when it is non-empty after conversion. Branch names
            // go through DecodeKeyAsStr rather than VarToStr.
            if (BaseUtil.VarToStr(strId) != "")
            {
                p.VoucherId = BaseUtil.VarToStr(strId);
            }
            if (BaseUtil.DecodeKeyAsStr(strBranchName) != "")
            {
                p.BranchId = BaseUtil.DecodeKeyAsStr(strBranchName);
            }
            if (BaseUtil.DecodeKeyAsStr(strDestBranchName) != "")
            {
                p.DestBranchId = BaseUtil.DecodeKeyAsStr(strDestBranchName);
            }
            dynamic w = param;
            if (w != null)
            {
                // Only SheetType "LS" is applied. Its branch values overwrite the form's, even
                // when they are empty.
                if (BaseUtil.VarToStr(w.SheetType) == "LS")
                {
                    p.SheetType = BaseUtil.VarToStr(w.SheetType);
                    p.BranchId = BaseUtil.VarToStr(w.BranchId);
                    p.DestBranchId = BaseUtil.VarToStr(w.DCBranchId);
                }
            }
            return StrUtil.EncodeParams(p);
        }
    }
}
