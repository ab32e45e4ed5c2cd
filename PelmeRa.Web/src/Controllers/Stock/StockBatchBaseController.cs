/*
 * Serves the stocktaking batch page: it fills defaults for a new batch, expands a stored range id
 * list into display ids and names, and exposes POST actions to check pending deliveries, save,
 * void and validate deletion. RangeFlag picks the range kind: "0" is whole-shop with no id list,
 * and "1", "2" and "3" hold item category, supplier and brand ids. Ids are stored comma-separated
 * but edited semicolon-separated, so OnLoadEntity converts to semicolons and the save and check
 * actions convert back to commas. SaveStockPlan runs its conflict checks before it inserts or
 * updates, and each change is written to the log through LogAction.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http;

using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Stock
{
    public class StockBatchBaseController : SheetPageController<StocktakingBatch>
    {
        protected override string GetFuncId()
        {
            return "0801";
        }

        /// <summary>
        /// Gives the page the RangeFlag dictionary entries, so the client can offer the range kinds
        /// that the actions below branch on.
        /// </summary>
        protected override object OnLoadPage(StocktakingBatch entity)
        {
            return new
            {
                RangeFlag = PelmeRa.Bll.DictTable.DictTableBiz.Proxy.GetDict("RangeFlag", "1=1")
            };
        }

        protected override void OnNewEntity(StocktakingBatch entity)
        {
            // A new batch starts as whole-shop, stamped with the current user and time.
            entity.RangeFlag = "0";
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperDate = System.DateTime.Now;
        }

        /// <summary>
        /// Rebuilds ItemClsId and ItemClsName as parallel semicolon lists for display. For example,
        /// flag "1" with stored "5,7", where category 7 no longer exists, gives ids "5;7" and names
        /// "&lt;name of 5&gt;;&lt;fixed placeholder&gt;". Keeping the id of a missing record keeps
        /// the two lists aligned position by position. Flag "0" or any unknown flag yields two
        /// empty strings.
        /// </summary>
        protected override void OnLoadEntity(StocktakingBatch entity)
        {
            entity.ItemClsId = entity.ItemClsId.Replace(",", ";");
            string ItemClsIds = "";
            string ItemClsNames = "";
            foreach (string item in entity.ItemClsId.Split(';'))
            {
                // Empty pieces from doubled or trailing separators are skipped, so they add no
                // empty name.
                if (item != "")
                {
                    if (entity.RangeFlag == "1")
                    {
                        var itemCls = PelmeRa.Bll.BaseInfo.ItemClsBiz.Proxy.SearchById(item);
                        if (itemCls != null)
                        {
                            ItemClsIds = ItemClsIds + itemCls.Id + ";";
                            ItemClsNames = ItemClsNames + itemCls.Name + ";";
                        }
                        else
                        {
                            ItemClsIds = ItemClsIds + item + ";";
                            ItemClsNames = ItemClsNames + "已删除;";
                        }
                        
                    }
                    else if (entity.RangeFlag == "2")
                    {
                        var supplier = SupplierBiz.Proxy.Find(item);
                        if (supplier != null)
                        {
                            ItemClsIds = ItemClsIds + supplier.Id + ";";
                            ItemClsNames = ItemClsNames + supplier.Name + ";";
                        }
                        else
                        {
                            ItemClsIds = ItemClsIds + item + ";";
                            ItemClsNames = ItemClsNames + "已删除;";
                        }
                    }
                    else if (entity.RangeFlag == "3")
                    {
                        // The brand lookup returns a sequence, so only its first match is used.
                        var brand = ItemBrandBiz.Proxy.SearchById(item).FirstOrDefault();
                        if (brand != null)
                        {
                            ItemClsIds = ItemClsIds + brand.Id + ";";
                            ItemClsNames = ItemClsNames + brand.Name + ";";
                        }
                        else
                        {
                            ItemClsIds = ItemClsIds + item + ";";
                            ItemClsNames = ItemClsNames + "已删除;";
                        }
                    }
                }
            }
            // Each appended piece ends with ";", so the last separator is cut off. An empty result
            // is left as it is.
            if (ItemClsIds.Length > 1)
            {
                ItemClsIds = ItemClsIds.Substring(0, ItemClsIds.Length - 1);
            }
            if (ItemClsNames.Length >1)
            {
                ItemClsNames = ItemClsNames.Substring(0, ItemClsNames.Length - 1);
            }
            entity.ItemClsId = ItemClsIds;
            entity.ItemClsName = ItemClsNames;
        }

        [HttpPost]
        public object ValidationNotReceiving(StocktakingBatch entity)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = "",
                Code="0" 
            };
            StringBuilder notReceiving = new StringBuilder();
            // The branch key arrives encoded and is decoded before the query.
            var branchId = BaseUtil.DecodeKeyAsStr(entity.BranchId);
            var ItemClsId = string.Empty;
            // A whole-shop check sends an empty id list. Otherwise the semicolon list becomes the
            // comma form the query takes.
            if (entity.RangeFlag == "0")
            {
                ItemClsId = "";
            }
            else
            {
                ItemClsId = entity.ItemClsId.Replace(";", ",");
            }
            foreach (DataRow dr in StocktakingBatchBiz.Proxy.GetNotReceivingOfDelivery(branchId, entity.RangeFlag, ItemClsId).Rows)
            {
                // Each pending document adds one line in the form SheetName[Id]Caption followed by
                // ";".
                notReceiving.AppendLine(dr["SheetName"].ToString()+"["+dr["Id"].ToString()+"]"+dr["Caption"].ToString()+";");
            }
            if (notReceiving.Length>0)
            {
                result.Status = 0;
                result.Code = "1";
                result.Msg= notReceiving.ToString();
                return new { Result = result };
            }
            result.Status = 1;
            return new { Result = result };
        }

        [HttpPost]
        public object SaveStockPlan(StocktakingBatch entity)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = "",
                Code="0"
            };
            StocktakingBatch stockBatch = new StocktakingBatch();
            try
            {
                StringBuilder sheet = new StringBuilder();
                string stockBatchMsg = string.Empty;
                StringBuilder stockByRange = new StringBuilder();
                if (entity.RangeFlag == "0")
                {
                    entity.ItemClsId = "";
                }
                else
                {
                    entity.ItemClsId = entity.ItemClsId.Replace(";", ",");
                }
                // Unapproved sheets in the range block creation. The Contains check on the text
                // built so far skips a sheet id that has already been listed.
                DataTable notApproveSheetTable = StocktakingBatchBiz.Proxy.GetNotApproveSheet(entity.BranchId, entity.RangeFlag, entity.ItemClsId);
                if (notApproveSheetTable.Rows.Count>0)
                {
                    foreach (DataRow dr in notApproveSheetTable.Rows)
                    {
                        if (!sheet.ToString().Contains(dr["Id"].ToString()))
                        {
                            sheet.AppendFormat("{0}{1}未审核。<br/>",dr["name"].ToString(), dr["Id"].ToString());
                        }
                    }
                    if (sheet.ToString().Length>0)
                    {
                        sheet.Append("该盘点批次不能创建。");
                    }
                    
                }


                // Each other pending batch of the branch is checked. A whole-shop batch on either side
                // blocks creation. Batches of the same range type conflict only on shared ids.
                // Different non-whole-shop range types never conflict.
                DataTable dtStockBatch = StocktakingBatchBiz.Proxy.GetStocktakingBatchInfo(entity.BranchId);
                if (dtStockBatch.Rows.Count > 0)
                {
                    StringBuilder itemClsId = new StringBuilder();
                    // An empty id list, as in whole-shop, splits into one empty string.
                    string[] idList = entity.ItemClsId.Trim(',').Split(',');
                    foreach (DataRow dr in dtStockBatch.Rows)
                    {
                        // When editing, the batch's own stored row is skipped, so it never
                        // conflicts with itself.
                        if (!string.IsNullOrEmpty(entity.Id) && dr["Id"].ToString() == entity.Id)
                        {
                            continue;
                        }
                        if (dr["RangeFlag"].ToString() == "0")
                        {
                            stockBatchMsg = "存在未审核的全店盘点批次，不能新建批次";
                            // Breaking stops the scan, but overlaps already found in earlier rows
                            // stay in stockByRange.
                            break;
                        }
                        else if (entity.RangeFlag == "0")
                        {
                            stockBatchMsg = "存在未审核的批次，不能新建全店盘点批次";
                            break;
                        }
                        else if (entity.RangeFlag.Trim() == BaseUtil.VarToStr(dr["RangeFlag"].ToString()).Trim())
                        {
                            // Keeps the stored ids that also appear in the new list. For example,
                            // stored "A,B,C" and new "B,D" give just B.
                            foreach (string range in dr["ItemClsId"].ToString().Trim(',').Split(',').Where(x => idList.Where(y => y == x).FirstOrDefault() == x).ToList())
                            {
                                itemClsId.AppendFormat("编码为{0}的{1}，", range, entity.RangeFlag == "1" ? "商品类别" : entity.RangeFlag == "2" ? "供应商" : "品牌");
                            }
                        }
                        // The overlaps of one row become one message naming that batch, then the
                        // buffer is cleared for the next row.
                        if (itemClsId.ToString().Length > 0)
                        {
                            stockByRange.AppendFormat("盘点批次{0}中存在{1}且未审核,不能重复创建。", dr["Id"].ToString(), itemClsId.ToString().TrimEnd(','));
                            itemClsId.Clear();
                        }
                    }
                }
                // Only one message is returned, with priority: range overlaps, then whole-shop
                // conflicts, then unapproved sheets.
                if (stockByRange.ToString().Length > 0)
                {
                    result.Msg = stockByRange.ToString();
                    
                }
                else if (stockBatchMsg.Length > 0)
                {
                    result.Msg = stockBatchMsg.ToString();
                }
                else if (sheet.ToString().Length>0)
                {
                    result.Msg = sheet.ToString();
                }
                if (!string.IsNullOrEmpty(result.Msg))
                {
                    result.Status = 0;
                    return new { Result = result };
                }

                string Id = entity.Id;

                stockBatch.Type = "PH";
                // A new batch gets a fresh sheet number for type "PH" and the user's organisation.
                // An edit keeps its id.
                stockBatch.Id = string.IsNullOrEmpty(Id) ? MiscBiz.Proxy.GetSheetNo(stockBatch.Type, Sess.User.OrganNo) : Id;
                var branchId = entity.BranchId;
                stockBatch.BranchId = branchId;
                // If no branch is found, reading Name throws, and the catch turns that into an
                // error result.
                var branch = BranchBiz.Proxy.SearchById(branchId);
                stockBatch.BranchName = branch.Name;
                stockBatch.RangeFlag = entity.RangeFlag;
                if (stockBatch.RangeFlag=="0")
                {
                    stockBatch.ItemClsId = "";
                }
                else
                {
                    // ItemClsId was already turned into commas above, so this Replace changes
                    // nothing more.
                    stockBatch.ItemClsId = entity.ItemClsId.Replace(";", ",");
                }
                stockBatch.OperId = Sess.User.ID;
                stockBatch.OperDate = System.DateTime.Now;
                stockBatch.OperBranchId = Sess.User.OperBranchId;
                // The flags are reset on every save, so an update also writes them back as not
                // approved, not entered and not neglected.
                stockBatch.ApproveFlag = false;
                stockBatch.EntryFlag = false;
                stockBatch.NeglectFlag = false;
                stockBatch.Memo =entity.Memo;
                if (string.IsNullOrEmpty(Id))
                {
                    StocktakingBatchBiz.Proxy.Insert(stockBatch);
                    LogAction("新增盘点计划",stockBatch.Id);

                    
                }
                else
                {
                    // The approval state is read again right before updating, so an approved batch
                    // is never overwritten. If the record is not found, the update still goes
                    // ahead.
                    var currentStockBatch = StocktakingBatchBiz.Proxy.Load(Id);
                    if (currentStockBatch != null && currentStockBatch.ApproveFlag)
                    {
                        result.Msg = "盘点单已审核，不允许修改";
                        return new { Result = result };
                    }
                    StocktakingBatchBiz.Proxy.Update(stockBatch);
                    LogAction("保存盘点计划",stockBatch.Id);
                }

                
            }
            catch (Exception E)
            {
                result.Status = 0;
                result.Code = "1";
                // The full exception text, stack trace included, is returned as the message.
                result.Msg = E.ToString();
                return new { Result = result };
            }
            result.Status = 1;
            // The saved batch is returned so the client learns a newly generated Id.
            return new
            {
                Result = result,
                stockBatch = stockBatch
            };
        }

        [HttpPost]
        public object DesStockPlan(StocktakingBatch entity)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };
            try
            {
                string Id = entity.Id;
                var currentStockBatch = StocktakingBatchBiz.Proxy.Load(Id);
                if (currentStockBatch.ApproveFlag)
                {
                    result.Msg = "盘点单已审核，不允许作废";
                    return new { Result = result };
                }
                StocktakingBatchBiz.Proxy.IsDestroy(Id);
                LogAction("作废盘点计划", Id);
            }
            catch (Exception ex)
            {
                result.Status = 0;
                result.Msg = ex.Message;
                return new { Result = result };
            }
            result.Status = 1;
            return new { Result = result };
        }

        /// <summary>
        /// Writes a log entry under a fixed category, made of the user id in brackets, the user
        /// name, the action text and the batch id, joined with no separators.
        /// </summary>
        protected void LogAction(string action,string id)
        {
            Share.Log("盘点批次", "[" + Sess.User.ID + "]" + Sess.User.Name + action + id);
        }
        /// <summary>
        /// Deletion is allowed only when CheckDelete passes (Status 1). Otherwise its message is
        /// passed back with Status 0.
        /// </summary>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };
            string msg;
            if (!StocktakingBatchBiz.Proxy.CheckDelete(id, out msg))
            {
                result.Msg = msg; return result;
            }
            result.Status = 1;
            return result;
        }
    }
}
