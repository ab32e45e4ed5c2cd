/*
 * Backs the promotion purchase-price sheet page: it filters the sheet list, fills new sheets,
 * stores and reloads the branches a sheet applies to, and builds item rows for the detail grid. A
 * sheet is saved with EffectFlag false. On approval it is turned into promotion sheets, one for
 * each distinct sales date range among its details. OnSaveEntity writes the branch grants under
 * the sheet id, and OnLoadEntity and OnApprove read them back by that id. GetTable gives the
 * column layout that GetItemBySheetType fills, once for each requested item code.
 */
using Aspose.Cells;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Model.Promotion;
using PelmeRa.Bll.Promotion;
using PelmeRa.Bll.Vip;
using PelmeRa.Model.Vip;

namespace PelmeRa.Web.Controllers.Purchase
{
    public class PromotionPurchasePriceController : SheetPageController<PromotionPurchasePriceM>
    {
        /// <summary>
        /// Returns the fixed function identifier of this page.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0212";
        }

        /// <summary>
        /// Supplies the EffectFlag dictionary for the filter dropdown and the current user's
        /// default query date window.
        /// </summary>
        protected override Object OnLoadListPage()
        {
            return new
            {
                EffectFlag = DictTableBiz.Proxy.GetDict("EffectFlag", "1=1"),
                start = user.SheetQueryDaysBegin,
                end = user.SheetQueryDaysEnd
            };
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // Starts with " 1=1 " so that every condition added later can begin with "and"; a null
            // filter object returns just this.
            string sql = " 1=1 ";

            if (obj != null)
            {
                string operDateFrom = "";
                string operDateTo = "";
                string effectFlag = "";

                // The dynamic filter is cast to JObject, so a value of any other runtime type
                // throws an InvalidCastException here.
                foreach (KeyValuePair<string, JToken> pair in (JObject)obj)
                {
                    if (pair.Key == "OperDateFrom")
                    {
                        operDateFrom = pair.Value.ToString();
                    }
                    if (pair.Key == "OperDateTo")
                    {
                        operDateTo = pair.Value.ToString();
                    }
                    if (pair.Key == "EffectFlag")
                    {
                        effectFlag = pair.Value.ToString();
                    }

                    // Keys other than the three handled above become like-conditions on alias "a".
                    // They pass only if every character is a letter, digit or underscore, because
                    // the key is put straight into the SQL text; a key such as "a.Id" is dropped.
                    if (pair.Key != "OperDateFrom" && pair.Key != "OperDateTo" && pair.Key != "EffectFlag" && IsColumnName(pair.Key))
                    {
                        SqlUtil.AndQDoubleLike(ref sql, "a." + pair.Key, BaseUtil.VarToStr(pair.Value));
                    }
                }

                // A missing bound falls back to 2000-01-01 or to ten years after today. So a
                // filter with only OperDateFrom covers everything from that date onward, and one
                // with neither date covers all sheets.
                DateTime from = string.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
                DateTime to = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);

                // After the date range, the filter code maps onto a different stored value: 3
                // selects '1', 2 selects '0', 1 selects '3'. Any other code, including empty, adds
                // no condition.
                SqlUtil.AndQSmallDate(ref sql, "a.OperDate", from.ToString("yyyy-MM-dd"), to.ToString("yyyy-MM-dd"));

                // 是否作废操作
                if (effectFlag == "3")           // 已生效               
                {
                    sql = sql + " and a.EffectFlag = '1' ";
                }
                else if (effectFlag == "2")      // 已作废
                {
                    sql = sql + " and a.EffectFlag = '0' ";
                }
                else if (effectFlag == "1")      // 未生效
                {
                    sql = sql + " and a.EffectFlag = '3'";
                }
            }


