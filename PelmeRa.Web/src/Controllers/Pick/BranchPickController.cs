/*
 * Produces the filter string for a branch picker in one of two forms, chosen by param.SheetType.
 * For "AlliedShop" it builds a SQL condition on alias a from the Id, Name, BranchRegion and
 * PropertyId query values. For any other value it fills a SelectBranchParams with the non-empty
 * query values plus the current session user's data, then encodes that object.
 */
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Web.Controllers.Pick
{
    public partial class BranchPickController : PelmeRa.Web.Controllers.Page.PickController<PelmeRa.Model.Branch>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            // sheetType stays empty when param is null, so a missing param takes the
            // encoded-parameters path.
            string sheetType = "";
            if (param != null)
            {
                sheetType = BaseUtil.VarToStr(param.SheetType);
            }
            if (sheetType == "AlliedShop")
            {
                // The always-true start gives each SqlUtil call an existing condition to add to
                // through ref.
                string sql = " 1=1 ";
                SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(queryParam.Id));
                SqlUtil.AndQDoubleLike(ref sql, "a.Name", BaseUtil.VarToStr(queryParam.Name));
                // Only this path decodes BranchRegion with DecodeKeyAsStr; the other path copies
                // it unchanged.
                SqlUtil.AndQSame(ref sql, "a.BranchRegion", BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(queryParam.BranchRegion)));
                SqlUtil.AndQSame(ref sql, "a.Property", BaseUtil.VarToStr(queryParam.PropertyId));
                return sql;
            }
            else
            {
                SelectBranchParams sb = new SelectBranchParams();
                if (!BaseUtil.IsEmpty(queryParam.Id))
                {
                    sb.BranchId = BaseUtil.VarToStr(queryParam.Id);
                }
                if (!BaseUtil.IsEmpty(queryParam.BranchRegion))
                {
                    sb.BranchRegion = BaseUtil.VarToStr(queryParam.BranchRegion);
                }
                if (!BaseUtil.IsEmpty(queryParam.PropertyId))
                {
                    sb.PropertyId = BaseUtil.VarToStr(queryParam.PropertyId);
                }
                if (!BaseUtil.IsEmpty(queryParam.Name))
                {
                    sb.Name = BaseUtil.VarToStr(queryParam.Name);
                }

                // These session values are set on every call, whatever the query holds.
                sb.OperId = Sess.User.ID;
                sb.OperBranchId = Sess.User.OperBranchId;
                sb.OperSuperGrantFlag = Sess.User.SuperGrantFlag;

                // This path returns encoded parameters, not a SQL condition as the AlliedShop path
                // does.
                return StrUtil.EncodeParams(sb);
            }
        }
    }
}
