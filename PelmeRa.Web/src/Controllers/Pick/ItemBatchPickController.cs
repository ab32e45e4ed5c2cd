/*
 * Serves a stock-batch picker. OnSqlFilter packs the requested BatchId into an encoded
 * SelectBatchParams string. OnGetData decodes it, adds the item and branch from ps.Param, and
 * lists matching batch stock by CreateDate.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRa.Web.Controllers.Pick
{
    public class ItemBatchPickController : Web.Controllers.Page.PickController<BatchManagementStock>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            var p = new SelectBatchParams();
            if (!BaseUtil.IsEmpty(queryParam.BatchId.Value))
            {
                p.BatchId = BaseUtil.VarToStr(queryParam.BatchId.Value);
            }
            if (param == null)
            {
                // With no param the filter is the always-true " 1=1 ", so the BatchId gathered
                // above is dropped.
                return " 1=1 ";
            }
            else
            {
                return StrUtil.EncodeParams(p);
            }
        }

        protected override dynamic OnGetData(EntityParams ps)
        {
            dynamic param = ps.Param;
            StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectBatchParams));

            List<BatchManagementStock> ls = new List<BatchManagementStock>();

            string itemId = param.ItemId.Value;

            string branchId = param.BranchId.Value;

            var p = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectBatchParams)) as SelectBatchParams;

            EntityParams param2 = new EntityParams();
            param2.PagerInfo = ps.PagerInfo;

            // Doubling each single quote keeps a value inside its SQL literal, so A'1 becomes
            // 'A''1'; a null id becomes an empty string.
            param2.SqlFilter = string.Format(" a.ItemId = '{0}' and a.BranchId = '{1}' ", (itemId ?? string.Empty).Replace("'", "''"), (branchId ?? string.Empty).Replace("'", "''"));
            if (!string.IsNullOrEmpty(p.BatchId))
            {
                param2.SqlFilter += " and a.BatchId = '" + p.BatchId.Replace("'", "''") + "'";
            }
            // Keeps batches with stock on hand, and rows with no ProductionDate whatever their
            // quantity.
            param2.SqlFilter += " and (a.StockQty >0 or a.ProductionDate is null ) ";

            ls = BatchManagementStockBiz.Proxy.ListByParams(param2).OrderBy(a => a.CreateDate).ToList();

            // The placeholder row goes first only when real batches exist, so an empty result
            // stays empty.
            if (ls.Count() > 0)
                ls.Insert(0, new BatchManagementStock
                {
                    BatchId = "自动分配"
                });

            return ls;
        }
    }
}
