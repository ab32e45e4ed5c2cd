/*
 * Supplies the visit-theme pick list. The SQL condition keeps only themes whose EffectFlag column
 * is '1'. Data is fetched through the theme business proxy after the filter is reset to match all
 * rows.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelmeRa.Bll.Vip;

namespace PelmeRa.Web.Controllers.Pick
{
    public class VipVisitThemePickController : PickController<VipVisitTheme>
    {
        /// <summary>
        /// 查询条件SQL
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(object queryParam, object param)
        {
            return " 1=1 and EffectFlag = '1' ";
        }

        protected override object OnGetData(EntityParams ps)
        {
            // Replaces any filter already on ps before the list call.
            ps.SqlFilter = " 1=1 ";
            return VipVisitThemeBiz.Proxy.ListByParams(ps);
        }
    }
}
