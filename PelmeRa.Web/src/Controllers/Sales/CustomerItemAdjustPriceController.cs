/*
 * Serves the screens for customer item price adjustment sheets, which all carry type "CP". For the
 * sheet list, it builds the page's starting date range and turns the query fields into a SQL
 * filter. For saving, it stamps new sheets with the operator, date, branch and a generated sheet
 * number, validates the memo and hands approval to the business layer. For the detail grid, it
 * turns typed item codes into rows with the column set from GetTable. SetCellValue maps the price
 * flag to one of two values, and cb_InitializeDataSource looks up a single matching item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Mvc;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using ZalvoRa.Core;
using PelmeRa.Web.Models;
using GalvaVio.Web;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;


namespace PelmeRa.Web.Controllers.Sales
{
    /// <summary>
    /// 客户商品调价
    /// (gen:Controller)
    /// </summary>
    public class CustomerItemAdjustPriceController : SheetPageController<CustomerItemAdjustPrice>
    {
        /// <summary>
        /// 功能编码
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {
            return "0513";
        }


        #region 覆写基类方法
        /// <summary>
        /// 覆写-得到页面查询条件cookie
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage()
        {
            //日期
            string queryDaysBegin = user.SheetQueryDaysBegin;
            // Both bounds come straight from the current user's settings as strings and are
            // returned unparsed as the list page's initial values.
            string queryDaysEnd = user.SheetQueryDaysEnd;

            return new
            {
                QueryDaysBegin = queryDaysBegin,
                QueryDaysEnd = queryDaysEnd
            };

        }

        /// <summary>
        /// 覆写-单据记录列表SqlFilter
        /// </summary>
        /// <param name="obj">参数.不同单据各自定义参数，(注：obj不需要反序列化,框架内自动反序列化)</param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {
            //编码 或 名称
            string queryBillNo = obj.Id;
            //操作人
            string queryUserId = obj.OperName;
            //日期
            string queryDaysBegin = obj.OperDateFrom;
            string queryDaysEnd = obj.OperDateTo;
            //审核
            string queryApproveFlag = obj.ApproveFlag;
            // Unlike the other query values, the customer id is passed on without VarToStr
            // conversion.
            string queryCustomerId = obj.CustomerId;

            //sql
            string sql = "1 = 1";

            #region 条件
            //单据类型
            SqlUtil.AndQSame(ref sql, "a.Type", "CP");

            //编码 或 名称
            SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(queryBillNo));

            //操作员
            SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.DecodeKeyAsStr(queryUserId));

            //日期范围
            DateTime beginDate = string.IsNullOrEmpty(queryDaysBegin) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(queryDaysBegin);
            // Empty bounds fall back to 2000-01-01 and today plus ten years, so with both empty
            // the range covers every operation date from 2000 until ten years ahead.
            DateTime endDate = string.IsNullOrEmpty(queryDaysEnd) ? System.DateTime.Today.AddYears(10) : BaseUtil.VarToDate(queryDaysEnd);
            // Both dates are formatted as yyyy-MM-dd, so only the date part reaches the filter.
            SqlUtil.AndQSmallDate(ref sql, "a.OperDate", beginDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"));

            //审核标记
            SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(queryApproveFlag));

            SqlUtil.AndQSame(ref sql, "a.CustomerId", queryCustomerId);
            #endregion

            // The result is the "1 = 1" seed followed by whatever clauses the SqlUtil helpers
            // appended; the seed lets every helper add an AND clause the same way.
            return sql;
        }

        /// <summary>
        /// 覆写-初始化打开编辑页面
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override object OnLoadPage(CustomerItemAdjustPrice entity)
        {
            // Supplies the price flag dictionary entries for the edit page; the "1=1" filter puts
            // no restriction on them.
            return new
            {
                DTPriceFlag = EntityBiz<DictTableBiz, DictTable>.Proxy.GetDict("CustomerItemPrice_PriceFlag","1=1")
            }; 
        }

        /// <summary>
        /// 覆写-新增实体初始化
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(CustomerItemAdjustPrice entity)
        {
            entity.OperBranchId = Sess.User.OrganNo;
        }

        /// <summary>
        /// 覆写-数据验证
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(CustomerItemAdjustPrice entity)
        {
            ObjResult res = new ObjResult { Status = 0, Msg = "" };
            // The error text describes the limit as 100 characters or 50 Chinese characters.
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                res.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return res;
            }
            // Status 1 means the entity passed validation; status 0 with a message rejects it.
            res.Status = 1;
            return res;
        }

        /// <summary>
        /// 覆写-保存
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(CustomerItemAdjustPrice entity)
        {
            //生成编码
            if (entity.IsNewEntity)
            {
                // Only new sheets get operator, date, number and type; existing sheets keep the
                // values stored when they were first saved.
                entity.OperBranchId = Sess.User.OrganNo;
                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;
                entity.OperDate = System.DateTime.Now;
                // The sheet number is requested for type "CP" and the user's organisation, and
                // must be set before base.OnSaveEntity writes the entity.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("CP", Sess.User.OrganNo);
                entity.Type = "CP";
            }
            base.OnSaveEntity(entity);
        }

        /// <summary>
        /// 覆写-审核
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult res = new ObjResult();
            // Status 1 is set as soon as Approve returns, with no message.
            CustomerItemAdjustPriceBiz.Proxy.Approve(id, Sess.User.ID);
            res.Status = 1;
            return res;
        }


        #endregion

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            // The id value carries the whole item list string that GetItemBySheetType splits, not
            // a single sheet id.
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();

            return GetItemBySheetType(dt, sheetType, id, param);
        }

        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string strItem,dynamic param)
        {
            // The customer id is only used to look up each row's JZPrice.
            string customerId = param.CustomerId;
            EntityParams _p = new EntityParams();
            // Entries are separated by ';', so "A001;A002#690123$2" gives two entries.
            string[] arrItem = strItem.Split(';');
            for (int i = 0; i < arrItem.Length; i++)
            {
                //去除多次折扣
                string itemInfo = arrItem[i].LastIndexOf('$') > 0 ? arrItem[i].Substring(0, arrItem[i].LastIndexOf('$')) : arrItem[i].Trim();
                bool isBarcode = false;
                // A '#' splits an entry into item id and barcode, and both are matched, with
                // single quotes doubled in the filter.
                if (itemInfo.Contains("#"))
                {
                    string _barcode = itemInfo.Split('#')[1];
                    itemInfo = itemInfo.Split('#')[0];
                    _p.SqlFilter = "  a.Id = '" + itemInfo.Replace("'", "''") + "' and a.Barcode = '" + _barcode.Replace("'", "''") + "'";
                    isBarcode = true;
                }
                else
                {
                    _p.SqlFilter = "a.Id = '" + itemInfo.Replace("'", "''") + "'";
                }

                // Only the first matching item is used; an entry with no match adds no row.
                List<Item> items = ItemBiz.Proxy.ListByParams(_p);
                if (items.Count > 0)
                {
                    DataRow dr = dt.NewRow();
                    dr["ItemId"] = items[0].Id;
                    dr["Barcode"] = items[0].Barcode;
                    dr["ItemName"] = items[0].Name;
                    dr["UnitId"] = items[0].UnitId;
                    dr["UnitName"] = items[0].UnitName;
                    dr["Size"] = items[0].Size;
                    // Every new row starts as a plain price row ("0" / "价格") with zero discount.
                    dr["PriceFlag"] = 0;
                    dr["PriceFlagName"] = "价格";
                    dr["RetailPrice"] = items[0].RetailPrice;
                    // JZPrice is looked up per customer, item id and barcode, with null as the
                    // second argument.
                    dr["JZPrice"] = EntityBiz<CustomerBiz, Customer>.Proxy.GetJZPrice(customerId,null,items[0].Id,items[0].Barcode);
                    dr["Discount"] = 0;
                    dt.Rows.Add(dr);
                }

                // For id#barcode entries the same filter is reused against the barcode unit list
                // by renaming a.Id to a.ItemId, so one entry can add two rows: one from the item
                // and one from its barcode unit.
                if (isBarcode)
                {
                    _p.SqlFilter = _p.SqlFilter.Replace("a.Id", "a.ItemId");
                    List<ItemBarcodeUnit> barcodeUnits = ItemBarcodeUnitBiz.Proxy.ListByParams(_p);
                    if (barcodeUnits.Count > 0)
                    {
                        DataRow dr = dt.NewRow();
                        dr["ItemId"] = barcodeUnits[0].ItemId;
                        dr["Barcode"] = barcodeUnits[0].Barcode;
                        dr["ItemName"] = barcodeUnits[0].BarcodeName;
                        dr["UnitId"] = barcodeUnits[0].UnitId;
                        dr["UnitName"] = barcodeUnits[0].UnitName;
                        dr["Size"] = barcodeUnits[0].Size;
                        dr["PriceFlag"] = 0;
                        dr["PriceFlagName"] = "价格";
                        dr["RetailPrice"] = barcodeUnits[0].RetailPrice;
                        dr["JZPrice"] = EntityBiz<CustomerBiz, Customer>.Proxy.GetJZPrice(customerId, null, barcodeUnits[0].ItemId, barcodeUnits[0].Barcode);
                        dr["Discount"] = 0;
                        dt.Rows.Add(dr);
                    }
                }

            }

            // Rows come back in the order the entries were typed; Status is left at its default.
            return new ObjResult { Msg = "", Data = dt };
        }

        /// <summary>
        /// Maps a row's price flag to one of two states: "折扣" or "1" in the name column gives flag
        /// "1" with name "折扣", and any other value gives flag "0" with name "价格".
        /// </summary>
        protected override void SetCellValue(DataRow dr)
        {
            if (dr["PriceFlagName"].ToString() == "折扣" || dr["PriceFlagName"].ToString() == "1")
            {
                dr["PriceFlag"] = "1";
                dr["PriceFlagName"] = "折扣";
            }
            else
            {
                dr["PriceFlag"] = "0";
                dr["PriceFlagName"] = "价格";
            }
        }

        /// <summary>
        /// Builds an empty SelectItemParams for a "CP" sheet, asks for one record starting at page
        /// index 0, and narrows it by the value typed into the combo field.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string XMLString = @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

            EntityParams _p = new EntityParams();
            _p.PagerInfo = new ZalvoRa.Core.PagerInfo
            {
                ActiveIndex = 0,
                PageSize = 1,
            };
            _p.SqlFilter = XMLString;
            // Decoding the empty XML document is how a blank SelectItemParams instance is produced
            // here.
            SelectItemParams selectParam = StrUtil.DecodeParams(_p.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            selectParam.SheetType = "CP";
            selectParam.OperId = Sess.User.ID;
            selectParam.OperBranchId = Sess.User.OperBranchId;
            selectParam.BranchId = Sess.User.OperBranchId;
            string strItem = obj.QueryParam.FieldValue;
            //按条码查询 俗码
            DataTable dt1 = ItemBiz.Proxy.GetItemIdBarcode(strItem,false,"","");
            // Exactly one hit gives an exact barcode filter; zero or several hits fall back to the
            // filter built by Share.GetValueToSql with the "cb" mode.
            if (dt1.Rows.Count == 1)
            {
                selectParam.SQL = string.Format(" and Item.Barcode = '{0}'", dt1.Rows[0]["Barcode"].ToString().Replace("'", "''"));
            }
            else
            {
                selectParam.SQL = Share.GetValueToSql(strItem, "cb");
            }
            // A row flagged "1" overrides either filter above: the first such row fixes both item
            // id and barcode, and the supplier restriction is cleared.
            if (dt1.Rows.Count > 0)
            {
                var flaggedRows = dt1.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (flaggedRows.Count > 0)
                {
                    selectParam.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", flaggedRows[0]["Id"].ToString().Replace("'", "''"), flaggedRows[0]["Barcode"].ToString().Replace("'", "''"));
                    selectParam.SupplierId = null;
                }
            }
            return ItemBiz.Proxy.ListItemByProc(_p.PagerInfo, selectParam);
        }

        /// <summary>
        /// Column names must match the ones GetItemBySheetType writes and SetCellValue reads;
        /// PreferentialPrice and Memo are never filled in this controller.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable dt = new DataTable
            {
                Columns = { "ItemId", "Barcode", "ItemName", "UnitId", "UnitName", "Size", "PriceFlag", "PriceFlagName", "JZPrice", "RetailPrice", "Discount", "PreferentialPrice", "Memo" }
            };
            return dt;
        }
    }
}
