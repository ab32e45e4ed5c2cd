/*
 * Supplies promotion pick data through a ListByProc call on PromotionCancelBiz scoped to the
 * session user, and filters a.Id from FieldValue.
 */
namespace PelmeRa.Web.Controllers.Pick
{
    using PelmeRa.Bll;
    using PelmeRa.Model;
    using PelmeRa.Web.Controllers.Page;
    using ZalvoRa.Core;

    public class PromotionPickController : PickController<PromotionM>
    {
        protected override object OnGetData(EntityParams pm)
        {
            // The pager, user ID, operating branch, SuperGrantFlag and the field value are all
            // handed to ListByProc.
            return EntityBiz<PromotionCancelBiz, PromotionCancel>.Proxy.ListByProc(pm.PagerInfo, Sess.User.ID, Sess.User.OperBranchId, Sess.User.SuperGrantFlag, pm.FieldValue);
        }

        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string str = " 1=1 ";
            if (queryParam != null)
            {
                // FieldValue is decoded by DecodeKeyAsStr before it becomes an Id condition; an
                // empty FieldValue leaves only 1=1.
                if (queryParam.FieldValue != "")
                {
                    SqlUtil.AndQDoubleLike(ref str, "a.Id", BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(queryParam.FieldValue)));
                }
            }
            return str;
        }
    }
}
