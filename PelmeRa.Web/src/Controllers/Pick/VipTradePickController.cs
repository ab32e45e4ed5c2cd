/*
 * Supplies the trade pick list with no extra SQL condition. It also lets a client add a trade by
 * posting an Id and a trade name, which are mapped onto a new VipTrade entity and inserted through
 * the trade business proxy.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web.Http;


namespace PelmeRa.Web.Controllers.Pick
{
    public class VipTradePickController : PickController<VipTrade>
    {
        /// <summary>
        /// 查询条件SQL
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(object queryParam, object param)
        {
            // The condition is always true, so this controller adds no restriction to the pick
            // query.
            return " 1=1 ";
        }

        protected override object OnGetData(EntityParams ps)
        {
            // Overwrites any filter already on ps, so the list call is not narrowed.
            ps.SqlFilter = " 1=1 ";

            return VipTradeBiz.Proxy.ListByParams(ps);
        }

        /// <summary>
        /// 添加行业
        /// </summary>
        /// <param name="model"></param>
        [HttpPost]
        public void Create(TradeCreateModel model)
        {
            // Inserts only when the proxy reports no existing match for this Id and name.
            // Otherwise the method returns without inserting and gives the caller no sign of it.
            if (!VipTradeBiz.Proxy.IsExistName(model.Id, model.TradeName))
            {
                var trade = new VipTrade();
                trade.Id = model.Id;
                trade.Name = model.TradeName;

                VipTradeBiz.Proxy.Insert(trade);
            }
        }

        /// <summary>
        /// 新增
        /// </summary>
        public class TradeCreateModel
        {
            /// <summary>
            /// 编号
            /// </summary>
            public string Id { get; set; }
            /// <summary>
            /// 行业名称
            /// </summary>
            public string TradeName { get; set; }
        }
    }
}
