/*
 * Lists batch stock rows for one item at one branch so a batch can be picked. OnSqlFilter turns a
 * non-empty BatchId from the query object into an encoded SelectBatchParams string. OnGetData
 * decodes that string and builds a SQL filter from the item key, the branch id and that BatchId.
 * For type "PB" it returns every matching batch, newest first; otherwise it keeps rows with stock
 * or no production date, oldest first, led by a "自动分配" entry.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary> 便利店-选择商品批次号 </summary>
    public class SelectBatchPickController : PickController<PelmeRa.Model.BatchManagementStock>
    {
        protected override string OnSqlFilter(dynamic queryParam, object param)
        {
            string batchId = null;
            if (queryParam != null)
            {
                foreach (var item in (JObject)queryParam)
                {
                    string value = BaseUtil.VarToStr(item.Value);
                    // Empty values are skipped, so batchId stays null unless BatchId has text.
                    if (!string.IsNullOrEmpty(value) && item.Key == "BatchId")
                    {
                        batchId = value;
                    }
                }
            }

            var ret = new PelmeRa.Model.SelectBatchParams { BatchId = batchId };
            return StrUtil.EncodeParams(ret);
        }

        protected override object OnGetData(EntityParams ps)
        {
            var queryParam = ps.Param;
            var cards = new List<BatchManagementStock>();
            string itemId = "";
            if (queryParam != null && (queryParam.key != null))
            {
                itemId = queryParam.key;
            }
            string branchId = "";
            if (queryParam != null && queryParam.branchid != null)
            {
                branchId = queryParam.branchid;
            }
            string type = "";
            if (queryParam != null && queryParam.type != null)
            {
                type = queryParam.type;
            }
            // Decodes the string that OnSqlFilter encoded.
            var sqlFilter = StrUtil.DecodeParams(ps.SqlFilter, typeof(PelmeRa.Model.SelectBatchParams)) as PelmeRa.Model.SelectBatchParams;
            var ep = new EntityParams();
            ep.PagerInfo = ps.PagerInfo;
            // A missing key or branch id leaves an empty string, so the filter matches a.ItemId =
            // ''.
            ep.SqlFilter = 
                " a.ItemId = '" + EscapeSql(itemId) + "' and a.BranchId = '" + EscapeSql(branchId) + "' ";
            if (!string.IsNullOrEmpty(sqlFilter.BatchId))
            {
                ep.SqlFilter += " and a.BatchId = '" + EscapeSql(sqlFilter.BatchId) + "'";
            }
            if (type == "PB")
            {
                cards = BatchManagementStockBiz.Proxy.ListByParams(ep).OrderByDescending(a => a.CreateDate).ToList();
            }
            else
            {
                ep.SqlFilter += " and (a.StockQty >0 or a.ProductionDate is null ) ";
                cards = BatchManagementStockBiz.Proxy.ListByParams(ep).OrderBy(a => a.CreateDate).ToList();
                // The placeholder row is added only when at least one batch matched, so an empty
                // result stays empty.
                if (cards.Count() > 0)
                {
                    cards.Insert(0, new PelmeRa.Model.BatchManagementStock
                    {
                        BatchId="自动分配"
                    });
                }
            }
            return cards;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal, e.g. O'Neil
        /// becomes O''Neil; null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
