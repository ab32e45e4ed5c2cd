/*
 * Returns paged rows for the order-voucher picker by branching on the sheet type code read from
 * the request's dynamic Param. Each listed code decodes ps.SqlFilter into SelectOrderVoucherParams
 * and passes branch, customer and voucher values to SelectOrderVoucherBiz. It also passes the
 * session user's ID, organ number and super-grant flag. The two sources differ per code: some
 * values come from the decoded filter and some from the dynamic Param. Codes not listed skip
 * decoding and use ps.FieldValue as the voucher argument.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using FBSNew.Bll;

namespace PelmeRa.Web.Controllers.Pick.Sheet
{
    /// <summary>
    /// 功能描述：SelectOrderVoucherPickController
    /// </summary>
    public partial class SelectOrderVoucherPickController : PickController<SelectOrderVoucher>
    {
        #region 数据实体

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="ps">ps</param>
        /// <returns></returns>
        protected override object OnGetData(EntityParams ps)
        {
            #region 订单选单
            // Param is dynamic, so member lookups such as SheetType are resolved at run time.
            dynamic param = ps.Param;
            // The code is compared with exact, case-sensitive string equality, so a lowercase "qs"
            // falls through to the final default call.
            string proc = BaseUtil.VarToStr(param.SheetType);
            if (proc == "QS")
            {   //销售订单

                SelectOrderVoucherParams p = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;
                // For QS the decoded BranchId fills the branch slot, while the destination slot
                // gets an empty string. Supplier, customer and option come from Param; only the
                // voucher id comes from the decoded filter.
                string type = p.BranchId;
                return DataBiz<SelectOrderVoucherBiz>.Proxy.ListByProc(
                    ps.PagerInfo, proc, Sess.User.ID, Sess.User.OrganNo, Sess.User.SuperGrantFlag, type,
                     "",
                     BaseUtil.VarToStr(param.SupplierId),
                     BaseUtil.VarToStr(param.CustomerId),
                     p.VoucherId,
                     BaseUtil.VarToStr(param.OptionId));
            }
            else if (proc == "PD")
            {   //进货订单

                var p = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;
                // PD copies OptionId onto the decoded object and hands the whole object to
                // ListByProc2 rather than passing separate arguments.
                p.OptionId = BaseUtil.VarToStr(param.OptionId);

                return DataBiz<SelectOrderVoucherBiz>.Proxy.ListByProc2(ps.PagerInfo, p);
            }
            else if (proc == "PI" || proc == "PY" || proc == "RO" || proc == "KJ")
            {   //采购订单

                SelectOrderVoucherParams p = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;
                // The call below receives proc directly and only reads fields from p.
                p.SheetType = proc;
                return DataBiz<SelectOrderVoucherBiz>.Proxy.ListByProc(
                    ps.PagerInfo, proc, Sess.User.ID, Sess.User.OrganNo, Sess.User.SuperGrantFlag,
                    BaseUtil.VarToStr(p.BranchId),
                    BaseUtil.VarToStr(param.DestBranchId),
                    BaseUtil.VarToStr(param.SupplierId),
                    BaseUtil.VarToStr(param.CustomerId),
                    p.VoucherId,
                    BaseUtil.VarToStr(param.OptionId));
            }
            else if (proc == "SI" || proc == "SR" || proc == "RI")
            {   //采购通知单

                // Unlike the purchase-order codes, these take CustomerId from the decoded filter
                // and append ValidityDate as an extra trailing argument.
                SelectOrderVoucherParams p = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;
                p.SheetType = proc;
                return DataBiz<SelectOrderVoucherBiz>.Proxy.ListByProc(
                    ps.PagerInfo, proc, Sess.User.ID, Sess.User.OrganNo, Sess.User.SuperGrantFlag,
                    BaseUtil.VarToStr(p.BranchId),
                    BaseUtil.VarToStr(param.DestBranchId),
                    BaseUtil.VarToStr(param.SupplierId),
                    BaseUtil.VarToStr(p.CustomerId),
                    BaseUtil.VarToStr(p.VoucherId),
                    BaseUtil.VarToStr(param.OptionId),
                    BaseUtil.VarToStr(p.ValidityDate));
            }
            else if (proc == "DS" || proc == "DI" || proc == "DR" || proc == "DP" || proc == "LS")
            {   //调配出入库/零售
                SelectOrderVoucherParams p = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;
                string brandId = string.Empty;
                string destBranchId = string.Empty;
                string memo = string.Empty;
                // DS and DP swap the decoded values. With BranchId "A" and DestBranchId "B", the
                // branch slot gets "B" and the destination slot gets "A".
                if (proc == "DS" || proc == "DP")
                {
                    brandId = p.DestBranchId;
                    destBranchId = p.BranchId;
                }

                // Memo is forwarded only for the four transfer codes; LS keeps the empty string.
                if (proc == "DS" || proc == "DI" || proc == "DR" || proc == "DP")
                {
                    memo = p.Memo;
                }
                // DI and DR keep the decoded values in their natural order, the reverse of DS and
                // DP.
                if (proc == "DI" || proc == "DR")
                {
                    brandId = p.BranchId;
                    destBranchId = p.DestBranchId;
                }
                if (proc == "LS")
                {
                    // LS starts from Param.BranchId, and a non-empty decoded BranchId replaces it.
                    brandId = BaseUtil.VarToStr(param.BranchId);
                    if (p.BranchId != null)
                    {
                        if (!string.IsNullOrEmpty(p.BranchId))
                        {
                            brandId = p.BranchId;
                        }
                    }

                    destBranchId = BaseUtil.VarToStr(param.DestBranchId);
                }

                // The null fills the validity-date position so that memo lands in the following
                // parameter.
                return DataBiz<SelectOrderVoucherBiz>.Proxy.ListByProc(
                    ps.PagerInfo, proc, Sess.User.ID, Sess.User.OrganNo, Sess.User.SuperGrantFlag,
                    brandId, destBranchId, BaseUtil.VarToStr(param.SupplierId),
                    BaseUtil.VarToStr(param.CustomerId),
                    p.VoucherId,
                    BaseUtil.VarToStr(param.OptionId), null, memo);
            }
            #endregion

            // This default covers any code not matched above, including an empty SheetType, and
            // takes every filter value from Param.
            return DataBiz<SelectOrderVoucherBiz>.Proxy.ListByProc(
                ps.PagerInfo, proc, Sess.User.ID, Sess.User.OrganNo, Sess.User.SuperGrantFlag,
                BaseUtil.VarToStr(param.BranchId),
                BaseUtil.VarToStr(param.DestBranchId),
                BaseUtil.VarToStr(param.SupplierId),
                BaseUtil.VarToStr(param.CustomerId),
                ps.FieldValue,
                BaseUtil.VarToStr(param.OptionId));
        }
        #endregion
    }
}
