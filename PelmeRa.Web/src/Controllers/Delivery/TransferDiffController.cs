/*
 * Serves the transfer difference sheet pages on top of the generic sheet page controller, which
 * calls these overrides. The list query combines optional filters with an approval condition for
 * the current user, and the list page receives the user's default query window. New sheets are
 * stamped with the session user and time. On save, when the system cost mode is "1", outbound
 * lines are summed per item or per bulk parent item. Approval and print counting are passed to the
 * transfer difference business proxy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Delivery;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Delivery
{
    public class TransferDiffController : SheetPageController<TransferDiff>
    {
        #region 定义/初始化
        protected override string GetFuncId()
        {
            return "0728";
        }

        protected override PowerItem GetLoadPower()
        {
            var result = base.GetLoadPower();
            // Keeps the base permissions but turns off insert and delete for this sheet type.
            result.CanInsert = false;
            result.CanDelete = false;
            return result;
        }

        #endregion

        #region 页面初始化相关
        protected override string OnSqlFilter(dynamic obj)
        {
            // A constant-true seed keeps the where clause valid when no filter applies.
            var where = " 1=1 ";
            // When obj is null, only the seed and the approval condition remain.
            if ((obj) != null)
            {
                SqlUtil.AndQDoubleLike(ref where, "a.Id", BaseUtil.VarToStr(obj.Id));
                SqlUtil.AndOneOrManySql(ref where, "a.BranchId", BaseUtil.VarToStr(obj.BranchId));
                SqlUtil.AndQSame(ref where, "a.OperId", BaseUtil.VarToStr(obj.OperId));
                SqlUtil.AndQSame(ref where, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));
                string sTime = (string)obj.OperDateFrom;
                string eTime = (string)obj.OperDateTo;
                // An empty start falls back to a fixed early date and an empty end to ten years
                // after today, so a one-sided range still has both bounds.
                var startTime = string.IsNullOrEmpty(sTime) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(sTime);
                var endTime = string.IsNullOrEmpty(eTime) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(eTime);
                // Both bounds are formatted as yyyy-MM-dd, dropping any time part.
                SqlUtil.AndQSmallDate(ref where, "a.operDate", startTime.ToString("yyyy-MM-dd"), endTime.ToString("yyyy-MM-dd"));
            }
            where += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID, new string[0]);
            return where;
        }

        protected override object OnLoadListPage()
        {
            // The user's default sheet query window is handed to the list page as STime and ETime.
            String sTime = this.user.SheetQueryDaysBegin;
            String eTime = this.user.SheetQueryDaysEnd;
            return new
            {
                STime = sTime,
                ETime = eTime,
            };
        }

        protected override void OnNewEntity(TransferDiff entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
        }

        #endregion

        #region 表单数据修改相关
        protected override ObjResult OnValidate(TransferDiff entity)
        {
            var result = new ObjResult
            {
                Status = EntityResult.FAILURE,
                Msg = ""
            };
            //保存时 判断是否有商品负库存 根据商品设置为准
            var cost_mode = MiscBiz.Proxy.GetSystemValue("System_Cost_Calculation_Mode", "0");
            var branchId = entity.BranchId;//所在门店Id
            //成本计算方式为商品时才进行判断
            if (cost_mode == "1")
            {
                // Bulk entries are fetched only for branches whose property is "7" or "8";
                // otherwise bulk stays empty and every line is treated as a plain item.
                var branch = BranchBiz.Proxy.Load(branchId);
                List<BulkItemEntry> bulk = new List<BulkItemEntry>();
                List<String> diff = new List<string>();
                // Ids are trimmed, single quotes are doubled and each id is quoted, so ids A1 and
                // O'K become 'A1','O''K'.
                var itemStr = string.Join(",", entity.Details.Select(x => "'" + (x.ItemId).Trim().Replace("'", "''") + "'"));
                if (branch.Property == "7" || branch.Property == "8")
                {
                    bulk = BulkItemBiz.Proxy.GetBulkItemEntryList(itemStr);
                }

                var negativeItemIds = new List<String>();
                //出库实体集
                var elist = entity.Details.Where(i => i.DiffQty < 0d).ToList();
                foreach (var ed in elist)
                {
                  
                    string ItemId = BaseUtil.VarToStr(ed.ItemId);
                    // Sums every outbound line of the same item, so lines of -2 and -3 give -5;
                    // repeated lines for one item yield the same sum again.
                    var qty = elist.Where(o => BaseUtil.VarToStr(o.ItemId) == ItemId).Sum(o => o.DiffQty);

                    //在散装表中存在  则是散装分割的商品
                    var entry = bulk.Find(o => o.ItemId == ItemId);
                    if (entry != null)
                    {
                        // The key becomes the bulk parent id, and diff lets each parent be handled
                        // only once.
                        ItemId = entry.BulkItemId;
                        if (diff.Contains(ItemId))
                            continue;
                        diff.Add(ItemId);
                        // Collects outbound lines whose item maps to the same bulk parent, so
                        // components of -1 and -4 give the parent a total of -5.
                        var bulkComponents = elist.FindAll(o => bulk.Find(x => x.BulkItemId == entry.BulkItemId && x.ItemId == BaseUtil.VarToStr(o.ItemId)) != null);
                        qty = bulkComponents.Sum(o => o.DiffQty);
                        var msg = "散装商品[" + ItemId + "]的成分" + string.Join(",", bulkComponents.Select(x => BaseUtil.VarToStr(x.ItemId))) + ",出库后商品库存量为负数。";
                    }
                    else
                    {
                        var msg = "商品[" + ed.ItemId + "]" + ed.ItemName + ",出库后商品库存量为负数。";

                    }
                    // Each item id enters negativeItemIds at most once.
                    if (qty < 0 && !negativeItemIds.Contains(ItemId))
                    {
                        negativeItemIds.Add(ItemId);
                    }
                }

            }
           

            result.Status = EntityResult.OK;
            return result;
        }

        protected override ObjResult OnAddPrintCount(String Id)
        {
            var result = new ObjResult();
            result.Status = EntityResult.OK;
            //增加打印次数
            TransferDiffBiz.Proxy.AddPrintCount(Id);
            return result;
        }
        #endregion

        #region 单据操作相关
        protected override ObjResult OnApprove(string id)
        {
            var result = new ObjResult();
            // The status is set to OK only after the approve call returns.
            TransferDiffBiz.Proxy.Approve(id, true, Sess.User.ID);
            result.Status = EntityResult.OK;
            return result;
        }


        #endregion
    }
}
