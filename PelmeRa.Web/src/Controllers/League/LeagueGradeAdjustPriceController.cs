/*
 * Serves the price-adjustment sheets for league grades, stored with type "LG". It builds the list
 * filter, fills defaults on new sheets, and checks each detail row before saving. On save it gives
 * new sheets a number and rounds discounts, and approval goes through the business layer. It also
 * builds candidate item rows, taking each row's base price from a per-organ system setting. Each
 * method overrides a member of SheetPageController, which holds the shared state: the user
 * session, the paging objects and the business proxies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using GalvaVio.Web;
using PelmeRa.Bll;
using System.Data;
using PelmeRa.Model;
using PelmeRa.Bll.DictTable;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.League
{
    public class LeagueGradeAdjustPriceController : SheetPageController<LeagueGradeAdjustPrice>
    {
        protected override string GetFuncId()
        {
            return "1504";
        }

        protected override object OnLoadListPage()
        {
            // The list page opens with the user's own default query range, not with fixed dates.
            var BeginTime = user.SheetQueryDaysBegin;
            var EndTime = user.SheetQueryDaysEnd;
            return new { BeginTime, EndTime };
        }

        protected override string OnSqlFilter(object obj)
        {
            // Reads each field through dynamic, so a request object without one of these
            // properties throws at run time instead of giving null.
            string id = (obj as dynamic).Id;
            string operName = (obj as dynamic).OperName;
            string OperDateFrom = (obj as dynamic).OperDateFrom;
            string OperDateTo = (obj as dynamic).OperDateTo;
            string approveFlag = (obj as dynamic).ApproveFlag;
            string leagueGradeId = (obj as dynamic).LeagueGradeIdName;
            // Starts from a condition that is always true, which each SqlUtil call then extends
            // through the ref argument.
            string filter = "1 = 1";

            // Limits the list to type "LG", the same type that OnSaveEntity stamps on new sheets.
            SqlUtil.AndQSame(ref filter, "a.Type", "LG");
            SqlUtil.AndQDoubleLike(ref filter, "a.Id", BaseUtil.VarToStr(id));
            SqlUtil.AndQSame(ref filter, "a.OperId", BaseUtil.DecodeKeyAsStr(operName));
            // An empty bound falls back to 2000-01-01 or to ten years from today, so the date
            // range always has both ends before it is formatted as yyyy-MM-dd.
            DateTime from = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            DateTime to = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
            SqlUtil.AndQSmallDate(ref filter, "a.operDate", from.ToString("yyyy-MM-dd"), to.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref filter, "a.ApproveFlag", BaseUtil.VarToStr(approveFlag));
            SqlUtil.AndQSame(ref filter, "a.LeagueGradeId", BaseUtil.DecodeKeyAsStr(leagueGradeId));
            return filter;
        }

        protected override object OnLoadPage(LeagueGradeAdjustPrice entity)
        {
            // IsCostPrice is the inverse of the user's HideCostPriceFlag. DicPrice supplies the
            // same PriceFlag dictionary that OnLoadEntity reads names from.
            return new
            {
                Branches = Sess.User.OperBranchProperty,
                IsCostPrice = (!Sess.User.HideCostPriceFlag),
                DicPrice = DictTableBiz.Proxy.GetDict("LeagueItemPrice_PriceFlag", "1=1"),
            };

        }

        protected override object OnGetDataById(object queryParam, object param)
        {
            // Id holds the raw list of item keys, which GetItemBySheetType splits and cleans.
            string id = (queryParam as dynamic).Id;
            string sheetType = (param as dynamic).SheetType;

            // Starts from an empty table with fixed columns that the helper fills with one row per
            // item.
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);
        }

        protected override ObjResult OnValidate(LeagueGradeAdjustPrice entity)
        {
            
            ObjResult result = new ObjResult
            {
                Status = 0,
                Msg = "",
            };
            // Stops at the first failing check and returns Status 0 with a message.
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。"; return result;
            }
            foreach (var entry in entity.Details)
            {
                // PriceFlag "1" prices the row by Discount, which must lie strictly between 0 and
                // 10, so 9.5 passes and both 0 and 10 fail. Any other flag instead needs a
                // DeliveryPrice above zero.
                if (entry.PriceFlag== "1")
                {
                    if(entry.Discount <=0 || entry.Discount >= 10)
                    {
                        return new ObjResult { Msg = "单据明细中【浮动比例】必须大于0且小于10。", Status = 0 };
                    }
                }
                else
                if (entry.DeliveryPrice <=0)
                {
                    return new ObjResult { Msg = "单据明细中【配送价】必须大于等于0。", Status = 0 };
                }
            }

            // Status becomes 1 only after every detail row has passed, and an empty Details list
            // passes at once.
            result.Status = 1;
            return result;
        }

        protected override void OnLoadEntity(LeagueGradeAdjustPrice entity)
        {
            foreach (var entry in entity.Details)
            {
                // Rows that arrive without a PriceFlagName get the name of the dictionary entry
                // keyed by their PriceFlag.
                if (BaseUtil.IsEmpty(entry.PriceFlagName))
                {
                    entry.PriceFlagName = DictTableBiz.Proxy.Load(entry.PriceFlag).Name;
                }
            }
        }

        protected override void OnNewEntity(LeagueGradeAdjustPrice entity)
        {
            // A new sheet is stamped with the current time and with the logged-in user's organ, id
            // and name.
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
        }

        protected override void OnSaveEntity(LeagueGradeAdjustPrice entity)
        {
            // Only new sheets get a number from GetSheetNo, using prefix "LG" and the user's
            // organ, so saved sheets keep their Id.
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("LG", Sess.User.OrganNo);
                entity.Type = "LG";
            }

            // For rows with PriceFlag "1", Discount is formatted with "f2" and parsed back, so
            // 8.456 becomes "8.46" and then 8.46. object.Equals lets a null PriceFlag be skipped
            // without an exception, and the rounding happens before the base save.
            entity.Details.AsEnumerable().Where((entry) => { return object.Equals(entry.PriceFlag,"1"); }).ToList().ForEach((entry) => { entry.Discount = BaseUtil.VarToFloat(entry.Discount.ToString("f2")); });

            base.OnSaveEntity(entity);
        }

        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();
            // Status is set to 1 without any check of the approval result, so an exception from
            // Approve is the only way to fail here.
            LeagueGradeAdjustPriceBiz.Proxy.Approve(id, true, Sess.User.ID);
            result.Status = 1;
            return result;
        }

        protected override DataTable cb_InitializeDataSource(object obj)
        {
            // The empty SelectItemParams element deserializes to an object with default values,
            // and the fields set below then fill it. The pager asks for the first page with one
            // row.
            string sqlFilter = "<?xml version='1.0' encoding='utf-16'?> \r\n                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams eParams = new EntityParams();
            eParams.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 };
            eParams.SqlFilter = sqlFilter;

            SelectItemParams selectItemParam = StrUtil.DecodeParams(eParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
             selectItemParam.SheetType = "PS";
            selectItemParam.OperId = Sess.User.ID;
            selectItemParam.OperBranchId = Sess.User.OperBranchId;
            selectItemParam.BranchId = Sess.User.OperBranchId;


            // The combo box's typed text is the search string.
            string searchString = (obj as dynamic).QueryParam.FieldValue;

            DataTable dt = ItemBiz.Proxy.GetItemIdBarcode(searchString, false, "", "");
            // When exactly one item matches the text, the query filters on that item's exact
            // barcode, with single quotes doubled. When no item or many items match,
            // Share.GetValueToSql builds the condition from the raw text.
            if (dt.Rows.Count== 1)
            {
                selectItemParam.SQL = string.Format(" and Item.Barcode = '{0}'", BaseUtil.VarToStr(dt.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                selectItemParam.SQL = Share.GetValueToSql(searchString, "cb");
            }

            return ItemBiz.Proxy.ListItemByProc(eParams.PagerInfo, selectItemParam);
        }
        #region 辅助方法
        /// <summary>
        /// The columns are added by name only, so each one holds strings, and the numbers and flags
        /// assigned later are stored as text.
        /// </summary>
        protected DataTable GetTable()
        {
            return new DataTable()
            {
                Columns = { "ItemId", "Barcode", "ItemName", "UnitId", "UnitName", "Size",
                    "PriceFlag", "PriceFlagName",
                    "JZPrice", "RetailPrice", "Discount",
                    "DeliveryPrice", "PurchasePrice","DeliveryRate","Memo"}
            };
        }
        #endregion
        private ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, object param)
        {
            ObjResult result = new ObjResult() { Msg = "" };

            // Strips quotes and parentheses and turns semicolons into commas. For example,
            // "A01#2;B02#1" becomes "A01#2,B02#1", and the loop keeps the part before each '#',
            // giving A01 and B02. Without '#', "A01,B02" splits straight into the two keys.
            str_item = str_item.Replace("'", "").Replace("(", "").Replace(")", "").Replace(";", ",");
            List<string> ids = new List<string>();
            if (str_item.Contains("#"))
            {
                foreach (var idEntry in str_item.Split(','))
                {
                    string[] n = idEntry.Split('#');
                    ids.Add(n[0]);
                }
            }
            else
            {
                foreach (var idEntry in str_item.Split(','))
                {
                    ids.Add(idEntry);
                }
            }
            //获取联赢价格选择 首先判断联赢价格
            SysSetting selPriceIndex = SysSettingBiz.Proxy.LoadByKey("League_Price_Type", Sess.User.OrganNo);
            for (int i = 0; i < ids.Count; i++)
            {
                // Empty keys, such as those from a trailing comma, are skipped.
                if (!string.IsNullOrEmpty(ids[i]))
                {
                    Item model = ItemBiz.Proxy.Load(ids[i]);
                    // Bulk items get no row.
                    if (!model.BulkItemFlag)
                    {
                        DataRow dr = dt.NewRow();
                        dr["ItemId"] = model.Id;
                        dr["Barcode"] = model.Barcode;
                        dr["ItemName"] = model.Name;
                        dr["UnitId"] = model.UnitId;
                        dr["UnitName"] = model.UnitName;
                        dr["Size"] = model.Size;
                        // New rows start as plain price rows with PriceFlag 0, and with Discount
                        // and DeliveryRate set to 0.
                        dr["PriceFlag"] = 0;
                        dr["PriceFlagName"] = "价格";
                        dr["RetailPrice"] = model.RetailPrice;
                        if (selPriceIndex.Value == "0")
                        {
                            dr["JZPrice"] = model.SalesPrice;
                        }
                        if (selPriceIndex.Value == "1")
                        {
                            dr["JZPrice"] = model.DeliveryPrice;
                        }
                        if (selPriceIndex.Value == "2")
                        {
                            dr["JZPrice"] = model.RetailPrice;
                        }
                        if (selPriceIndex.Value == "3")
                        {
                            dr["JZPrice"] = model.PurchasePrice;
                        }
                        if (selPriceIndex.Value == "4")
                        {
                            dr["JZPrice"] = model.VipPrice;
                        }
                        if (selPriceIndex.Value == "5")
                        {
                            dr["JZPrice"] = model.VipPrice2;
                        }
                        if (selPriceIndex.Value == "6")
                        {
                            dr["JZPrice"] = model.VipPrice3;
                        }
                        if (selPriceIndex.Value == "7")
                        {
                            dr["JZPrice"] = model.VipPrice4;
                        }
                        if (selPriceIndex.Value == "8")
                        {
                            dr["JZPrice"] = model.VipPrice5;
                        }

                        dr["Discount"] = 0;


                        dr["DeliveryRate"] = 0;
                        dr["PurchasePrice"] = model.PurchasePrice;
                        dr["DeliveryPrice"] = model.DeliveryPrice;
                        dt.Rows.Add(dr);
                    }
                }
            }

            // Only Data is set, and Status stays at its default.
            result.Data = dt;
            return result;
        }
    }
}