            return sql;
        }

        /// <summary>
        /// Null or empty names are rejected. char.IsLetterOrDigit also accepts non-ASCII letters
        /// and digits, not only A–Z and 0–9.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Passes the current user's purchase price raise rate and its flag to the edit page along
        /// with the entity.
        /// </summary>
        protected override object OnLoadPage(PromotionPurchasePriceM entity)
        {
            return new
            {
                Rate = Sess.User.PurchasePriceRaiseRate,
                FlagBit = Sess.User.PurchasePriceRaiseRateFlag,
            };
        }

        /// <summary>
        /// Runs on every save, and branch grants are written each time. BranchFlag "0" writes a
        /// single grant of "*". Otherwise BranchId is split on ';' and empty pieces are skipped, so
        /// "01;;02;" grants 01 and 02. An empty BranchId writes no grant at all.
        /// </summary>
        protected override void OnSaveEntity(PromotionPurchasePriceM entity)
        {
            List<string> branchlist = new List<string>();
            if (entity.IsNewEntity)
            {

                // Only new sheets take a "PB" sheet number from the operator's branch. The id must
                // be set before the grant calls below, because the grants are keyed by it.
                entity.Id = MiscBiz.Proxy.GetSheetNo("PB", Sess.User.OperBranchId);
                entity.Type = "PB";

                // New sheets start with EffectFlag false; they become effective only through
                // OnApprove.
                entity.EffectFlag = false;
                entity.OperId = Sess.User.ID;
                entity.OperDate = DateTime.Now;
                entity.OperBranchId = Sess.User.OperBranchId;
            }

            if (entity.BranchFlag == "0")
            {
                string branchid = "*";
                SheetBranchGrantBiz.Proxy.InsertSheetBranchGrantZero(entity.Id, entity.Type, branchid);
            }
            else
            {
                if (entity.BranchId != "")
                {
                    for (int i = 0; i < entity.BranchId.Split(';').Length; i++)
                    {
                        if (entity.BranchId.Split(';')[i] != "")
                        {
                            branchlist.Add(entity.BranchId.Split(';')[i]);
                        }
                    }
                    SheetBranchGrantBiz.Proxy.InsertSheetBranchGrant(entity.Id, entity.Type, branchlist);
                }
            }

        }

        /// <summary>
        /// Defaults for a blank form. OnSaveEntity overwrites OperDate, OperId and OperBranchId for
        /// new sheets, and there OperBranchId comes from OperBranchId rather than OrganNo.
        /// </summary>
        protected override void OnNewEntity(PromotionPurchasePriceM entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.Type = "PB";
            entity.BranchFlag = "0";
            entity.OperName = Sess.User.Name;
        }

        /// <summary>
        /// For saved sheets with BranchFlag "1", rebuilds BranchId and BranchName from the stored
        /// grants so the form shows the chosen branches.
        /// </summary>
        protected override void OnLoadEntity(PromotionPurchasePriceM entity)
        {
            if (!entity.IsNewEntity)
            {
                SheetBranchGrantBiz.Proxy.SelectSheetBranchGrant(entity.Id);
                if (entity.BranchFlag == "1")
                {
                    var queryParams = new EntityParams();
                    queryParams.SqlFilter = " 1=1 and SheetId =" + SqlUtil.GetSQLValue(entity.Id);
                    List<SheetBranchGrant> info = SheetBranchGrantBiz.Proxy.ListByParams(queryParams);
                    string branchId = "";
                    if (info.Count > 0)
                    {
                        foreach (SheetBranchGrant grant in info)
                        {
                            branchId = branchId + ";" + grant.BranchId;
                        }
                        // The grants are joined with a leading ';', which Substring(1) removes:
                        // grants 01 and 02 give ";01;02", which becomes "01;02".
                        entity.BranchId = branchId.Substring(1, branchId.Length - 1);

                        var queryParamsB = new EntityParams();
                        // Turns "01;02" into the IN list '01','02', doubling any single quote
                        // inside an id.
                        queryParamsB.SqlFilter = " 1=1 and a.id in ( '" + entity.BranchId.Replace("'", "''").Replace(";", "','") + "')";
                        List<Branch> listB = BranchBiz.Proxy.ListByParams(queryParamsB);
                        string nameB = "";
                        foreach (Branch b in listB)
                        {
                            nameB = nameB + ";" + b.Name;

                        }
                        // Names are joined the same way; if no branch rows match, BranchName
                        // becomes an empty string.
                        entity.BranchName = nameB.Length > 0 ? nameB.Substring(1, nameB.Length - 1) : "";
                    }
                }
            }
        }

        /// <summary>
        /// Validation result comes from the base controller.
        /// </summary>
        protected override ObjResult OnValidate(PromotionPurchasePriceM entity)
        {
            ObjResult rs = new ObjResult();

            rs.Status = 0;
            rs.Msg = "";

            return base.OnValidate(entity);
        }

        /// <summary>
        /// Reports success without recording a print count.
        /// </summary>
        protected override ObjResult OnAddPrintCount(string Id)
        {
            return new ObjResult() { Status = 1 };
        }
        // 生效
        protected override ObjResult OnApprove(string id)
        {
            // Details are grouped by their SalesBeginDate and SalesEndDate, and each group can
            // produce one "PX" promotion sheet. Example: three details, two in range A (one with a
            // changed price) and one in range B (unchanged), produce a single promotion sheet with
            // one entry. The purchase sheet itself is then approved.
            ObjResult rs = new ObjResult();
            PromotionPurchasePriceM entity = PromotionPurchasePriceMBiz.Proxy.Load(id);
            var priceGroupList = from t in entity.Details.AsEnumerable()
                                 group t by new
                                 {
                                     t1 = t.SalesBeginDate,
                                     t2 = t.SalesEndDate
                                 }
                                     into m
                                     select new
                                     {
                                         SalesBeginDate = m.Key.t1,
                                         SalesEndDate = m.Key.t2,
                                         rowcount = m.Count()
                                     };
            foreach (var priceGroup in priceGroupList.ToList())
            {
                if (priceGroup.rowcount > 0)
                {
                    PromotionM Detailsentity = new PromotionM();
                    PromotionEntry promotionDetail = null;

                    foreach (var entry in entity.Details.Where(x => x.SalesBeginDate.CompareTo(priceGroup.SalesBeginDate) == 0
                                                                    && x.SalesEndDate.CompareTo(priceGroup.SalesEndDate) == 0).ToList())
                    {
                        // Only rows whose new retail price differs from the retail price, as
                        // judged by BaseUtil.Dequal with precision argument 4, become promotion
                        // entries.
                        if (!BaseUtil.Dequal(BaseUtil.VarToFloat(entry.NewRetailPrice), BaseUtil.VarToFloat(entry.RetailPrice), 4))   // 新零售价不等于 零售价
                        {
                            promotionDetail = new PromotionEntry();
                            promotionDetail.SheetId = Detailsentity.Id;

                            promotionDetail.ItemId = entry.ItemId;
                            promotionDetail.Barcode = entry.Barcode;
                            // Every generated entry gets the same fixed quantity limits and
                            // sequence 0.
                            promotionDetail.limitQty = 1000;
                            promotionDetail.OverAlllimitQty = 1000000;
                            promotionDetail.PromotionFlag = "0";
                            promotionDetail.Flag = "1"; // 进价促销

                            promotionDetail.EffectFlag = true;
                            promotionDetail.Sequence = 0;

                            // The promotion price is the row's new retail price.
                            promotionDetail.PromotionPrice = BaseUtil.VarToFloat(entry.NewRetailPrice);

                            Detailsentity.Details.Add(promotionDetail);
                        }
                    }
                    // A group with no changed rows creates no sheet and takes no sheet number,
                    // because GetSheetNo is only called inside this branch.
                    if (promotionDetail != null)
                    {
                        Detailsentity.Type = "PX";
                        // The promotion sheet number is drawn for OrganNo, while the purchase
                        // sheet's number on save uses OperBranchId.
                        Detailsentity.Id = MiscBiz.Proxy.GetSheetNo(Detailsentity.Type, Sess.User.OrganNo);
                        Detailsentity.PromotionModel = "2";

                        Detailsentity.PromotionFun = "6"; // 商品促销

                        Detailsentity.VipDiscountFlag = false;
                        // The branch scope is copied from the purchase sheet. For custom scope,
                        // the PB grants are joined with commas and wrapped in them: grants 01 and
                        // 02 give ",01,02,". No grants give an empty string. This differs from the
                        // ';' form used for the purchase sheet's own BranchId.
                        if (entity.BranchFlag == "0")       // 进价促销表里的适用门店标记（0门店 1自定义）
                        {
                            Detailsentity.BranchFlag = "0";
                        }
                        else
                        {
                            Detailsentity.BranchFlag = "1";

                            EntityParams queryParams = new EntityParams();
                            queryParams.SqlFilter = " 1=1  and  sheetType ='PB' and SheetId =" + SqlUtil.GetSQLValue(entity.Id);
                            List<SheetBranchGrant> info = SheetBranchGrantBiz.Proxy.ListByParams(queryParams);
                            string branchId = "";
                            if (info.Count > 0)
                            {
                                foreach (SheetBranchGrant grant in info)
                                {
                                    branchId = branchId + "," + grant.BranchId;
                                }
                                branchId = branchId + ",";
                            }
                            Detailsentity.BranchId = branchId;
                        }

                        Detailsentity.PromotionFlag = "0";
                        Detailsentity.PromotionWay = "0";
                        // The group key's date values are converted back to dates for the
                        // promotion period.
                        Detailsentity.BeginDate = BaseUtil.VarToDate(priceGroup.SalesBeginDate);
                        Detailsentity.EndDate = BaseUtil.VarToDate(priceGroup.SalesEndDate);

                        // The generated promotion is active on all seven weekdays, for the whole
                        // day.
                        Detailsentity.WeekdayStr = "1111111";  // 每天
                        Detailsentity.BeginTime = "0000";      // 起始时间
                        Detailsentity.EndTime = "2359";      // 截至时间

                        Detailsentity.OperDate = DateTime.Now;
                        Detailsentity.Memo = "由促销计划进价单" + entity.Id + "生成。";
                        Detailsentity.EffectFlag = true;
                        Detailsentity.OperId = Sess.User.ID;
                        Detailsentity.OperBranchId = Sess.User.OperBranchId;

                        Detailsentity.WholeFlag = "1";
                        Detailsentity.FoldedFlag = "0";
                        Detailsentity.PromotionAmtFlag = "0";
                        Detailsentity.MultiplicateFlag = "0";
                        Detailsentity.PresentFlag = "0";

                        Detailsentity.PeriodFlag = false;

                        // The generated sheet is saved already approved and effective, stamped
                        // with the current user.
                        Detailsentity.ApproveDate = DateTime.Now;
                        Detailsentity.ApproveFlag = true;
                        Detailsentity.ApproveOper = Sess.User.ID;

                        Detailsentity.VipBirthdayFlag = "0";
                        // Links the promotion back to the purchase sheet that produced it.
                        Detailsentity.PurchasePriceSheet = id; //进价促销单关联
                        Detailsentity.DiffItemNotCumuFlag = "0";
                        // Receives the header, whose Details hold every changed entry of this
                        // group, together with the last entry created in the loop.
                        PromotionPurchasePriceMBiz.Proxy.SavePromotionPX(Detailsentity, promotionDetail);
                    }
                }
            }
            // Runs after all groups, however many promotions were created. If an earlier save
            // throws, the exception propagates and this approval is not reached.
            PromotionPurchasePriceMBiz.Proxy.Approve(id, true, Sess.User.ID);
            rs.Status = 1;
            return rs;
        }

        protected override Object OnGetDataById(dynamic queryParam, dynamic param)
        {

            // queryParam.Id may hold several item codes separated by ';'. Their rows are added to
            // a freshly built table.
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();

            return GetItemBySheetType(dt, sheetType, id, param);
        }

        protected override Type DoGetEntityType()
        {
            // Uses the entity type from the base controller.
            return base.DoGetEntityType();
        }

        /// <summary>
        /// 获取商品信息
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="sheetType"></param>
        /// <param name="str_item"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, object param)
        {
            // Each trimmed code is looked up through ItemByProc with sheet type "PA". A non-empty
            // message is appended without a separator and that code gets no row. The caller
            // therefore receives both the rows found and the messages for the codes that failed.
            StringBuilder strMsg = new StringBuilder();
            string[] arr = str_item.Split(';');
            for (int i = 0; i < arr.Length; i++)
            {
                string msg;
                var item = ItemBiz.Proxy.ItemByProc("PA", Sess.User.ID, Sess.User.OperBranchId, null, null, null, null, arr[i].Trim(), null, 0, out msg, "", "");
                if (!string.IsNullOrEmpty(msg) && msg != "")
                {
                    strMsg.Append(msg);
                }
                else
                {
                    // A new row starts with its new purchase and retail prices equal to the
                    // current ones. Both date windows run from today to 30 days later, as
                    // yyyy-MM-dd.
                    DataRow row = dt.NewRow();
                    row["ItemId"] = item.Id;
                    row["Barcode"] = item.Barcode;
                    row["ItemName"] = item.Name;
                    row["UnitId"] = item.UnitId;
                    row["UnitName"] = item.UnitName;
                    row["Size"] = item.Size;

                    row["PurchasePrice"] = item.PurchasePrice;                  // 现进价
                    row["NewPurchasePrice"] = item.PurchasePrice;                  // 新进价
                    row["PurchaseBeginDate"] = DateTime.Now.ToString("yyyy-MM-dd");               // 进价起日
                    row["PurchaseEndDate"] = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd");     // 进价止日

                    row["RetailPrice"] = item.RetailPrice;                      // 原零售价
                    row["NewRetailPrice"] = item.RetailPrice;                      // 现零售价
                    row["SalesBeginDate"] = DateTime.Now.ToString("yyyy-MM-dd");                  // 起始日期
                    row["SalesEndDate"] = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd");        // 截止日期

                    // Gross margin = (retail − purchase) / retail × 100. For example, retail 10
                    // and purchase 8 give 20. A retail price equal to 0 at precision 4 gives 0
                    // instead of dividing by zero. The promotion rate starts the same because the
                    // new prices equal the old ones.
                    row["CommonRate"] = BaseUtil.Dequal(item.RetailPrice, 0, 4) ? 0 : (item.RetailPrice - item.PurchasePrice) / item.RetailPrice * 100;                     //原毛利率
                    row["PromotionRate"] = BaseUtil.Dequal(item.RetailPrice, 0, 4) ? 0 : (item.RetailPrice - item.PurchasePrice) / item.RetailPrice * 100;                  //促销毛利率

                    // Starts equal to the new purchase price.
                    row["HidActualPrice"] = row["NewPurchasePrice"];
                    row["ValuationFlag"] = item.ValuationFlag;
                    dt.Rows.Add(row);
                }
            }
            return new ObjResult() { Msg = strMsg.ToString(), Data = dt };
        }

        /// <summary>
        /// 查询商品
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            // An XML document with an empty root is decoded into a default SelectItemParams, which
            // is then filled for sheet type "PA" and the current operator.
            string xml = @"<?xml version='1.0' encoding='utf-16'?> 
                                                        <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                        xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            var queryParams = new EntityParams();
            // Requests the first page with a page size of 1.
            queryParams.PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 };
            queryParams.SqlFilter = xml;
            SelectItemParams param = StrUtil.DecodeParams(queryParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            param.SheetType = "PA";
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;
            string TempITM = obj.QueryParam.FieldValue;
            // If the typed value resolves to exactly one item, the query matches that item's
            // barcode; otherwise Share.GetValueToSql builds the condition from the raw text.
            var dt = ItemBiz.Proxy.GetItemIdBarcode(TempITM, false, "", ""); // 有效无效
            if (dt.Rows.Count == 1)
            {
                param.SQL = string.Format(" and " + "Item.Barcode = '{0}'", dt.Rows[0]["Barcode"].ToString().Replace("'", "''"));
            }
            else
            {
                param.SQL = Share.GetValueToSql(TempITM, "cb");
            }

            if (dt.Rows.Count > 0)
            {
                // If any returned row has flag "1", the first such row overrides the filter with
                // its exact Id and Barcode, and the supplier restriction is cleared. Single quotes
                // in both values are doubled before they are placed in the SQL text.
                var flaggedRows = dt.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (flaggedRows.Count > 0)
                {
                    param.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", flaggedRows[0]["Id"].ToString().Replace("'", "''"), flaggedRows[0]["Barcode"].ToString().Replace("'", "''"));
                    param.SupplierId = null;
                }
            }

            return ItemBiz.Proxy.ListItemByProc(queryParams.PagerInfo, param);
        }

        /// <summary>
        /// 获取Table
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {
            // Every column is added by name only, so each is of type string and values assigned in
            // GetItemBySheetType, such as prices and rates, are stored as text.
            DataTable dt = new DataTable();
            dt.Columns.Add("FlowId");           //行号
            dt.Columns.Add("ItemId");           //商品ID
            dt.Columns.Add("Barcode");          //条码
            dt.Columns.Add("ItemName");         //商品名称
            dt.Columns.Add("UnitId");           //计价单位
            dt.Columns.Add("UnitName");         //计价单位名称
            dt.Columns.Add("Size");             //规格
            dt.Columns.Add("PurchasePrice");            //现进价
            dt.Columns.Add("NewPurchasePrice");         //新进价
            dt.Columns.Add("PurchaseBeginDate");        // 进价起日
            dt.Columns.Add("PurchaseEndDate");          // 进价止日
            dt.Columns.Add("RetailPrice");              // 零售价
            dt.Columns.Add("NewRetailPrice");           // 促销价
            dt.Columns.Add("SalesBeginDate");           // 起始日期
            dt.Columns.Add("SalesEndDate");             // 截止日期
            dt.Columns.Add("CommonRate");               // 原毛利率
            dt.Columns.Add("PromotionRate");           // 促销毛利率
            dt.Columns.Add("HidActualPrice");           // 折前进价
            dt.Columns.Add("ValuationFlag");            // 是否多规格
            return dt;
        }
    }
}
