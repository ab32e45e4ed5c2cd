/*
 * Serves a paged pick list of vouchers for the pre-returning entity. OnSqlFilter turns non-empty
 * query fields into an encoded filter string, and OnGetData decodes that string and passes its
 * fields to a stored-procedure listing scoped by the session user.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using FBSNew.Bll;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Pick.Sheet
{
    public class PreReturningPickController : PickController<PreReturning>
    {
        protected override object OnGetData(EntityParams ps)
        {
            // ps.SqlFilter must decode to a SelectOrderVoucherParams; otherwise p is null and the
            // SheetType assignment below throws.
            SelectOrderVoucherParams p = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;
            // The sheet type is "RO" unless the request parameters carry a non-empty SheetType.
            string sheetType = "RO";
            if (ps.Param != null && !BaseUtil.IsEmpty(ps.Param.SheetType))
            {
                sheetType = BaseUtil.VarToStr(ps.Param.SheetType);
            }
            p.SheetType = sheetType;
            // Fields left unset in the filter reach the procedure as empty strings through
            // VarToStr.
            return DataBiz<SelectOrderVoucherBiz>.Proxy.ListByProc(ps.PagerInfo, sheetType, Sess.User.ID, Sess.User.OrganNo, Sess.User.SuperGrantFlag, BaseUtil.VarToStr(p.BranchId), BaseUtil.VarToStr(p.DestBranchId),     
                BaseUtil.VarToStr(p.SupplierId), BaseUtil.VarToStr(p.CustomerId), p.VoucherId, BaseUtil.VarToStr(p.OptionId),    "", "");
        }

        protected override string OnSqlFilter(object queryParam, object param)
        {
            SelectOrderVoucherParams p = new SelectOrderVoucherParams();
            // Only non-empty values are copied, so blank query fields stay unset.
            if ((BaseUtil.VarToStr((queryParam as dynamic).Id) != ""))
            {
                p.VoucherId = BaseUtil.VarToStr((queryParam as dynamic).Id);
            }

            if ((BaseUtil.VarToStr((queryParam as dynamic).BranchId) != ""))
            {
                p.BranchId = BaseUtil.VarToStr((queryParam as dynamic).BranchId);
            }

            if ((BaseUtil.VarToStr((queryParam as dynamic).SupplierId) != ""))
            {
                p.SupplierId = BaseUtil.VarToStr((queryParam as dynamic).SupplierId);
            }

            if ((BaseUtil.VarToStr((queryParam as dynamic).OptionId) != ""))
            {
                p.OptionId = BaseUtil.VarToStr((queryParam as dynamic).OptionId);
            }
            // The encoded string comes back to OnGetData as ps.SqlFilter.
            return StrUtil.EncodeParams(p);
        }
    }
}
