/*
 * Serves the purchase price adjustment sheet pages of type "PV", on top of the generic sheet page
 * controller. List queries get a SQL filter built from the posted fields, a date range, the
 * multi-stage approval condition and the fixed type. New and saved sheets get fixed defaults and a
 * sheet number. Validation checks the memo, the branches, the user's price-raise limit and the
 * item-supplier relation before saving. The item picker resolves a semicolon-separated item string
 * into rows of a price-detail table, checking typed input against the item search first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using Newtonsoft.Json.Linq;

using ZalvoRa.Core;

using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;

using PelmeRa.Bll.Purchase;
using PelmeRa.Model.Purchase;

namespace PelmeRa.Web.Controllers.Purchase
{
    public class PurchasePriceZCAdjustController : SheetPageController<PurchasePriceAdjust>
    {
        protected override string GetFuncId()
        {
            return "0221";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // Starting with " 1=1 " lets every later condition be appended as " and ..." without
            // tracking whether it is the first one.
            string sqlFilter = " 1=1 ";
            if (obj != null)
            {
                string operDateFrom = "", operDateTo = "";
                // The two date keys are only captured here and applied after the loop, so their
                // order among the other keys does not matter.
                foreach (var item in (JObject)obj)
                {
                    if (item.Key == "OperDateFrom")
                    {
                        operDateFrom = item.Value.ToString();
                        continue;
                    }
                    if (item.Key == "OperDateTo")
                    {
                        operDateTo = item.Value.ToString();
                        continue;
                    }
                    // Keys are spliced into column references as "a.<key>", so any key that is
                    // empty or holds characters other than letters, digits or underscores is
                    // dropped instead of being filtered on.
                    if (!IsColumnName(item.Key))
                    {
                        continue;
                    }
                    if (item.Key == "Id")
                    {
                        // Id goes through AndQDoubleLike while every other column goes through the
                        // equality-style AndQSame helper.
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                        continue;
                    }
                    SqlUtil.AndQSame(ref sqlFilter, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                }
                // Missing bounds are widened to a fixed early date and to ten years after today,
                // so the range condition is always added with both ends whenever a query object is
                // given; with a null object no date condition is added at all.
                DateTime beginDate = String.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("1991-01-01") : BaseUtil.VarToDate(operDateFrom);
                DateTime endDate = String.IsNullOrEmpty(operDateTo) ? System.DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", beginDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"));
            }
            // 加上多级审批条件查询过虑
            sqlFilter += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);
            // 自采类型
            sqlFilter += " and a.Type='PV' ";
            return sqlFilter;
        }

        /// <summary>
        /// Accepts only non-empty names made entirely of letters, digits or underscores: "ItemId"
        /// passes, while "a.Id" fails on the dot and "" fails as empty.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            return !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        /// <summary>
        /// The list page's default date range comes from the current user's SheetQueryDaysBegin and
        /// SheetQueryDaysEnd settings.
        /// </summary>
        protected override object OnLoadListPage()
        {
            string sqlBegin = user.SheetQueryDaysBegin;
            string sqlEnd = user.SheetQueryDaysEnd;
            return new { defaultBeginDate = sqlBegin, defaultEndDate = sqlEnd };
        }

        protected override object OnLoadPage(PurchasePriceAdjust entity)
        {
            object branchName = "";
            // newEntity的子集对象为null
            if (!entity.IsNewEntity)
            {
                // BranchIdArray is a semicolon-separated list of branch ids; each id is looked up
                // on its own and the names are joined back with ';', so "01;02" becomes the two
                // branch names in the same order.
                branchName = string.IsNullOrWhiteSpace(entity.BranchIdArray) ? "" : string.Join(";", (entity.BranchIdArray ?? "").Split(';').Select(p => { return BranchBiz.Proxy.GetBranchName(p); }));
            }
            return new { branchName = branchName };
        }


        /// <summary>
        /// 新增单据
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(PurchasePriceAdjust entity)
        {
            //单据日期初始化
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            // Effective way and purchase price flag set here are defaults for the form only;
            // OnSaveEntity overwrites both on every save.
            entity.EffectiveWay = "0";
            //根据人员类型的不同确定默认生效门店还是供应商
            if (Sess.User.OperBranchProperty != "0")
            {
                // Any OperBranchProperty other than "0" gets flag "2", and "0" gets flag "0".
                entity.PurchasePriceFlag = "2";
            }
            else
            {
                entity.PurchasePriceFlag = "0";
            }
        }
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(PurchasePriceAdjust entity)
        {
            if (entity.IsNewEntity)
            {
                // Only new sheets receive a number, drawn from the "PV" sequence of the user's
                // operating branch; existing sheets keep their Id.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PV", Sess.User.OperBranchId);
                //单据类型
                entity.Type = "PV";
            }
            //价格生效方式-立即生效
            entity.EffectiveWay = "0";
            //价格调整方式-定价
            entity.PriceType = "1";
            // OperBranchId is taken from the user's OrganNo and reset on every save, not only on
            // creation.
            entity.OperBranchId = Sess.User.OrganNo;
            entity.PurchasePriceFlag = "2";
            // The base save runs after the fixed values are set, so the stored sheet always
            // carries them.
            base.OnSaveEntity(entity);
        }
        /// <summary>
        /// 保存之前验证单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(PurchasePriceAdjust entity)
        {
            // Status 0 marks failure; each check returns at once with its message, and Status
            // becomes 1 only after every detail row passes.
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            if (!string.IsNullOrEmpty(entity.Memo) && entity.Memo.Length > 100)
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }
            if (BaseUtil.IsEmpty(entity.BranchIdArray))
            {
                result.Msg = "请选择门店/机构！";
                return result;
            }

            //用户调价权限
            double purchasePriceRaiseRate = Sess.User.PurchasePriceRaiseRate;
            //价格明细验证
            foreach (PurchasePriceAdjustEntry adjustEntry in entity.Details)
            {
                //商品调价后大于调价前
                double oldPurchasePrice = adjustEntry.OldPurchasePrice;
                // The valuation flag is read from the item service once per detail row; only items
                // whose flag is "0" are subject to the raise limit.
                bool isItemValuationFlag = ("0" == ItemBiz.Proxy.GetItemValuationFlag(BaseUtil.VarToStr(adjustEntry.ItemId)));
                // The raise limit applies only when the user has it switched on and the new price
                // is above a positive old price; lowering or keeping a price is never checked
                // here.
                if (Sess.User.PurchasePriceRaiseRateFlag && adjustEntry.NewPurchasePrice > oldPurchasePrice && oldPurchasePrice > 0 && isItemValuationFlag)
                {
                    //价格提高比率为0不允许调价
                    if (BaseUtil.Dequal(purchasePriceRaiseRate, 0))
                    {
                        // A raise rate of zero means any increase is refused.
                        result.Msg = "您没有调高进价的权限，原进货价是" + oldPurchasePrice + "，录入进货价是" + adjustEntry.NewPurchasePrice + "。";
                        return result;
                    }
                    //商品调价后大于调价前（价格提高比率*调价前）
                    if (BaseUtil.VarToFloat(adjustEntry.NewPurchasePrice) > ((purchasePriceRaiseRate / 100 + 1) * oldPurchasePrice))
                    {
                        // The ceiling is old price times (1 + rate/100): with rate 10 and old
                        // price 5.00 the ceiling is 5.50, so 5.60 is refused here and 5.50 passes.
                        result.Msg = "您已经超出调价权限范围，原进货价是" + oldPurchasePrice + "，录入进货价是" + adjustEntry.NewPurchasePrice + "。";
                        return result;
                    }
                }

                var itemId = adjustEntry.ItemId;
                var supplierId = entity.SupplierId;

                // Every item must have a "ZC" relation with the sheet's supplier; the first item
                // without one stops validation.
                if (!DeliveryItemZCBiz.Proxy.CheckItemSupplier(itemId, supplierId, "ZC"))
                {
                    result.Msg = "商品【" + itemId + "】和供应商不存在自采关系！";
                    return result;
                }
            }

            result.Status = 1;
            return result;
        }
        /// <summary>
        /// 审批单据
        /// </summary>
        /// <param name="id">单据号</param>
        /// <returns>是否审批成功</returns>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult objResult = new ObjResult();
            // 多级审批单据审批
            PurchasePriceAdjustBiz.Proxy.Approve(id, true, Sess.User.ID);
            objResult.Status = 1;
            return objResult;
        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // queryParam.Id carries the item string, and a non-empty FieldValue marks it as text
            // typed into the input box rather than picked from a list.
            string sheetId = queryParam.Id;
            string sheetType = param.SheetType;
            bool isInput = false;
            if (!string.IsNullOrEmpty(queryParam.FieldValue))
            {
                isInput = true;
            }

            //根据单据类型和单据号获取商品明细表
            DataTable dtItem = GetTable();

            // The table is built fresh for each call, so the duplicate check inside
            // GetItemBySheetType only sees items added in this same request.
            return GetItemBySheetType(dtItem, sheetType, sheetId, param, isInput);
        }

        protected override Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }

        #region 选择商品界面数据

        /// <summary>
        /// 确定(回显)时使用
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="sheetType">单据类型</param>
        /// <param name="strItem">选择商品类型对应回传数据</param>
        /// <param name="isInput">是否输入框输入</param>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string strItem, dynamic param, bool isInput = false)
        {
            var result = new ObjResult { Status = 1 };
            string supplierId = param.SupplierId;
            string branchId = param.BranchId;
            StringBuilder itemIdSb = new StringBuilder();
            if (isInput)
            {
                // CheckItems returns the input unchanged when the item search finds a match and an
                // empty string otherwise, which adds the out-of-range message.
                strItem = CheckItems(strItem, supplierId);
                if (string.IsNullOrEmpty(strItem))
                {
                    itemIdSb.Append("输入的商品不在物流模式定义范围内");
                }
            }
            if (strItem != null)
            {
                var items = strItem.Split(';');
                for (int i = 0; i < items.Length; i++)
                {
                    //商品 
                    string msg;
                    // Each trimmed segment is resolved for sheet type "PV" with the user, branches
                    // and supplier; a non-empty message means the item was refused, so the message
                    // is collected and the item skipped.
                    var itemProc = ItemBiz.Proxy.ItemByProc("PV", Sess.User.ID, Sess.User.OperBranchId, branchId, "", supplierId, "", items[i].Trim(), null, 0, out msg);
                    if (!string.IsNullOrEmpty(msg) && msg != "")
                    {
                        itemIdSb.Append(msg);
                        continue;
                    }
                    // An item already in the table with the same id and barcode is not added
                    // twice.
                    if (IsExistProduct(dt, itemProc.Id, itemProc.Barcode)) continue;
                    DataRow dr = dt.NewRow();
                    dr["ItemId"] = itemProc.Id;
                    dr["Barcode"] = itemProc.Barcode;
                    dr["ItemName"] = itemProc.Name;
                    dr["UnitId"] = itemProc.UnitId;
                    dr["UnitName"] = itemProc.UnitName;
                    dr["Size"] = itemProc.Size;
                    // Old and new purchase price both start at the current purchase price, so an
                    // untouched row means no change; every other price column is left null.
                    dr["OldPurchasePrice"] = itemProc.PurchasePrice;
                    dr["NewPurchasePrice"] = itemProc.PurchasePrice;
                    dr["OldSalesPrice"] = DBNull.Value;
                    dr["NewSalesPrice"] = DBNull.Value;
                    dr["OldRetailPrice"] = DBNull.Value;
                    dr["NewRetailPrice"] = DBNull.Value;
                    dr["OldVipPrice"] = DBNull.Value;
                    dr["NewVipPrice"] = DBNull.Value;
                    dr["OldVipPrice2"] = DBNull.Value;
                    dr["NewVipPrice2"] = DBNull.Value;
                    dr["OldVipPrice3"] = DBNull.Value;
                    dr["NewVipPrice3"] = DBNull.Value;
                    dr["OldVipPrice4"] = DBNull.Value;
                    dr["NewVipPrice4"] = DBNull.Value;
                    dr["OldVipPrice5"] = DBNull.Value;
                    dr["NewVipPrice5"] = DBNull.Value;
                    dr["OldDeliveryPrice"] = DBNull.Value;
                    dr["NewDeliveryPrice"] = DBNull.Value;
                    dr["Memo"] = itemProc.Memo;
                    dr["ValuationFlag"] = itemProc.ValuationFlag;
                    dt.Rows.Add(dr);
                }
            }
            // Status stays 1 even when messages were collected; concatenated messages are returned
            // alongside whatever rows were added.
            result.Msg = itemIdSb.ToString();
            result.Data = dt;
            return result;
        }

        private string CheckItems(string itemStr, string supplierId)
        {
            var itemStrCopy = itemStr;
            if (string.IsNullOrEmpty(itemStr))
            {
                return string.Empty;
            }
            // An empty SelectItemParams document is decoded to get a default parameter object that
            // is then filled in below.
            string xml = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            // One row per page is enough because only whether any item matches is used.
            EntityParams queryParams = new EntityParams
            {
                //分页数据
                PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 }//基本信息页面不需要一次性显示所有数据
            };
            //条件
            queryParams.SqlFilter = xml;

            //根据单据类型设置价格及数量
            var selectParam = StrUtil.DecodeParams(queryParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            //单据类型
            selectParam.SheetType = "PV";
            selectParam.OperId = Sess.User.ID;
            selectParam.OperBranchId = Sess.User.OperBranchId;

            selectParam.SupplierId = supplierId;

            // The input is expected as segments separated by '#', and the second segment is the
            // search value.
            var selectValue = itemStr.Split('#')[1];
            var barcodeMatches = ItemBiz.Proxy.GetItemIdBarcode(selectValue, false);
            //输入信息查出商品信息默认查一条
            if (barcodeMatches.Rows.Count == 1)
            {
                // A single barcode match narrows the search to that exact barcode; otherwise the
                // looser text search from GetValueToSql is used.
                selectParam.SQL = string.Format(" and Item.Barcode = '{0}'", barcodeMatches.Rows[0]["Barcode"]);
            }
            else
            {
                selectParam.SQL = GetValueToSql(selectValue);
            }
            if (barcodeMatches.Rows.Count > 0)
            {
                // A row flagged "1" takes precedence over both cases above, pinning the search to
                // that row's id and barcode.
                List<DataRow> flaggedRows = barcodeMatches.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (flaggedRows.Count > 0)
                {
                    selectParam.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ",
                        flaggedRows[0]["Id"], flaggedRows[0]["Barcode"]);
                }
            }
            //执行查询
            DataTable dt = ItemBiz.Proxy.ListItemByProc(queryParams.PagerInfo, selectParam);

            if (dt != null && dt.Rows.Count > 0)
            {
                // The original string is returned, not the matched item, so the caller resolves it
                // again through ItemByProc.
                return itemStrCopy;
            }

            return "";
        }

        private string GetValueToSql(string value)
        {
            // Looks up item ids for the value treated as a barcode; they are only used for values
            // of six or more characters.
            var itemId = PelmeRa.Bll.EntityBiz<ItemBarcodeBiz, ItemBarcode>.Proxy.GetItemStrByBarCode(value);
            // Single quotes are doubled so the value stays inside the quoted LIKE patterns; "ABC"
            // matches ids starting with it, barcodes ending with it, and names, mnemonic codes or
            // third-party ids containing it.
            string safeValue = (value ?? "").Replace("'", "''");
            string sql = string.Format(@" and (Item.Id like '{0}%' 
                                or Item.Barcode like '%{0}' 
                                or Item.Name LIKE '%{0}%'  
                                or Item.MnemonicCode LIKE '%{0}%'  
                                or Item.ThirdPartyID LIKE '%{0}%')", safeValue);

            if (value.Length >= 6 && !string.IsNullOrEmpty(itemId))
            {
                // For values of six or more characters with a barcode hit, items whose id is in
                // the looked-up list also match.
                sql = string.Format(@" and (Item.Id like '{0}%'  
                            or Item.Barcode like '%{0}' 
                            or Item.Name LIKE '%{0}%'  
                            or Item.MnemonicCode LIKE '%{0}%'  
                            or Item.ThirdPartyID LIKE '%{0}%'
                            or Item.Id in ('{1}'))", safeValue, itemId);
            }
            return sql;
        }


        /// <summary>
        /// 创建表结构
        /// </summary>
        /// <returns>表结构DT</returns>
        protected DataTable GetTable()
        {
            // Columns are added without a type, so each holds strings; the names must match those
            // assigned in GetItemBySheetType, since assigning to a missing column throws.
            DataTable dt = new DataTable();
            dt.Columns.Add("FlowId");
            dt.Columns.Add("ItemId");
            dt.Columns.Add("Barcode");
            dt.Columns.Add("ItemName");
            dt.Columns.Add("UnitId");
            dt.Columns.Add("UnitName");
            dt.Columns.Add("Size");
            dt.Columns.Add("OldPurchasePrice");
            dt.Columns.Add("NewPurchasePrice");
            dt.Columns.Add("OldSalesPrice");
            dt.Columns.Add("NewSalesPrice");
            dt.Columns.Add("OldRetailPrice");
            dt.Columns.Add("NewRetailPrice");
            dt.Columns.Add("OldVipPrice");
            dt.Columns.Add("NewVipPrice");
            dt.Columns.Add("OldVipPrice2");
            dt.Columns.Add("NewVipPrice2");
            dt.Columns.Add("OldVipPrice3");
            dt.Columns.Add("NewVipPrice3");
            dt.Columns.Add("OldVipPrice4");
            dt.Columns.Add("NewVipPrice4");
            dt.Columns.Add("OldVipPrice5");
            dt.Columns.Add("NewVipPrice5");
            dt.Columns.Add("OldDeliveryPrice");
            dt.Columns.Add("NewDeliveryPrice");
            dt.Columns.Add("Memo");
            dt.Columns.Add("ValuationFlag");
            return dt;
        }

        /// <summary>
        /// 查询指定行是否已经存在
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        private bool IsExistProduct(DataTable dt, string itemId, string barcode)
        {
            bool exists = false;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Deleted rows are skipped because reading their current values throws.
                    if (dr.RowState != DataRowState.Deleted)
                    {
                        // Both id and barcode must match, so the same item under a different
                        // barcode counts as a separate row.
                        if (dr["ItemId"].ToString() == itemId && dr["Barcode"].ToString() == barcode)
                        {
                            exists = true;
                            break;
                        }
                    }
                }
            }
            return exists;
        }
        #endregion
    }
}
