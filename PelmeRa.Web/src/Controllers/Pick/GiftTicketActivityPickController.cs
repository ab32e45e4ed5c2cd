/*
 * Builds the SQL WHERE fragment for the gift ticket activity picker from the typed search value.
 * If that value finds an activity, the fragment is an exact Id match; otherwise it is a partial
 * match on Id or Name.
 */
using PelmeRa.Bll.Promotion;
using PelmeRa.Model.Promotion;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// 选择控件----获取 购物券活动 
    /// <remarks> 通用查询</remarks>
    /// </summary>
    public class GiftTicketActivityPickController : PickController<GiftTicketActivityM>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string f = " 1=1 ";
            string value = "";
            if (queryParam != null)
            {
                value = queryParam.FieldValue;
            }

            // Empty or missing search text leaves ' 1=1 ', so every row matches.
            if (!string.IsNullOrEmpty(value))
            {
                string safeValue = value.Replace("'", "''");
                var ActMo = GiftTicketActivityMBiz.Proxy.Find(value);
                if (ActMo != null)
                {
                    f = f + " and a.Id = '" + safeValue + "'";
                }
                else
                {
                    // The parenthesis keeps the Id LIKE and the Name condition inside one AND
                    // group, and it is closed after the Name condition.
                    f += string.Format("and (a.Id like '%{0}%' ", safeValue);
                    ZalvoRa.Core.SqlUtil.OrQDoubleLike(ref f, "a.Name", value);
                    f += ")";
                }
            }
            return f;
        }

    }
}
