/*
 * Supports picking purchase/sales vouchers. OnSqlFilter packs query fields into an encoded filter
 * string, and OnGetData decodes SqlFilter in that form, adds the sheet type and session user
 * details, and asks the voucher business object for one page. The two methods share only the
 * SelectOrderVoucherParams fields carried by that string.
 */
using System.Web;
using System.Web.Mvc;

using PelmeRa.Model;
using PelmeRa.Bll;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Pick.Sheet
{
    /// <summary>
    /// 选择购销单据（未指定单据类型时默认为PI）
    /// </summary>
    public class PurchaseOrderPickController : PickController<PurchaseOrder>
    {
        /// <summary>
        /// 获取数据集
        /// </summary>
        /// <param name="ps">分页信息、过滤参数及单据类型</param>
        /// <returns>返回分页数据集</returns>
        protected override object OnGetData(EntityParams ps)
        {
            string SheetType = ps.Param.SheetType;
            SelectOrderVoucherParams param = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectOrderVoucherParams)) as SelectOrderVoucherParams;
            // A null or empty sheet type falls back to "PI"; for example "" becomes "PI", while
            // "PO" is kept.
            param.SheetType = string.IsNullOrEmpty(SheetType)?"PI":SheetType;

            FBSNew.Bll.SelectOrderVoucherBiz biz = DataBiz<FBSNew.Bll.SelectOrderVoucherBiz>.Proxy;
            // Arguments are positional, so their order must match ListByProc's parameters; user
            // ID, organ number and grant flag come from the session, not the request.
            return biz.ListByProc(ps.PagerInfo,
                param.SheetType,
                Sess.User.ID,
                Sess.User.OrganNo,
                Sess.User.SuperGrantFlag,
                ZalvoRa.Core .BaseUtil .VarToStr (param.BranchId),
                ZalvoRa.Core.BaseUtil.VarToStr(param.DestBranchId),
                ZalvoRa.Core.BaseUtil.VarToStr(param.SupplierId),
                ZalvoRa.Core.BaseUtil.VarToStr(param.CustomerId),
                param.VoucherId,
                ZalvoRa.Core.BaseUtil.VarToStr(param.OptionId),
                "",
                ""
                );
        }

        /// <summary>
        /// 生成过滤参数
        /// </summary>
        /// <param name="queryParam">查询参数</param>
        /// <param name="param">附加参数</param>
        /// <returns>编码后的过滤参数</returns>
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            SelectOrderVoucherParams ps = new SelectOrderVoucherParams();

            // Only non-empty values are copied, so absent fields keep their defaults.
            if (ZalvoRa.Core.BaseUtil.VarToStr(queryParam.Id)!="")
            {
                ps.VoucherId = ZalvoRa.Core.BaseUtil.VarToStr(queryParam.Id);
            }
            // The query's BranchId wins; param.BranchId is used only when the query's is empty,
            // e.g. query "" and param "B1" gives "B1".
            if (ZalvoRa.Core.BaseUtil.VarToStr(queryParam.BranchId) != "")
            {
                ps.BranchId = ZalvoRa.Core.BaseUtil.VarToStr(queryParam.BranchId);
            }
            else if (ZalvoRa.Core.BaseUtil.VarToStr(param.BranchId) != "")
            {
                ps.BranchId = ZalvoRa.Core.BaseUtil.VarToStr(param.BranchId);
            }
            if (ZalvoRa.Core.BaseUtil.VarToStr(queryParam.SupplierId) != "")
            {
                ps.SupplierId = ZalvoRa.Core.BaseUtil.VarToStr(queryParam.SupplierId);
            }
            return StrUtil.EncodeParams(ps);
        }
    }
}
