/*
 * Serves the league grade price page as a tree page. The tree comes from the grade list, and
 * adding rows is turned off. Each data request reads filters from the request JSON and passes
 * them, with the pager, to the price query.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Global;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using System.Collections.Generic;
using System.Data;
using System.Web.Mvc;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.League
{
    /// <summary>
    /// 加盟等级价格
    /// </summary>
    public class LeagueGradeItemPriceController : TreePageController<LeagueGradeItemPrice>
    {
        protected override string GetFuncId()
        {
            return "1503";
        }

        public override DataTable GetTreeData(object obj)
        {
            // The tree nodes come straight from the league grade business layer, not from price
            // records.
            return LeagueGradeBiz.Proxy.ListForTree();
        }

        //加载权限
        protected override PowerItem GetLoadPower()
        {
            PowerItem power = base.GetLoadPower();
            power.CanInsert = false; //不可增加
            return power;
        }

        protected override object OnGetData(EntityParams pm)
        {
            dynamic json = ExtSessions.Request(this);
            string LeagueGradeId = "";
            string Barcode = "";
            string ItemId = "";
            
            // A missing QueryParam, or any filter it leaves out, stays an empty string, and keys
            // other than the three below are ignored.
            if (json != null && json.QueryParam != null)
            {
                dynamic qp = json.QueryParam;
                foreach (KeyValuePair<string, JToken> jp in (JObject)qp)
                {
                    if (jp.Key == "LeagueGradeId")
                    {
                        LeagueGradeId = BaseUtil.VarToStr(jp.Value);
                        // Only the grade id goes through DecodeKeyAsStr after string conversion,
                        // while Barcode and ItemId are used as given.
                        LeagueGradeId = BaseUtil.DecodeKeyAsStr(LeagueGradeId);
                    }
                    else if (jp.Key == "Barcode")
                    {
                        Barcode = BaseUtil.VarToStr(jp.Value);
                    }
                    else if (jp.Key == "ItemId")
                    {
                        ItemId = BaseUtil.VarToStr(jp.Value);
                    }
                }

            }
            return LeagueGradeItemPriceBiz.Proxy.ListAllByLeagueItemPrice(pm.PagerInfo, LeagueGradeId,Barcode,ItemId);
        }
    }
}
