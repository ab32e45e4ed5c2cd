/*
 * Backs the stock count entry sheet page by plugging sheet-specific steps into the base
 * SheetPageController, which decides when each hook runs. It builds list filters, fills new sheets
 * from their count batch, rebuilds display names for the batch range on load, checks count times
 * against lock times, numbers new sheets on save, and approves a sheet only while its batch is
 * still unapproved. Item lines are built in the one DataTable shape from GetTable, either from
 * scanned or shelf codes through GetItemBySheetType or from a pre-count sheet. Lines are kept only
 * if they fall in the batch range and the branch manage scope. The organ's
 * "System_Stock_BusinessInventory" setting, when "1", turns on a check time for each line.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Http;
using ZalvoRa.Core;
using GalvaVio.Web;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Model.StockManage;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using PelmeRa.Bll.BaseInfo;

namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// Every hook here works on the session user's organ and identity through Sess.User.
    /// </summary>
    public class StocktakingController : Page.SheetPageController<Stocktaking>
    {
    
        #region  CrudPage

        /// <summary>
        /// Fixed function id handed to the base controller.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0802";
        }

        /// <summary>
        /// Returns a WHERE fragment for the sheet list. It starts as " 1=1 " so each SqlUtil helper
        /// can append its own "and" clause. The key values pass through DecodeKeyAsStr before use.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string BranchId = obj.BranchId;
            string BatchId = obj.BatchId;
            string ApproveFlag = obj.ApproveFlag;
            string ItemId = obj.ItemId;
            string strFilter = " 1=1 ";
            SqlUtil.AndQSame(ref strFilter, "a.BranchId", BaseUtil.DecodeKeyAsStr(BranchId));
            SqlUtil.AndQDoubleLike(ref strFilter, "a.BatchId", BaseUtil.DecodeKeyAsStr(BatchId));
            SqlUtil.AndQSame(ref strFilter, "a.ApproveFlag", BaseUtil.VarToStr(ApproveFlag));
            // An item filter keeps only sheets whose entry table holds that item. Single quotes
            // are doubled so an id such as O'K becomes O''K inside the literal.
            if (!BaseUtil.IsEmpty(BaseUtil.DecodeKeyAsStr(ItemId)))
            {
                strFilter = strFilter + " and a.Id in (SELECT SheetId FROM dbo.StocktakingEntry WHERE itemid = '" + BaseUtil.DecodeKeyAsStr(ItemId).Replace("'", "''") + "')";
            }
            return strFilter;
        }

        protected override object OnLoadPage(Stocktaking entity)
        {
            // The RangeFlag dictionary feeds the range drop-down on the page.
            var rangeFlags = EntityBiz<DictTableBiz, DictTable>.Proxy.GetDict("RangeFlag", "1=1");
            var sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Stock_BusinessInventory", Sess.User.OrganNo);
            // IsStockSet is true only when the setting row exists and its value is exactly "1". A
            // missing row counts as off.
            return new
            {
                ddlRangeFlag = rangeFlags,
                //录入锁定库存量
                IsStockSet = sysSetting != null && sysSetting.Value == "1"
            };
        }

        /// <summary>
        /// Sets defaults for a new sheet. The operator and branch come from the session. RepetFlag
        /// "0" marks an entry sheet rather than a recount, matching the label mapping in
        /// OnLoadEntity. The batch id comes from the request and is then expanded by ExecBatchId.
        /// </summary>
        protected override void OnNewEntity(Stocktaking entity)
        {
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperDate = DateTime.Now;
            entity.RepetFlag = "0";
            entity.RangeFlagName = "0";
            string batchId = ExtSessions.Request(this).BatchId;
            entity.BatchId = batchId;
            entity = ExecBatchId(entity);
        }

        /// <summary>
        /// Copies branch, range kind and range ids from the batch into the sheet, then resolves a
        /// name for each id. The id list is split on ";" after commas are turned into semicolons. A
        /// RangeFlag of "1" looks up item classes, "2" suppliers and "3" brands. Any other flag
        /// appends nothing, so ItemClsId ends up empty. The same entity is changed in place and
        /// returned. An empty BatchId leaves the entity untouched.
        /// </summary>
        public Stocktaking ExecBatchId(Stocktaking entity)
        {
            //盘点批次处理逻辑，库存盘点录入单跳转过来，需要根据盘点批次ID执行如下逻辑
            if (!string.IsNullOrEmpty(entity.BatchId))
            {
                //根据批次表ID获取相关信息赋值给录入单
                var bc = EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(entity.BatchId);
                entity.BranchId = bc.BranchId;
                entity.BranchName = bc.BranchName;
                entity.RangeFlag = bc.RangeFlag;
                // Batch ids may be comma separated, so "01,02" becomes "01;02" before splitting.
                // Empty pieces from doubled separators are skipped below.
                entity.ItemClsId = bc.ItemClsId.Replace(",", ";");
                string itemClsIdStr = "";
                string itemClsNameStr = "";
                foreach (var predictClsIdStr in entity.ItemClsId.Split(';'))
                {
                    if (predictClsIdStr != "")
                    {
                        if (entity.RangeFlag == "1")
                        {
                            var itemCls = EntityBiz<ItemClsBiz, ItemCls>.Proxy.SearchById(predictClsIdStr);
                            if (itemCls != null)
                            {
                                itemClsIdStr += itemCls.Id + ";";
                                itemClsNameStr += itemCls.Name + ";";
                            }
                            else/*防止商品删除时，商品类别不存在，出错情况*/
                            {
                                itemClsIdStr += predictClsIdStr + ";";
                                itemClsNameStr += "已删除;";
                            }
                        }
                        else if (entity.RangeFlag == "2")
                        {
                            var supplier = EntityBiz<SupplierBiz, Supplier>.Proxy.Find(predictClsIdStr);
                            itemClsIdStr += supplier.Id + ";";
                            itemClsNameStr += supplier.Name + ";";
                        }
                        else if (entity.RangeFlag == "3")
                        {
                            var itemBrand = EntityBiz<ItemBrandBiz, ItemBrand>.Proxy.SearchById(predictClsIdStr)[0];
                            itemClsIdStr += itemBrand.Id + ";";
                            itemClsNameStr += itemBrand.Name + ";";
                        }
                    }
                }
                // Drops the trailing ";" left by the loop, for example "01;02;" becomes "01;02".
                // An empty string is left as is.
                if (itemClsIdStr.Length > 1)
                {
                    itemClsIdStr = itemClsIdStr.Substring(0, itemClsIdStr.Length - 1);
                }
                if (itemClsNameStr.Length > 1)
                {
                    itemClsNameStr = itemClsNameStr.Substring(0, itemClsNameStr.Length - 1);
                }
                entity.ItemClsId = itemClsIdStr;
                entity.ItemClsName = itemClsNameStr;
                entity.RepetFlagValue = "盘点录入单";
                entity.RepetFlag = "0";
                // Both lock times start at the batch's OperDate, so a new sheet begins at the
                // batch start. OnValidate later compares against this value.
                entity.LockTime = bc.OperDate;
                entity.LockStockTime = bc.OperDate;
            }
            return entity;
        }

        /// <summary>
        /// Only runs for sheets already stored. It rebuilds the range names with the same logic as
        /// ExecBatchId and labels the sheet as entry or recount. It fills the shelf name, refreshes
        /// the lock stock time and back-fills empty check times.
        /// </summary>
        protected override void OnLoadEntity(Stocktaking entity)
        {
            if (!entity.IsNewEntity)
            {
                // RangeFlagName mirrors the stored RangeFlag here, whereas new sheets get "0".
                entity.RangeFlagName = entity.RangeFlag;
                entity.ItemClsId = entity.ItemClsId.Replace(",", ";");
                string itemClsIdStr = "";
                string itemClsNameStr = "";
                foreach (var predictClsIdStr in entity.ItemClsId.Split(';'))
                {
                    if (predictClsIdStr != "")
                    {
                        if (entity.RangeFlag == "1")
                        {
                            var itemCls = EntityBiz<ItemClsBiz, ItemCls>.Proxy.SearchById(predictClsIdStr);
                            if (itemCls != null)
                            {
                                itemClsIdStr += itemCls.Id + ";";
                                itemClsNameStr += itemCls.Name + ";";
                            }
                            else/*防止商品删除时，商品类别不存在，出错情况*/
                            {
                                itemClsIdStr += predictClsIdStr + ";";
                                itemClsNameStr += "已删除;";
                            }
                        }
                        else if (entity.RangeFlag == "2")
                        {
                            var supplier = EntityBiz<SupplierBiz, Supplier>.Proxy.Find(predictClsIdStr);
                            itemClsIdStr += supplier.Id + ";";
                            itemClsNameStr += supplier.Name + ";";
                        }
                        else if (entity.RangeFlag == "3")
                        {
                            var itemBrand = EntityBiz<ItemBrandBiz, ItemBrand>.Proxy.SearchById(predictClsIdStr)[0];
                            itemClsIdStr += itemBrand.Id + ";";
                            itemClsNameStr += itemBrand.Name + ";";
                        }
                    }
                }
                if (itemClsIdStr.Length > 1)
                {
                    itemClsIdStr = itemClsIdStr.Substring(0, itemClsIdStr.Length - 1);
                }
                if (itemClsNameStr.Length > 1)
                {
                    itemClsNameStr = itemClsNameStr.Substring(0, itemClsNameStr.Length - 1);
                }
                entity.ItemClsId = itemClsIdStr;
                entity.ItemClsName = itemClsNameStr;

                // RepetFlag "0" gives the entry label, and any other value gives the recount
                // label.
                entity.RepetFlagValue = entity.RepetFlag == "0" ? "盘点录入单" : "复盘单";
                //货架名称
                if (EntityBiz<ItemShelfBiz, ItemShelf>.Proxy.IsExistPKId(entity.ItemShelfId))
                {
                    var itemShelf = EntityBiz<ItemShelfBiz, ItemShelf>.Proxy.Load(entity.ItemShelfId);
                    entity.ItemShelfId = itemShelf.Id;
                    entity.ItemShelfName = itemShelf.Name;
                }
                //盘点批次单 如果锁库存时间为0 则取盘点批次单的开始时间
                var batch = EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(entity.BatchId);
                // Whenever the batch loads, its OperDate replaces LockStockTime, regardless of the
                // stored value.
                if (batch != null)
                {
                    entity.LockStockTime = batch.OperDate; 
                }
                var sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Stock_BusinessInventory", Sess.User.OrganNo);

                // With check times on, a line whose CheckDateTime reads as DateTime.MinValue gets
                // the sheet's LockTime. This keeps such lines from failing the rule in OnValidate
                // that no check time may be earlier than LockTime.
                if (sysSetting != null && sysSetting.Value == "1" && entity.Details != null && entity.Details.Count > 0)
                {
                    entity.Details.ForEach(p => 
                    {
                        if (p.CheckDateTime.VarToDate() == DateTime.MinValue)
                        {
                            p.CheckDateTime = entity.LockTime;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Returns Status 1 when the sheet passes, or Status 0 with the first failing message. Memo
        /// must pass a length check of 100. With the setting on, every detail's CheckDateTime must
        /// be at or after LockTime. With it off, LockTime itself must be at or after the batch
        /// OperDate.
        /// </summary>
        protected override ObjResult OnValidate(Stocktaking entity)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return result;
            }

            StocktakingBatch batch = EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(entity.BatchId);
            SysSetting setting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Stock_BusinessInventory", Sess.User.OrganNo);
            if (setting.Value == "1")
            {
                //盘点时间 不能小于锁库时间
                if (entity.Details != null && entity.Details.Count > 0 && setting.Value == "1")
                {
                    foreach (var detail in entity.Details)
                    {
                        // The first detail earlier than LockTime ends the loop. For example,
                        // LockTime 10:00 and a detail at 09:59 fail, while 10:00 passes because
                        // the compare is strictly less-than.
                        if (detail.CheckDateTime < Convert.ToDateTime(entity.LockTime))
                        {
                            result.Msg = "盘点时间不能小于锁库时间。";
                            break;
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(result.Msg))
                    {
                        return result;
                    }
                }
            }
            else
            {
                //锁库时间 不能小于批次开始时间
                if (Convert.ToDateTime(entity.LockTime) < batch.OperDate)
                {
                    result.Msg = "盘点时间不能小于锁库时间。";
                    return result;
                }
            }
            
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// New sheets get a generated number from GetSheetNo with the "PD" prefix and the sheet's
        /// branch, so BranchId must already be set. Type is also set to "PD".
        /// </summary>
        protected override void OnSaveEntity(Stocktaking entity)
        {
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PD", entity.BranchId);
                entity.Type = "PD";
            }

            var sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Stock_BusinessInventory", Sess.User.OrganNo);
            foreach (var detail in entity.Details)
            {
	            // The saved RetailPrice is taken from the CRetailPrice column that the
	            // item-loading methods fill.
	            detail.RetailPrice = detail.CRetailPrice;
                // Mirrors the back-fill in OnLoadEntity, so saved lines carry LockTime instead of
                // an empty check time when the setting is on.
                if (sysSetting != null && sysSetting.Value == "1" && detail.CheckDateTime == DateTime.MinValue)
                {
                    detail.CheckDateTime = entity.LockTime;
                }	    
            }
        }
        #endregion

        #region 审核单据

        /// <summary>
        /// Loads the sheet and refuses with Status 0 if its batch is already approved. Otherwise it
        /// calls the business approve with the user and batch id and reports Status 1. A sheet
        /// without a batch id skips the batch check.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult rst = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };
            var entity = EntityBiz<StocktakingBiz, Stocktaking>.Proxy.Load(id);
            if (!string.IsNullOrEmpty(entity.BatchId) && EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(entity.BatchId).ApproveFlag)
            {
                rst.Msg = "盘点批次已审核,不允许审核录入单！";
                return rst;
            }
            EntityBiz<StocktakingBiz, Stocktaking>.Proxy.Approve(id, true, Sess.User.ID, entity.BatchId);
            rst.Status = 1;
            return rst;
        }
        #endregion

        #region 自定义的

        #region 扫描条码输

        /// <summary>
        /// Id and barcode pair for each item inside a ranged batch. Membership is later tested on
        /// ItemId alone.
        /// </summary>
        private class InnerItemFlag
        {
            public InnerItemFlag(string itemId, string barCode)
            {
                ItemId = itemId;
                BarCode = barCode;
            }
            public string ItemId { get; set; }
            public string BarCode { get; set; }
        }

        /// <summary>
        /// Id carries the scanned codes as one semicolon-separated string. A missing batch id
        /// throws before any lookup, because the range check depends on the batch.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string Id = queryParam.Id;
            string BatchId = param.BatchId;
            if (string.IsNullOrEmpty(BatchId))
            {
                throw new InvalidOperationException("盘点批次无效");
            }
            string BranchId = param.BranchId;
            string RepetFlag = param.RepetFlag;
            DataTable dt = GetTable();
            //调用统一的方法处理 扫描条形码逻辑
            return GetItemBySheetType(dt, Id, BranchId, BatchId, RepetFlag);
        }

        /// <summary>
        /// Turns a ";" list of codes into rows of dt and collects per-code messages in Msg. Each
        /// entry may be "code$qty". The quantity after the last "$" is parsed, and it defaults to 0
        /// when there is no "$". For example, "6901$3" gives code 6901 with quantity 3. The "$" is
        /// a separator only when its index is above 0.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string strItem, string BranchId, string BatchId, string RepetFlag)
        {
            StringBuilder sbResult = new StringBuilder();
            string sheetId = BatchId;
            StocktakingBatch batch = EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(sheetId);
            bool b = false;
            List<InnerItemFlag> itemResult = new List<InnerItemFlag>();
	        string RangeFlag = batch.RangeFlag.VarToStr();
            string[] items = strItem.Split(';');
            // For ranged batches, items of the batch range are loaded first, limited to the
            // scanned codes by Id or Barcode. Every later code is then checked against this set.
            if (RangeFlag == "1" || RangeFlag == "2" || RangeFlag == "3")//如果是非全盘的，先获取全部有过滤的商品，做比较
            {
                b = true;
		        string itemnoSqlStr=string.Empty;
                if (items != null && items.Any())
                {
                    StringBuilder strbuil = new StringBuilder();
                    foreach (string item in items)
                    {
                        // This pre-pass also strips a "#" suffix, whereas the main loop below
                        // strips only "$".
                        var itemstr=item.LastIndexOf('$')>0?item.Substring(0, item.LastIndexOf('$')):item.LastIndexOf('#')>0?item.Substring(0,item.LastIndexOf('#')):item.Trim();
                        strbuil.AppendFormat("'{0}',",itemstr.Replace("'", "''"));
                    }
                    itemnoSqlStr = string.Format("and (Item.Id in({0})  or Item.Barcode in({0}))",strbuil.ToString().TrimEnd(','));
                }     
                var dtItem = EntityBiz<ItemBiz, Item>.Proxy.GetItemByItemCls(new PagerInfo() { PageSize=int.MaxValue}, new GetItemByClsParams()
                {
                    SheetId = sheetId
                    ,OperId = Sess.User.ID
                    ,ItemClsIdStr = batch.ItemClsId.VarToStr().Trim(',')
                    ,SQL=itemnoSqlStr
                });
                foreach (DataRow dr in dtItem.Rows)
                {
                    itemResult.Add(new InnerItemFlag(BaseUtil.VarToStr(dr["Id"]), BaseUtil.VarToStr(dr["Barcode"])));
                }
            }
            // keyStr holds the raw entries, including any "$qty" suffix. So "1001$2" does not
            // equal item id 1001, and the barcode is what gets reported.
            var keyStr = BaseUtil.VarToStr(strItem).Split(';');
            var sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Stock_BusinessInventory", Sess.User.OrganNo);
            for (int i = 0; i < items.Length; i++)
            {
                string keyBarcode = items[i].LastIndexOf('$') > 0 ? items[i].Substring(0, items[i].LastIndexOf('$')) : items[i].Trim();
                double countedQty = BaseUtil.VarToFloat(items[i].LastIndexOf('$') > 0 ? items[i].Substring(items[i].LastIndexOf('$') + 1) : "0");
                string msg;
                // Resolves one code to an item. Any message returned skips that code and is
                // appended to the result text.
                ItemProc itemProc = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("PD", Sess.User.ID, Sess.User.OperBranchId, BranchId, null, null, null, keyBarcode, "0", 0, out msg);
                if (!string.IsNullOrEmpty(msg) && msg != "")
                {
                    sbResult.Append(msg);
                    continue;
                }

                // Only applies to ranged batches. An item outside the range gets a message naming
                // its id or barcode, and no row is added.
                if (b && itemResult.FirstOrDefault(t => t.ItemId.VarToStr() == itemProc.Id) == null)//不是全盘的话，先获取全盘的所有商品进行比较
                {
                    string keyitem = keyStr.Contains(itemProc.Id) ? itemProc.Id : itemProc.Barcode.VarToStr();
                    sbResult.Append("商品[" + keyitem + "]不属于该盘点批次;");
                    continue;
                }
                //将商品信息插入到datatable中
                DataRow newRow = dt.NewRow();
                newRow["ItemId"] = BaseUtil.VarToStr(itemProc.Id);
                newRow["Barcode"] = BaseUtil.VarToStr(itemProc.Barcode);
                newRow["ItemName"] = BaseUtil.VarToStr(itemProc.Name);
                newRow["UnitId"] = BaseUtil.VarToStr(itemProc.UnitId);
                newRow["UnitName"] = BaseUtil.VarToStr(itemProc.UnitName);
                newRow["Size"] = BaseUtil.VarToStr(itemProc.Size);
                newRow["ItemClsName"] = itemProc.ItemClsName;
                newRow["ItemBrandName"] = itemProc.ItemBrandName;

                newRow["StocktakingQty"] = countedQty;
                newRow["UnitFactor"] = BaseUtil.VarToStr(itemProc.UnitFactor);
                newRow["CostPrice"] = BaseUtil.VarToFloat(itemProc.CostPrice);
                newRow["CRetailPrice"] = BaseUtil.VarToFloat(itemProc.RetailPrice);
                newRow["PieceQty"] = 0;
                newRow["Memo"] = string.Empty;
                // ActualQty is counted quantity times unit factor, for example 3 × 12 = 36.
                newRow["ActualQty"] = BaseUtil.VarToFloat(newRow["StocktakingQty"]) * BaseUtil.VarToFloat(newRow["UnitFactor"]);
                newRow["UnitBarcodeFlag"] = BaseUtil.VarToStr(itemProc.UnitBarcodeFlag);
                // UnitBarcodeFlag "0" prices by base units, so the subtotal is quantity × factor ×
                // price, for example 3 × 12 × 1.5 = 54. Otherwise it is quantity × price.
                if (BaseUtil.VarToStr(newRow["UnitBarcodeFlag"]) == "0")
                {
                    newRow["CRetailSubAmt"] = BaseUtil.VarToFloat(newRow["StocktakingQty"]) * BaseUtil.VarToFloat(newRow["UnitFactor"]) * BaseUtil.VarToFloat(newRow["CRetailPrice"]);
                }
                else
                {
                    newRow["CRetailSubAmt"] = BaseUtil.VarToFloat(newRow["StocktakingQty"]) * BaseUtil.VarToFloat(newRow["CRetailPrice"]);
                }
                
                // For a recount, DiffQty is the new quantity less the row's OldStocktakingQty
                // column.
                if (RepetFlag == "1")
                {
                    newRow["DiffQty"] = BaseUtil.VarToFloat(newRow["StocktakingQty"]) - BaseUtil.VarToFloat(newRow["OldStocktakingQty"]);
                }
                // The check time is stored as formatted text because every column from GetTable is
                // a string column.
                if (sysSetting.Value == "1")
                {
                    newRow["CheckDateTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }

                // A branch whose Property is "9" takes its manage scope from the parent branch
                // instead.
                string pBranchId = BranchId;
                var branch = EntityBiz<BranchBiz, Branch>.Proxy.Load(pBranchId);
                if (branch.Property == "9")
                {
                    pBranchId = EntityBiz<BranchBiz, Branch>.Proxy.Load(pBranchId).ParentId;
                }
                string manageKey = EntityBiz<BranchBiz, Branch>.Proxy.Load(pBranchId).ManageScope;
                // With no manage scope, every resolved item is added. Otherwise the row is added
                // only where a scope row's id equals the key. An item outside the scope is dropped
                // without a message.
                if (string.IsNullOrEmpty(manageKey))
                {
                    dt.Rows.Add(newRow);
                }
                else
                {
                    DataTable dtManageScope = EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.GetScopeByItem(newRow["ItemId"].ToString());
                    if (dtManageScope != null && dtManageScope.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtManageScope.Rows)
                        {
                            if (dr["id"].ToString().Trim() == manageKey)
                            {
                                dt.Rows.Add(newRow);
                            }
                        }
                    }
                }
            }
            // Msg gathers all per-code messages, and Data is the same dt the caller passed in.
            return new ObjResult() { Msg = sbResult.ToString(), Data = dt };
        }

        /// <summary>
        /// Expands a shelf's uniqueness string into its item id list with GetItemIdList, then runs
        /// the scan logic on that list. Status is set to 1 even when per-item messages were
        /// collected. The same table is returned both inside objResult and as table.
        /// </summary>
        [HttpPost]
        public object ItemShelfPickNext(dynamic data)
        {
            string strItem = data.UniquenessStr;
            string BranchId = data.BranchId;
            string BatchId = data.BatchId;
            string RepetFlag = data.BatchId;
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            if (string.IsNullOrEmpty(strItem))
            {
                result.Msg = "收货仓不能为空";
                return result;
            }
            DataTable dt = GetTable();
            string itemIdStr = EntityBiz<ItemShelfEntryBiz, ItemShelfEntry>.Proxy.GetItemIdList(strItem);

            result = GetItemBySheetType(dt,  itemIdStr, BranchId, BatchId, RepetFlag);
            result.Status = 1;
            return new
            {
                objResult = result,
                table = dt
            };
        }
        #endregion

        #region 通过预盘单获取商品信息

        /// <summary>
        /// Builds rows from a pre-count sheet. Counted quantity, cost and subtotal start at 0, and
        /// ActualQty is copied from the pre-count line, with empty read as "0". Status is always 1,
        /// and a missing pre-count sheet yields an empty table with empty shelf fields.
        /// </summary>
        [HttpGet]
        public ObjResult SelectByPretaking(string pretatingId, string batchId)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0
            };

            DataTable dt = GetTable();
            var tak = EntityBiz<StockPretakingBiz, StockPretaking>.Proxy.Load(pretatingId);

            bool b = false;//过滤标识，用于提示用户
            string msg = "";
            if (tak != null && tak.Details != null && tak.Details.Count > 0)
            {
                string RangeFlag = BaseUtil.VarToStr(EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(batchId).RangeFlag);
                StocktakingBatch batch = EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(batchId);
                var sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Stock_BusinessInventory", Sess.User.OrganNo);
                foreach (StockPretakingEntry item in tak.Details)
                {
                    DataRow dr = dt.NewRow();
                    dr["Barcode"] = item.Barcode;
                    dr["ItemId"] = item.ItemId;
                    dr["ItemName"] = item.ItemName;
                    dr["UnitId"] = item.UnitId;
                    dr["UnitName"] = item.UnitName;
                    dr["Size"] = item.Size;
                    dr["ItemClsName"] = item.ItemClsName;
                    dr["ItemBrandName"] = item.ItemBrandName;

                    dr["StocktakingQty"] = 0;
                    dr["UnitFactor"] = item.UnitFactor;
                    dr["ActualQty"] = string.IsNullOrEmpty(item.ActualQty) ? "0" : item.ActualQty;
                    dr["CostPrice"] = 0;
                    dr["CRetailPrice"] = item.RetailPrice;
                    dr["CRetailSubAmt"] = 0;
                    dr["Memo"] = "";
                    dr["SellWay"] = "";
                    dr["UnitBarcodeFlag"] = item.UnitBarcodeFlag;
                    dr["PieceQty"] = 0;
                    if(sysSetting.Value == "1")
                    {
                        dr["CheckDateTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    //如果批次盘点商品类别不属于此批次，则过滤该商品
                    Item itemModel = EntityBiz<ItemBiz, Item>.Proxy.Load(item.ItemId);
                     // Items whose BatchMGTFlag reads true are skipped entirely, with no row and
                     // no message.
                     if (BaseUtil.VarToBool(itemModel.BatchMGTFlag) == false)
                     {
                         if (RangeFlag=="1"||RangeFlag=="2"||RangeFlag=="3")
                        {  
                            // For ranged batches, the batch's range items are fetched again for
                            // each line, and the row is added only when its item id appears among
                            // them.
                            DataTable dtItem = EntityBiz<ItemBiz, Item>.Proxy.GetItemByItemCls(new PagerInfo() { PageSize = int.MaxValue },new GetItemByClsParams()
                            {
                                SheetId = batchId
                                , OperId = Sess.User.ID
                                , ItemClsIdStr = batch.ItemClsId.VarToStr().Trim(',')
                            });
                            foreach (DataRow drItem in dtItem.Rows)
                             {
                                 //先判断条码所属的商品有没有在批次中
                                 if (BaseUtil.VarToStr(drItem["Id"]) == itemModel.Id)
                                 {
                                     dt.Rows.Add(dr);
                                 }
                             }
                             // An item not found in the range sets the flag that adds one shared
                             // filtered-items note to Msg.
                             if (dtItem!=null&&dtItem.Select("Id='"+itemModel.Id+"'").Length==0)
                             {
                                 b = true;
                             }
                         }
                         else
                         {
                             dt.Rows.Add(dr);
                         }
                     }
                }
                if (b)
                {
                    msg += "预盘单中有商品不属于此批次，已自动过滤。";
                }
            }
            result.Status = 1;
            result.Data = new
            {
                dataTable = dt,
                ShelfId = tak!=null?tak.ShelfId:"",
                ItemShelfName = tak!=null?tak.ItemShelfName:""
            };
            result.Msg = msg;
            return result;

        }
        #endregion

        #region 检查是否可以转复盘状态
        /// <summary>
        /// Parses LockTime with Convert.ToDateTime, which throws FormatException on unparsable
        /// text, then reports whether a recount is possible. The flag travels beside a result whose
        /// Status is 1.
        /// </summary>
        [HttpPost]
        public object ChangeRepetFlagValue(dynamic data)
        {
            string BatchId = data.BatchId;
            string BranchId = data.BranchId;
            string LockTime = data.LockTime;
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };
            bool b = SelectRepetFlag(BatchId, BranchId, Convert.ToDateTime(LockTime));
            result.Status = 1;
            return new
            {
                repetFlag=b,
                obj=result
            };
        }
        #endregion

        #region 判断能否转复盘单
        /// <summary>
        /// Loads the batch and passes the branch, the batch OperDate and the given lock time to
        /// IsExistSheetByLockTime. Its result is returned unchanged.
        /// </summary>
        public bool SelectRepetFlag(string BatchId, string BranchId, DateTime LockTime)
        {
            var bach = EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(BatchId);
            return EntityBiz<StocktakingBiz, Stocktaking>.Proxy.IsExistSheetByLockTime(BranchId, bach.OperDate, LockTime);
        }
        #endregion
        #region 弹出框操作
        /// <summary>
        /// Feeds the item lookup popup. It builds a range filter from the batch, then narrows the
        /// query by the typed text. For RangeFlag "1", filterStr collects the ClsId of each range
        /// item, comma-joined and possibly repeated. For "2" and "3" it takes the batch ids
        /// directly. For other flags it stays empty.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string batchId = obj.Param.BatchId;
            StocktakingBatch batch = EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(batchId);
            string filterStr = "";
            string RangeFlag = batch.RangeFlag.VarToStr();
            if (RangeFlag == "1")//如果是类别级的需要通过获取分类之下的子类ID串
            {
                var dtItem = EntityBiz<ItemBiz, Item>.Proxy.GetItemByItemCls(new PagerInfo() { PageSize = int.MaxValue }, new GetItemByClsParams()
                {
                    SheetId = batchId,
                    OperId = Sess.User.ID,
                    ItemClsIdStr = batch.ItemClsId.VarToStr().Trim(',')
                });
                foreach (DataRow dr in dtItem.Rows)
                {
                    if (RangeFlag == "1")
                    {
                        filterStr += BaseUtil.VarToStr(dr["ClsId"]) + ",";
                    }
                }
                filterStr = filterStr.Trim(',');
            }
            else if (RangeFlag == "2" || RangeFlag == "3")
            {
                filterStr = batch.ItemClsId.VarToStr().Trim(',');
            }
            
            string sheetId = obj.Param.BatchId;
            // This XML decodes to an empty GetItemByClsParams. Every field that matters is then
            // set explicitly below.
            string p = @"<?xml version='1.0' encoding='utf-16'?><GetItemByClsParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema'></GetItemByClsParams>";
            var param = new EntityParams();
            param.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1};//弹窗时默认显示一个
            param.SqlFilter = p;

            GetItemByClsParams sqlParam = StrUtil.DecodeParams(param.SqlFilter, typeof(GetItemByClsParams)) as GetItemByClsParams;
            sqlParam.SheetType = "PD";
            sqlParam.OperId = Sess.User.ID;
            sqlParam.SheetId = sheetId;
            sqlParam.ItemClsIdStr = filterStr;
            string queryParam = obj.QueryParam.FieldValue;//对商品编号用模糊查询
            // Matches the typed text against item ids and barcodes. Exactly one match pins the
            // query to that item and barcode, and otherwise the text becomes a generic filter from
            // Share.GetValueToSql.
            var dt = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(queryParam, false);
            if (dt.Rows.Count == 1)
            {
                sqlParam.ItemId = dt.Rows[0]["Id"].ToString();
                sqlParam.SQL = string.Format(" and Item.Barcode = '{0}'", dt.Rows[0]["Barcode"]);
            }
            else
            {
                sqlParam.SQL = Share.GetValueToSql(queryParam, "cb");
            }
            if (dt.Rows.Count > 0)
            {
                // If any match has flag "1", the first such row replaces the earlier SQL and pins
                // both Id and Barcode.
                var flaggedRows = dt.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (flaggedRows.Count > 0)
                {
                    sqlParam.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", flaggedRows[0]["Id"], flaggedRows[0]["Barcode"]);
                }
            }
            return EntityBiz<ItemBiz, Item>.Proxy.GetItemByItemCls(param.PagerInfo, sqlParam);
        }
        #endregion
        /// <summary>
        /// Adding columns by name makes each one a string column. Numeric values therefore go in as
        /// text and are read back through VarToFloat.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable dt = new DataTable()
            {
                Columns = { "ItemId", "Barcode", "ItemName", "UnitId", "UnitName", "Size", "ItemClsName", "ItemBrandName", "StocktakingQty", "UnitFactor", "CostPrice", "CRetailPrice", "PieceQty", "Memo","SellWay", "ActualQty", "UnitBarcodeFlag", "CRetailSubAmt","DiffQty","CheckDateTime","OldStocktakingQty" }
            };

            return dt;
        }
        #endregion
    }
}
