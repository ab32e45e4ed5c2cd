/*
 * Builds and runs the pick-list query for promotion purchase price sheets. OnSqlFilter copies the
 * user's search fields into a parameter object and encodes it as a string. OnGetData decodes the
 * SqlFilter string back into that same parameter type and pages through a stored-procedure
 * listing.
 */
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Web;
using PelmeRa.Web.Controllers.Page;
using System.Drawing.Imaging;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Pick.Sheet
{
    public class PromotionPurchasePricePickController : PickController<PelmeRa.Model.Promotion.PromotionPurchasePriceM>
    {
        protected override object OnGetData(ZalvoRa.Core.EntityParams ps)
        {
            // Whatever sheet type was encoded, it is overwritten with PM so this picker only lists
            // that type.
            PelmeRa.Model.SelectOrderVoucherParams t = StrUtil.DecodeParams(ps.SqlFilter, typeof(PelmeRa.Model.SelectOrderVoucherParams)) as PelmeRa.Model.SelectOrderVoucherParams;
            t.SheetType = "PM";
            // Results are scoped by the session user's ID, organ number and grant flag; the
            // supplier key is decoded before string conversion.
            return DataBiz<FBSNew.Bll.SelectOrderVoucherBiz>.Proxy.ListByProc(ps.PagerInfo, "PM", Sess.User.ID, Sess.User.OrganNo, Sess.User.SuperGrantFlag,
                BaseUtil.VarToStr(t.BranchId),
                BaseUtil.VarToStr(t.DestBranchId),
                BaseUtil.VarToStr(BaseUtil.DecodeKeyAsStr(t.SupplierId)),
                BaseUtil.VarToStr(t.CustomerId),
                t.VoucherId,
                BaseUtil.VarToStr(t.OptionId),
                null,
                t.Memo
                );
        }
        protected override string OnSqlFilter(dynamic queryParam, object param)
        {
            // Only non-empty query fields are copied, so blank inputs keep the object's default
            // values.
            PelmeRa.Model.SelectOrderVoucherParams t = new PelmeRa.Model.SelectOrderVoucherParams();

            //单号搜索
            if (BaseUtil.VarToStr(queryParam.Id) != "")
            {
                t.VoucherId = BaseUtil.VarToStr(queryParam.Id);
            }
            if (BaseUtil.VarToStr(queryParam.BranchName) != "")
            {
                t.BranchId = BaseUtil.VarToStr(queryParam.BranchName);
            }
            if (BaseUtil.VarToStr(queryParam.OperDateFrom) != "")
            {
                t.OperDateFrom = BaseUtil.VarToStr(queryParam.OperDateFrom);
            }
            if (BaseUtil.VarToStr(queryParam.OperDateTo) != "")
            {
                t.OperDateTo = BaseUtil.VarToStr(queryParam.OperDateTo);
            }
            return StrUtil.EncodeParams(t);
        }


    }
}
