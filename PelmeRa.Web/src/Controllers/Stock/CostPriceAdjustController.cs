/*
 * Serves the cost price adjustment sheet pages on the shared sheet page controller: it builds the
 * list filter SQL, fills defaults on new sheets, assigns a sheet number on first save, validates
 * details and forwards approval. Details are gathered through OnGetDataById, which turns the
 * posted id string into an SQL list or passes it to the import lookup, then AddDetails fills the
 * DataTable that GetTable shapes. cb_InitializeDataSource answers the item picker by barcode or by
 * a general search. User settings and identity come from Sess.User throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using LanteTec.Bll;
using PelmeRa.Model;
using Newtonsoft.Json.Linq;
using PelmeRa.Web.Models;
using PelmeRa.Model.BaseInfo;
using LanteTec.Model;
using System.Data;

namespace PelmeRa.Web.Controllers.Stock
{
    public class CostPriceAdjustController : SheetPageController<CostPriceAdjust>
    {
        protected override string GetFuncId()
        {
            return "0809";
        }

        /// <summary>
        /// Builds a WHERE fragment against sheet alias a, starting from " 1=1 " so every later
        /// clause can begin with " and ". Keys the loop does not test are ignored, and empty values
        /// add nothing.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string sql = " 1=1 ";
            string sqlInnerId = "";
            if (obj != null)
            {
                string sDateFrom = "";
                string sDateTo = "";
                string sItemName = "";
                string sBarcode = "";
                foreach (KeyValuePair<string, JToken> attr in (JObject)obj)
                {
                    if (attr.Key == "OperDateFrom")                    
                        sDateFrom = attr.Value.ToString();                    
                    else if (attr.Key == "OperDateTo")
                        sDateTo = attr.Value.ToString();                    
                    // Item name and barcode each add their own IN subquery over the entry table.
                    // Single quotes are doubled before the value is placed inside the LIKE
                    // pattern.
                    if (attr.Key == "ItemName" && attr.Value.ToString() != "")
                    {
                        sqlInnerId = string.Format("select a.SheetId from CostPriceAdjustEntry a ,Item i  where  a.ItemId=i.Id and i.Name like '%{0}%'", ZalvoRa.Core.BaseUtil.VarToStr(attr.Value).Replace("'", "''"));
                        sql += string.Format(" and a.Id in({0})", sqlInnerId);
                        sItemName = ZalvoRa.Core.BaseUtil.VarToStr(attr.Value);
                    }
                    if (attr.Key == "Barcode" && attr.Value.ToString() != "")
                    {
                        sqlInnerId = string.Format("select a.SheetId from CostPriceAdjustEntry a ,Item i  where  a.ItemId=i.Id and i.Barcode like '%{0}%'", ZalvoRa.Core.BaseUtil.VarToStr(attr.Value).Replace("'", "''"));
                        sql += string.Format(" and a.Id in({0})", sqlInnerId);
                        sBarcode = ZalvoRa.Core.BaseUtil.VarToStr(attr.Value);
                    }
                    if (attr.Key == "BranchId" && attr.Value.ToString() != "")
                    {
                        SqlUtil.AndQSame(ref sql, "a.BranchId", attr.Value.ToString());
                    }
                    if (attr.Key == "Id" && attr.Value.ToString() != "")
                        SqlUtil.AndQDoubleLike(ref sql, "a.Id", ZalvoRa.Core.BaseUtil.VarToStr(attr.Value));
                    if (attr.Key == "OperId" && attr.Value.ToString() != "")
                        SqlUtil.AndQSame(ref sql, "a.OperId", ZalvoRa.Core.BaseUtil.VarToStr(attr.Value));
                    if (attr.Key == "ApproveFlag" && attr.Value.ToString() != "")
                        SqlUtil.AndQSame(ref sql, "a.ApproveFlag", ZalvoRa.Core.BaseUtil.VarToStr(attr.Value));
                }
                // When both name and barcode are given, this third subquery keeps only sheets
                // where one entry item matches both. The two separate subqueries above could each
                // be met by a different item.
                if (!string.IsNullOrEmpty(sItemName) && !string.IsNullOrEmpty(sBarcode))
                {
                    string innerSQL = string.Format("select a.SheetId from CostPriceAdjustEntry a ,Item i  where  a.ItemId=i.Id and i.Name like '%{0}%'  and i.Barcode like '%{1}%' ", ZalvoRa.Core.BaseUtil.VarToStr(sItemName).Replace("'", "''"), ZalvoRa.Core.BaseUtil.VarToStr(sBarcode).Replace("'", "''"));
                    sql += string.Format(" and a.Id in({0})", innerSQL);
                }
                // A missing start date falls back to 2000-01-01 and a missing end date to ten
                // years after today. For example, with only OperDateTo "2024-03-31", the range
                // passed on is "2000-01-01" to "2024-03-31".
                DateTime dtBeginDate = string.IsNullOrEmpty(sDateFrom) ? ZalvoRa.Core.BaseUtil.VarToDate("2000-01-01") : ZalvoRa.Core.BaseUtil.VarToDate(sDateFrom);
                DateTime dtEndDate = string.IsNullOrEmpty(sDateTo) ? DateTime.Today.AddYears(10) : ZalvoRa.Core.BaseUtil.VarToDate(sDateTo);
                SqlUtil.AndQSmallDate(ref sql, "a.operDate", dtBeginDate.ToString("yyyy-MM-dd"), dtEndDate.ToString("yyyy-MM-dd"));
            }
            // The multi-stage approval SQL is appended even when no filter object was posted, so
            // the list is never left without it.
            sql += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID, new string[0]);
            return sql;
        }

        /// <summary>
        /// Passes the user's default query day range and the hide-cost flag to the list page.
        /// </summary>
        protected override object OnLoadListPage()
        {
            string defaultDaysBegin = user.SheetQueryDaysBegin;
            string defaultDaysEnd = user.SheetQueryDaysEnd;
             
            return new
            {
                daysBegin = defaultDaysBegin,
                daysEnd = defaultDaysEnd,
                HideCostPriceFlag = Sess.User.HideCostPriceFlag,
            };
        }

        protected override object OnLoadPage(CostPriceAdjust entity)
        {
            return new
            {
                HideCostPriceFlag = Sess.User.HideCostPriceFlag,
            };
        }

        /// <summary>
        /// Branch defaults are set only for a new sheet and only when the user has a DefaultBranch.
        /// The operator fields and OperDate are overwritten on each call, so an existing sheet
        /// shows the current user and time.
        /// </summary>
        protected override void OnNewEntity(CostPriceAdjust entity)
        {
            if (entity.IsNewEntity)
            {
                if (!string.IsNullOrEmpty(Sess.User.DefaultBranch))
                {
                    entity.BranchId = Sess.User.OperBranchId;
                    entity.BranchName = StrUtil.DecodeName(Sess.User.DefaultBranch);
                }
            }
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperDate = DateTime.Now;
             
        }

        /// <summary>
        /// The sheet number and Type "CA" are set only on first save, so later saves keep the
        /// existing Id.
        /// </summary>
        protected override void OnSaveEntity(CostPriceAdjust entity)
        {
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("CA", Sess.User.OrganNo);
                entity.Type = "CA";
            }
        }

        /// <summary>
        /// Status stays 0 on each early return, so the first failed check's message is the only one
        /// the caller sees.
        /// </summary>
        protected override ObjResult OnValidate(CostPriceAdjust entity)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            if (entity.Memo != null && entity.Memo.Length > 100)
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）！。";
                return result;
            }
            //商品不能为空
            if (entity.Details.Count <= 0)
            {
                result.Msg = "单据没有明细，不能保存。";
                return result;
            }
            List<string> itemIds = new List<string>();
            foreach (CostPriceAdjustEntry d in entity.Details)
            {
                // A detail whose actual price differs from its original price but whose BalanceAmt
                // is still 0 is collected. All such item ids are joined with ";" into one message.
                if (d.OrginalPrice != d.ActualPrice && d.BalanceAmt == 0)
                {
                    itemIds.Add(d.ItemId);
                }
            }
            if (itemIds != null && itemIds.Any())
            {
                result.Msg = string.Format("商品【{0}】差额异常，请确认", string.Join(";", itemIds));
                return result;
            }           
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Status is set to 1 only after Approve returns; the boolean argument is passed as true.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();
            CostPriceAdjustBiz.Proxy.Approve(id, true, Sess.User.ID);
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Converts the posted id string into a quoted SQL list unless the request is an import. An
        /// import passes the string on unchanged.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            string branchId = param.BranchId;
            GetTable();
            string str_item = id;
            if (param.IsImport != true)
            {
                // Entries shaped like "id#extra" are split on ";" and only the part before "#" is
                // kept. For example, "A#1;B#2" becomes "('A','B')". A "#" at position 0 does not
                // take this branch, because the test needs an index above 0.
                if (str_item.IndexOf("#") > 0)
                {
                    string strResult = "";
                    string[] items = str_item.Split(';');
                    foreach (string entry in items)
                    {
                        string[] values = entry.Split('#');
                        strResult += "'" + values[0].Replace("'", "''") + "',";
                    }
                    str_item = strResult.Substring(0, strResult.Length - 1);
                    str_item = "(" + str_item + ")";
                }
                else
                {
                    // Quotes are doubled first and ";" is then turned into "','". For example,
                    // "A;B" becomes "('A;B')" and then "('A','B')".
                    str_item = "('" + str_item.Replace("'", "''") + "')";
                    str_item = str_item.Replace(";", "','");
                }
            }
            return AddDetails(str_item, branchId, param.IsImport == true);
        }

        /// <summary>
        /// Fills a fresh detail table either from stock rows of the chosen branch or from the
        /// import item list. In both cases BalanceAmt starts at 0 and Memo starts empty.
        /// </summary>
        protected ObjResult AddDetails(string str_item, string branchId, bool IsImport)
        {
            DataTable dt = GetTable();
            var paramBranchId = branchId;
            var paramSheetType = "CA";
            if (IsImport != true)
            {
                EntityParams ep = new EntityParams();
                // str_item is inserted as it stands, so it must already be a parenthesised list
                // like the one OnGetDataById builds.
                string sql = " a.Id in " + str_item + "  and b.BranchId =" + SqlUtil.GetSQLValue(branchId);
                ep.SqlFilter = sql;               
                List<ItemStock> items = ItemStockBiz.Proxy.ListByParams(ep);
                for (int i = 0; i < items.Count; i++)
                {         
                    DataRow dr = dt.NewRow();
                    dr["ItemId"] = items[i].Id;
                    dr["Barcode"] = items[i].Barcode;
                    dr["ItemName"] = items[i].Name;
                    dr["UnitId"] = items[i].UnitId;
                    dr["UnitName"] = items[i].UnitName;
                    dr["Size"] = items[i].Size;
                    dr["OrginalPrice"] = items[i].CostPrice;
                    // ActualPrice starts at 0 here, so by the rule in OnValidate each such row
                    // needs BalanceAmt set before it can be saved.
                    dr["ActualPrice"] = 0;
                    dr["ActualQty"] = items[i].StockQty;
                    dr["BalanceAmt"] = 0;
                    dr["Memo"] = "";
                    dt.Rows.Add(dr);
                }
            }
            else
            {
                DataTable source = ItemBiz.Proxy.GetImportItemList(paramSheetType, Sess.User.ID, Sess.User.OperBranchId, paramBranchId, null, null, null, "0", 0,str_item, "");
                for (int i = 0; i < source.Rows.Count; i++)
                {
                    DataRow dr = dt.NewRow();
                    dr["ItemId"] = source.Rows[i]["Id"];
                    dr["Barcode"] = source.Rows[i]["Barcode"];
                    dr["ItemName"] = source.Rows[i]["Name"];
                    dr["UnitId"] = source.Rows[i]["UnitId"];
                    dr["UnitName"] = source.Rows[i]["UnitName"];
                    dr["Size"] = source.Rows[i]["Size"];
                    dr["OrginalPrice"] = source.Rows[i]["CostPrice"];
                    // Imported rows start with ActualPrice equal to CostPrice, so they pass
                    // OnValidate's balance check until the price is changed.
                    dr["ActualPrice"] = source.Rows[i]["CostPrice"];
                    dr["ActualQty"] = source.Rows[i]["StockQty"];
                    dr["BalanceAmt"] = 0;
                    dr["Memo"] = "";
                    dt.Rows.Add(dr);
                }
            }
            return new ObjResult()
            {
                Msg = "",
                  Data = dt
            };
        }
       
        /// <summary>
        /// Looks up items for the picker. One row comes back, since PageSize is 1.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string branchId = obj.Param.BranchId;
            // The SheetType, OperId, OperBranchId and BranchId parsed from this template are
            // replaced right after decoding. Only the paging fields keep the template values.
            string paramsXml = "<?xml version='1.0' encoding='utf-16'?><SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n                                   xmlns:xsd='http://www.w3.org/2001/XMLSchema'><SheetType>CA</SheetType><OperId>9001</OperId><OperBranchId>0000</OperBranchId><BranchId>0001</BranchId><CurrentPage>0</CurrentPage><PageSize>0</PageSize><TotalSize>0</TotalSize></SelectItemParams>";
            string fieldValue = obj.QueryParam.FieldValue;
            EntityParams ep = new EntityParams();
            ep.PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 };
            ep.SqlFilter = paramsXml;
            ep.FieldValue = fieldValue;
            SelectItemParams symbol = StrUtil.DecodeParams(ep.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            symbol.SheetType = "CA";
            symbol.OperId = Sess.User.ID;
            symbol.OperBranchId = Sess.User.OperBranchId;
            symbol.BranchId = BaseUtil.DecodeKeyAsStr(branchId);
            DataTable dt = ItemBiz.Proxy.GetItemIdBarcode(fieldValue, false, "", "");
            // Exactly one barcode match narrows the search to that barcode. Zero or several
            // matches fall back to the general "cb" search built from the typed value.
            if (dt.Rows.Count == 1)
            {
                symbol.SQL = string.Format(" and Item.Barcode = '{0}'", ZalvoRa.Core.BaseUtil.VarToStr(dt.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                symbol.SQL = Share.GetValueToSql(fieldValue, "cb");
            }
            return ItemBiz.Proxy.ListItemByProc(ep.PagerInfo, symbol);
        }

        /// <summary>
        /// Defines the detail columns without types, so each holds strings. The column names must
        /// match the keys AddDetails writes, including "OrginalPrice".
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable detailTable = new DataTable();
            detailTable.Columns.Add("FlowId");
            detailTable.Columns.Add("ItemId");
            detailTable.Columns.Add("Barcode");
            detailTable.Columns.Add("ItemName");
            detailTable.Columns.Add("UnitId");
            detailTable.Columns.Add("UnitName");
            detailTable.Columns.Add("Size");
            detailTable.Columns.Add("OrginalPrice");
            detailTable.Columns.Add("ActualPrice");
            detailTable.Columns.Add("ActualQty");
            detailTable.Columns.Add("BalanceAmt");
            detailTable.Columns.Add("Memo");
            return detailTable;
        }
    }
}
