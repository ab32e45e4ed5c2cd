/*
 * Serves the stock-target tree page, which holds the maximum and minimum stock quantity set for an
 * item in a branch. It turns JSON filter keys into a SQL condition string and then appends the
 * multi-stage approval condition for the current user. It deletes several records in one call by
 * joining their ids. Before a save it checks the entity and gathers every failure into one
 * message, and the save is allowed only when no failure was found.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace PelmeRa.Web.Controllers.Stock
{
    public class StockTargetController : TreePageController<StockTarget>
    {
        protected override string GetFuncId()
        {
            return "0810";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
			// The " 1=1 " base is true on its own, so the helpers below always have something to
			// append to. If no key matches, only the approval condition added later limits the
			// rows.
			string sqlFilter = " 1=1 ";
			if (obj!=null)
			{
				var filter = obj as JObject;
				// Keys are compared exactly, including case, and keys that are not listed are
				// ignored. Each key maps to one column: branch to b.Id, item, class and brand to
				// the a/c columns, and name to c.Name.
				foreach (KeyValuePair<string, JToken> xx in filter)
				{
                    if (xx.Key == "BranchId")
                        SqlUtil.AndOneOrManySql(ref sqlFilter, "b.Id", BaseUtil.VarToStr(xx.Value));
                    if (xx.Key == "ItemId")
                        SqlUtil.AndOneOrManySql(ref sqlFilter, "a.ItemId", BaseUtil.VarToStr(xx.Value));
                    if (xx.Key == "ItemClsId")
                        SqlUtil.AndOneOrManySql(ref sqlFilter, "c.ItemClsId", BaseUtil.VarToStr(xx.Value));
                    if (xx.Key == "ItemBrandId")
                        SqlUtil.AndOneOrManySql(ref sqlFilter, "c.ItemBrandId", BaseUtil.VarToStr(xx.Value));
                    // The name is trimmed and wrapped in percent signs, so "milk " becomes
                    // "%milk%", a contains-style pattern.
                    if (xx.Key == "ItemName")
                        SqlUtil.AndQSame(ref sqlFilter, "c.Name", ("%" + BaseUtil.VarToStr(xx.Value).Trim())+"%");
				}
			}
            //门店查询指标过滤
            sqlFilter += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);

			return sqlFilter;
        }

        public dynamic DoDelete(DoDeleteModel model)
        {
            ObjResult objResult = new ObjResult() { Status = 0, Msg = "" };

            // A null or empty list returns Status 0 with a prompt before the business layer is
            // called.
            if (model.ItemIdList == null || model.ItemIdList.Count == 0)
            {
                objResult.Msg = "请选择需删除的行。";
                return objResult;
            }
            // For example, ["A1","B2"] becomes "A1,B2", the single string that MultiDel receives.
            string itemidlist = string.Join(",", model.ItemIdList);

            // Any exception from the delete is returned as Status 0 with the exception message
            // instead of being thrown.
            try
            {
                if (StockTargetBiz.Proxy.MultiDel(itemidlist))
                    objResult.Status = 1;
                else
                    objResult.Msg = "删除失败。";
            }
            catch (Exception ex)
            {
                objResult.Msg = ex.Message;
            }
            return objResult;
        }

        protected override ObjResult OnValidate(StockTarget entity)
        {
            ObjResult objResult = new ObjResult() { Status = 0, Msg = "" };
            // Every check adds to msg instead of returning early, so the user sees all problems at
            // once. Status becomes 1 only if msg ends up empty.
            string msg = string.Empty;
            double MaxQty = BaseUtil.VarToFloat(entity.MaxQty);
            double MinQty = BaseUtil.VarToFloat(entity.MinQty);
            if (string.IsNullOrEmpty(entity.BranchId))
            {
                msg += "仓库不能为空！<br/>";
            }
            if (string.IsNullOrEmpty(entity.ItemId))
            {
                msg += "商品不能为空！<br />";
            }
            // For example, MaxQty 5 and MinQty 10 add "最大库存5不能小于最小库存10！". Values that are missing
            // go through VarToFloat before the comparison.
            if (MaxQty < MinQty)
            {
                msg = msg + "最大库存" + MaxQty.ToString() + "不能小于最小库存" + MinQty.ToString() + "！<br />";
            }
            //新增的才判断，编辑时也带了Item导致判断有问题。
            if (entity.IsNewEntity && StockTargetBiz.Proxy.IsExistBranchItem(entity.BranchId, entity.ItemId))
            {
                msg = msg + entity.BranchName + "已经设此商品的库存指标，不能重复设置！";
            }

            // If the item lookup returns null, the bulk-item check is skipped.
            var item = ItemBiz.Proxy.Load(entity.ItemId);
            if (item != null && item.BulkItemFlag == true)
            {
                msg += "库存指标不能设置散装商品！<br />";
            }
            if (!string.IsNullOrEmpty(msg))
            {
                objResult.Msg = msg;
                return objResult;
            }

            objResult.Status = 1;
            return objResult;
        }
    }

    /// <summary>
    /// Request body for DoDelete: the ids of the rows to delete.
    /// </summary>
    public class DoDeleteModel
    {
        public List<string> ItemIdList { get; set; }
    }
}
