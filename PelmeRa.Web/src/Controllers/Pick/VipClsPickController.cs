/*
 * Builds the SQL condition for the member-class pick list from the typed search text in
 * queryParam.FieldValue and the PaidFlag and PreferentialType entries of the JSON param, appending
 * each to the base " 1=1 " with AND.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Controllers.Pick;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Pick
{
    public class VipClsPickController : PickController<VipCls>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            var sqlFilter = " 1=1 ";

            //增加默认的等级查询参数
            string qVclsId = "";
            if (queryParam != null)
                qVclsId = queryParam.FieldValue;

            if (!string.IsNullOrEmpty(qVclsId))
            {
                // Single quotes are doubled so the text stays inside the quoted SQL literals built
                // below.
                string safeVclsId = qVclsId.Replace("'", "''");
                // An exact Id match gives an equality filter; otherwise the text is matched as
                // part of the Id or, through OrQDoubleLike, the name, grouped in brackets.
                if (VipClsBiz.Proxy.Find(qVclsId) != null)
                    sqlFilter += " and a.Id = '" + safeVclsId + "'";
                else
                {
                    sqlFilter += string.Format("and (a.Id like '%{0}%' ", safeVclsId);
                    SqlUtil.OrQDoubleLike(ref sqlFilter, "a.Name", qVclsId);
                    sqlFilter += ")";
                }
            }

            if (param != null)
            {
                foreach (var item in (JObject)param)
                {
                    // Only these two keys add a condition, on the key's column under alias a;
                    // other keys are ignored.
                    if (item.Key == "PaidFlag")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a."+item.Key, BaseUtil.VarToStr(item.Value));
                    }


                    if (item.Key == "PreferentialType")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                    }
                }
            }
            return sqlFilter;
        }
    }
}
