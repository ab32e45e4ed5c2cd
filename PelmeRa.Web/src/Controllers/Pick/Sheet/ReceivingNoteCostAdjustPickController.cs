/*
 * Serves a paged pick list of receiving notes. OnSqlFilter packs the non-empty query and
 * parent-window values into an encoded SelectOrderVoucherParams string. OnGetData decodes that
 * string from ps.SqlFilter and passes its fields, with the session user's ID, organ number and
 * grant flag, to a stored-procedure list call.
 */
using System.Web;
using System.Web.Mvc;
using FBSNew.Bll;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Pick.Sheet
{
    public class ReceivingNoteCostAdjustPickController : PelmeRa.Web.Controllers.Page.PickController<ReceivingNote>
    {
               
        protected override object OnGetData(EntityParams ps)
        {
            // The "as" cast yields null when decoding gives another type, so the reads of param
            // below expect SqlFilter to hold what OnSqlFilter encoded.
            var param = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;

            return DataBiz<SelectOrderVoucherBiz>.Proxy.ListByProc(
                                ps.PagerInfo,
                                BaseUtil.VarToStr(param.SheetType),
                                Sess.User.ID,
                                Sess.User.OrganNo,
                                Sess.User.SuperGrantFlag,
                                BaseUtil.VarToStr(param.BranchId),
                                BaseUtil.VarToStr(param.DestBranchId),
                                BaseUtil.VarToStr(BaseUtil.DecodeKeyAsStr(param.SupplierId)),
                                BaseUtil.VarToStr(param.CustomerId),
                                param.VoucherId,
                               BaseUtil.VarToStr(param.OptionId),
                                null, //order by
                                param.Memo
                            );

        }
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            SelectOrderVoucherParams o = new SelectOrderVoucherParams();

            // Each field is set only when its value converts to a non-empty string; the others
            // keep their defaults.
            if (BaseUtil.VarToStr(queryParam.Id) != "")       // 单号
            {
                o.VoucherId = BaseUtil.VarToStr(queryParam.Id);
            }
            if (BaseUtil.VarToStr(queryParam.BranchId) != "") // 分店id
            {
                o.BranchId = BaseUtil.VarToStr(queryParam.BranchId);
            }
            if (BaseUtil.VarToStr(queryParam.SupplierId) != "") // 供应商      
            {
                o.SupplierId = BaseUtil.VarToStr(queryParam.SupplierId);
            }

            if (BaseUtil.VarToStr(param.SheetType) != "")
            {
                // SheetType comes from param, the parent window's values, not from the user's
                // query.
                o.SheetType = BaseUtil.VarToStr(param.SheetType);       // 父窗口参数  
            }

            return StrUtil.EncodeParams(o);

        }

    
    }
}
