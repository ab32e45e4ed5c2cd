/*
 * Fills a batch picker for one item at one branch. OnSqlFilter packs an optional BatchId from the
 * query into an encoded SelectBatchParams string. OnGetData decodes that string from ps.SqlFilter
 * and reads ItemId, BranchId and SheetType from ps.Param. It then builds its own SQL filter and
 * returns the matching stock rows wrapped as root. OnGetData therefore expects ps.SqlFilter to
 * hold a string in the format that OnSqlFilter produces.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using System;
using System.Collections.Generic;

namespace PelmeRa.Web.Controllers.Pick
{
    public class BatchStockPickController : PickController<BatchManagementStock>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            SelectBatchParams p = new SelectBatchParams();
            string sheetId = queryParam.BatchId;
            // BatchId is set only when the query value is non-empty. Otherwise the encoded params
            // leave it unset and no batch restriction applies.
            if (BaseUtil.VarToStr(sheetId) != "")
            {
                p.BatchId = BaseUtil.VarToStr(sheetId);
            }
            return StrUtil.EncodeParams(p);
        }

        protected override object OnGetData(EntityParams ps)
        {            
            dynamic queryParam = ps.Param;

            string SheetId = "";
            string BranchId = "";
            string ItemId = "";
            string SheetType = "";
            // Without a query parameter the ids stay empty strings, so the filter looks for ItemId
            // '' and BranchId ''.
            if (queryParam != null)
            {
                SheetId = queryParam.SheetId;
                SheetType = queryParam.SheetType;
                BranchId = queryParam.BranchId;
                ItemId = queryParam.ItemId;
                string SupplierId = queryParam.SupplierId;
                bool ApproveFlag = queryParam.ApproveFlag;
                string VoucherId = queryParam.VoucherId;
                string Sequence = queryParam.Sequence;
            }
            List<BatchManagementStock> list = new List<BatchManagementStock>();

            SelectBatchParams p = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectBatchParams)) as SelectBatchParams;
            
            EntityParams ps2 = new EntityParams();
            // The caller's paging carries over, while the filter is replaced entirely.
            ps2.PagerInfo = ps.PagerInfo;

            //bean用ItemId,BranchId去查BatchId..返回一组..
            ps2.SqlFilter = string.Format(" a.ItemId = '{0}' and a.BranchId = '{1}' ", (ItemId ?? "").Replace("'", "''"), (BranchId ?? "").Replace("'", "''"));
            // With ItemId A1, BranchId B2 and BatchId X, the filter reads a.ItemId = 'A1' and
            // a.BranchId = 'B2' and a.BatchId = 'X'.
            if (!string.IsNullOrEmpty(p.BatchId))
            {
                ps2.SqlFilter += " and a.BatchId = '" + p.BatchId.Replace("'", "''") + "'"; 
            }
            if(SheetType == "PB")//盘点单查询需要所有批次商品，包括批次数量为0 的
            {
                BatchManagementStockBiz batchBiz = BatchManagementStockBiz.Proxy;
                batchBiz.ListByParams(ps2);
                list = batchBiz.ListByParams(ps2);
                // Newest batches are listed first for stock counts.
                list.Sort((a, b) => { return b.CreateDate.CompareTo(a.CreateDate); });

            }
            else
            {
                ps2.SqlFilter += " and (a.StockQty >0 or a.ProductionDate is null ) ";//客户需求,只要不到货(无仓位 null) 就可出库
                list = BatchManagementStockBiz.Proxy.ListByParams(ps2);
                // Oldest batches come first, so the earliest stock is offered first.
                list.Sort((a, b) => { return a.CreateDate.CompareTo(b.CreateDate); });
                // A placeholder row with only BatchId set is put on top, and only when at least
                // one real batch exists.
                if (list.Count > 0)
                    list.Insert(0, new BatchManagementStock() { BatchId = "自动分配" });
            }

           
            return new { root = list };
        }
    }
}
