/*
 * Serves a batch item-editing page. It searches items with a filter built from query parameters,
 * deletes items, or writes one chosen property to many items at once, and it imports a spreadsheet
 * or text file of item keys for preview and confirmation. DeleteCommit and DoSave call GetListData
 * again when the whole search result is selected, and turn the returned items into the id list
 * they act on. The import spans two requests that share the user session. DoBatchImport reads the
 * file, resolves each line to item rows, renders an HTML preview, and stores the entries, error
 * rows and per-row statuses. Import then applies the user's picks for ambiguous rows, drops rows
 * marked not existing or not shown, and returns the remaining keys joined by semicolons.
 * DoBatchImport fills the column list EditColList1 from the request before any header or padding
 * cell is built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using ICSharpCode.SharpZipLib.Zip;
using BelneFen;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.ExcelTool;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// Web API builds a new controller instance for each request, so instance fields such as
    /// EditColList1, ErrorItem and _entryStatusDict hold only one request's work. Anything that
    /// must last from preview to import goes through SessionExt keys.
    /// </summary>
    public class BatchModifyItemController : BasePageController
    {
        /// <summary>
        /// Field separator handed to the Excel reader together with the substitute character. The
        /// preview and merge code later split every entry on a literal comma, so this value and
        /// those splits must stay in step.
        /// </summary>
        public const char PROPERTY_SPLIT_CHAR = ',';
        public const char PROPERTY_SPLIT_CHAR_SUBSTITUTE = '`';

        /// <summary>
        /// Supplies the base page controller with this page's fixed function code.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0135";
        }
        /// <summary>
        /// Filled only by DoBatchImport from the editCols form value. RetrieveTitleRow and
        /// RetrieveEmptyCols read it without a null check, so it must be set before either runs.
        /// </summary>
        public List<EditCols> EditColList1 { set; get; }

        #region 商品管理列表页邮件事件

        /// <summary>
        /// Doubles every single quote so the value can sit inside a single-quoted SQL literal; for
        /// example O'Neil becomes O''Neil. A null input comes back as null, which AppendFormat
        /// writes as nothing.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds a raw SQL filter from the query parameters, lets ItemBiz run the paged query, and
        /// for some user types replaces each item's purchase price. DeleteCommit and DoSave also
        /// call this to expand a "select all" request into item ids, so a change to the filter
        /// changes which items those two act on.
        /// </summary>
        [HttpPost]
        public PagedList<Item> GetListData(QueryRequestModel model)
        {
            var paramModel = model.QueryParam;

            // Starting with the always-true " 1=1 " lets every optional condition below be
            // appended with a leading " and " without tracking whether it is the first one.
            StringBuilder sqlWhere = new StringBuilder(" 1=1 ");

            #region 查询条件处理

            //供应商
            if (!string.IsNullOrEmpty(paramModel.SupplierId))
            {
                sqlWhere.AppendFormat(" and SupplierId = '{0}' ", SqlText(paramModel.SupplierId));
            }
            //商品类别
            if (!string.IsNullOrEmpty(paramModel.ItemClsId))
            {
                // Prefix match on the category id, so a value of 01 also matches 0102 and 010203.
                sqlWhere.AppendFormat(" and ItemClsId like '{0}%' ", SqlText(paramModel.ItemClsId));
            }
            //商品品牌
            if (!string.IsNullOrEmpty(paramModel.ItemBrandId))
            {
                sqlWhere.AppendFormat(" and ItemBrandId='{0}' ", SqlText(paramModel.ItemBrandId));
            }
            //录入日期
            if (!string.IsNullOrEmpty(paramModel.OperDateFrom) && !string.IsNullOrEmpty(paramModel.OperDateTo))
            {
                sqlWhere.AppendFormat(" and a.OperDate between '{0}' and '{1}' ", SqlText(paramModel.OperDateFrom), SqlText(paramModel.OperDateTo + " 23:59:00"));
            }
            else if (!string.IsNullOrEmpty(paramModel.OperDateFrom))
            {
                sqlWhere.AppendFormat(" and a.OperDate > '{0}'", SqlText(paramModel.OperDateFrom));
            }
            else if (!string.IsNullOrEmpty(paramModel.OperDateTo))
            {
                sqlWhere.AppendFormat(" and a.OperDate < '{0}'", SqlText(paramModel.OperDateTo + " 23:59:00"));
            }

            //商品名称
            if (!string.IsNullOrEmpty(paramModel.ItemName))
            {
                sqlWhere.AppendFormat(" and a.Name like '%{0}%' ", SqlText(paramModel.ItemName));
            }
            //小名称
            if (!string.IsNullOrEmpty(paramModel.SubItemName))
            {
                sqlWhere.AppendFormat(" and a.SubName like '%{0}%' ", SqlText(paramModel.SubItemName));
            }

            //单位
            if (!string.IsNullOrEmpty(paramModel.UnitId))
            {
                sqlWhere.AppendFormat(" and a.UnitId = '{0}' ", SqlText(paramModel.UnitId));
            }

            //备注
            if (!string.IsNullOrEmpty(paramModel.Memo))
            {
                sqlWhere.AppendFormat(" and a.Memo like '%{0}%' ", SqlText(paramModel.Memo));
            }

            //计价方式
            if (!string.IsNullOrEmpty(paramModel.ValuationFlag))
            {
                sqlWhere.AppendFormat(" and a.ValuationFlag = '{0}' ", SqlText(paramModel.ValuationFlag));
            }

            //结算方式
            if (!string.IsNullOrEmpty(paramModel.SellWay))
            {
                sqlWhere.AppendFormat(" and a.SellWay = '{0}' ", SqlText(paramModel.SellWay));
            }

            //利润率
            if (!string.IsNullOrEmpty(paramModel.Operator)
                && !string.IsNullOrEmpty(paramModel.ProfitRate))
            {
                string opeator;
                switch (paramModel.Operator)
                {
                    case "0":
                        opeator = "=";
                        break;
                    case "1":
                        opeator = "<>";
                        break;
                    case "2":
                        opeator = ">";
                        break;
                    case "3":
                        opeator = ">=";
                        break;
                    case "4":
                        opeator = "<";
                        break;
                    case "5":
                        opeator = "<=";
                        break;
                    default:
                        opeator = "=";
                        break;
                }
                // The profit rate is (RetailPrice - PurchasePrice) / RetailPrice, or 0 when the
                // retail price is 0, cast to decimal(18,4). For example, retail 10 and purchase 8
                // give 0.2, which matches code "2" with rate "0.15". The rate is printed with the
                // invariant culture so the decimal mark is always a dot in the SQL.
                sqlWhere.AppendFormat(" and convert(decimal(18, 4), (CASE WHEN a.RetailPrice = 0 THEN 0 else (a.RetailPrice-a.PurchasePrice)/a.RetailPrice END))  " + opeator + BaseUtil.VarToFloat(paramModel.ProfitRate).ToString(CultureInfo.InvariantCulture));

            }
            // Both fixed conditions apply to every search, so items with a non-empty ParentId or a
            // ComboFlag other than '0' never appear in this list or in any select-all id list
            // built from it.
            sqlWhere.AppendFormat(" and isnull(a.ParentId,'') = '' ");
            sqlWhere.AppendFormat(" and a.ComboFlag ='0' ");

            #endregion

            EntityParams eParams = new EntityParams();
            // The request's page number is reduced by one before it reaches the pager, so page 1
            // from the client becomes index 0.
            eParams.PagerInfo = new PagerInfo()
            {
                ActiveIndex = model.ActiveIndex - 1,
                PageSize = model.PageSize
            };
            eParams.SqlFilter = sqlWhere.ToString();

            // Sort text is passed through only when it holds nothing but word characters, dots,
            // square brackets, whitespace and commas. "a.Name desc, a.Id" is accepted, while
            // anything with a quote or semicolon is dropped and ListByParams keeps its default
            // order.
            string orderBy = paramModel.OrderBy ?? "";
            if (!string.IsNullOrEmpty(orderBy) && Regex.IsMatch(orderBy, @"^[\w\.\[\]\s,]+$"))
            {
                eParams.OrderBy = orderBy;
            }


            List<Item> itemList = ItemBiz.Proxy.ListByParams(eParams);


            // Only for users whose Property is "8" or "6" and who do not have HideCostPriceFlag
            // set. Each item on the page is then priced through one ItemByProc call, and a null
            // result sets PurchasePrice to 0.
            if (Sess.User.Property == "8" || Sess.User.Property == "6")
            {
                if (!Sess.User.HideCostPriceFlag)
                {
                    foreach (var item in itemList)
                    {
                        string itemId = item.Id;
                        string err;
                        ItemProc itemProc = ItemBiz.Proxy.ItemByProc("IT", Sess.User.ID, Sess.User.OperBranchId, Sess.User.OperDCBranchId, Sess.User.OperBranchId, null, null, itemId, "0", 0, out err, "", "");
                        item.PurchasePrice = itemProc == null ? 0 : itemProc.ActualPrice;
                    }
                }
            }

            // The total is read from the pager after ListByParams has run, since that call is what
            // fills in the record count.
            return new PagedList<Item>
            {
                DataList = itemList,
                TotalCount = eParams.PagerInfo.GetRecordCount()
            };
        }       

        /// <summary>
        /// In select-all mode the ids come from GetListData with the saved request, so they cover
        /// only the page that request describes (its ActiveIndex and PageSize). When the search
        /// finds nothing, the method returns early with Status 0 and a message.
        /// </summary>
        [HttpPost]
        public ObjResult DeleteCommit(SaveModel model)
        {
            var result = new ObjResult { Status = 0, Msg = "" };

            //是否全部查询结果的商品，需要重新查询商品数据并组合出item id list。
            if (model.SelectAll)
            {
                var searchResult = this.GetListData(model.RequestModel);
                if (searchResult != null && searchResult.DataList != null)
                {
                    var items = searchResult.DataList as List<Item>;
                    if (items == null || items.Count == 0)
                    {
                        result.Msg = "没有符合查询条件的商品。";
                        return result;
                    }
                    model.ItemIdList = items.Select(o => BaseUtil.VarToStr(o.Id)).ToList();
                }
            }

            // Checks every item first and gathers their messages; deletion starts only if no check
            // left a message. One item that fails CheckDelete therefore stops the whole batch, and
            // Status stays 0 with the combined messages.
            foreach (string itemId in model.ItemIdList)
            {
                string errMsg = "";
                if (!PelmeRa.Bll.ItemBiz.Proxy.CheckDelete(itemId, out errMsg))
                {
                    result.Msg += errMsg;
                }
            }
            if (string.IsNullOrEmpty(result.Msg))
            {
                result.Status = 1;
                foreach (string itemId in model.ItemIdList)
                {
                    PelmeRa.Bll.ItemBiz.Proxy.Delete(itemId);
                }
                result.Msg = "删除成功！";
            }


            return result;
        }

        /// <summary>
        /// Resolves the id list the same way DeleteCommit does, validates the chosen property, and
        /// computes one new value in the switch. It then writes that value to all ids with a single
        /// UpdatePropertyByIds call and logs the change. Every validation failure returns Status 0
        /// with a message, and nothing is written.
        /// </summary>
        [HttpPost]
        public ObjResult DoSave(SaveModel model)
        {
            var result = new ObjResult { Status = 0, Msg = "" };



            //是否全部查询结果的商品，需要重新查询商品数据并组合出item id list。
            if (model.SelectAll)
            {
                var searchResult = this.GetListData(model.RequestModel);
                if (searchResult != null && searchResult.DataList != null)
                {
                    var items = searchResult.DataList as List<Item>;
                    if (items == null || items.Count == 0)
                    {
                        result.Msg = "没有符合查询条件的商品。";
                        return result;
                    }
                    model.ItemIdList = items.Select(o => BaseUtil.VarToStr(o.Id)).ToList();
                }
            }

            // These checks run after select-all expansion, so an empty search result has already
            // returned its own message by this point.
            if (string.IsNullOrEmpty(model.ItemProperty))
            {
                result.Msg = "请选择要修改的属性。";
                return result;
            }

            if (model.ItemIdList == null || model.ItemIdList.Count == 0)
            {
                result.Msg = "请勾选要修改的商品。";
                return result;
            }

            object newValue;
            switch (model.ItemProperty)
            {
                // Handled apart from the generic update. The code is rebuilt from each item's name
                // with GetChineseSpell and cut to its first 10 characters, for example a
                // 14-character spelling keeps characters 1 to 10. Only items whose code actually
                // changes go to Update2. This branch returns directly, so it writes no SysLog
                // entry.
                case "ReCreateMnemonicCode":
                    {
                        List<Item> items = new List<Item>();
                        foreach (string itemId in model.ItemIdList)
                        {
                            Item item = ItemBiz.Proxy.Load(itemId);
                            string mnemonicCode = ChineseConvertor.GetChineseSpell(item.Name);
                            if (mnemonicCode.Length > 10)
                            {
                                mnemonicCode = mnemonicCode.Substring(0, 10);
                            }
                            if (item.MnemonicCode != mnemonicCode)
                            {
                                item.MnemonicCode = mnemonicCode;
                                items.Add(item);
                            }
                        }
                        if (items.Count > 0)
                        {
                            PelmeRa.Bll.ItemBiz.Proxy.Update2(items);
                            // Above 50 changed items the success message tells the user that
                            // stores must sync items by hand; the generic update path uses the
                            // same limit.
                            if (items.Count > 50)
                            {
                                result.Msg = "商品助记码修改成功！由于修改商品数过多，请通知门店手动同步商品！";
                                result.Status = 1;
                            }
                            else
                            {
                                result.Msg = "商品助记码修改成功！";
                                result.Status = 1;
                            }
                        }
                        else
                        {
                            result.Msg = "选择的商品不需要修改助记码。";
                        }

                        return result;

                    }
                // The sales check applies only to items whose current flag differs from the
                // requested one ("1" means true). The first such item with sales data stops the
                // request.
                case "ServesItemFlag":
                    if (string.IsNullOrWhiteSpace(model.ServesItemFlag))
                    {
                        result.Msg = "请选择是否是服务类商品。";
                        return result;
                    }
                    newValue = model.ServesItemFlag;

                    foreach (var itemId in model.ItemIdList)
                    {
                        var item = ItemBiz.Proxy.Load(itemId);
                        if (item.ServesItemFlag != (model.ServesItemFlag == "1"))
                        {
                            if (PelmeRa.Bll.ItemBiz.Proxy.IsExistsSales(itemId))
                            {
                                result.Msg = "商品[" + itemId + "]已经产生销售数据，不能修改服务类商品标识。";
                                return result;
                            }
                        }
                    }
                    break;

                case "UnitId":
                    if (string.IsNullOrWhiteSpace(model.Unit))
                    {
                        result.Msg = "请选择商品单位。";
                        return result;
                    }
                    newValue = model.Unit;
                    break;

                case "IntegralFlag":
                    if (string.IsNullOrWhiteSpace(model.IntegralFlag))
                    {
                        result.Msg = "请选择是否允许积分。";
                        return result;
                    }
                    newValue = model.IntegralFlag;
                    break;

                case "POSPresentFlag":
                    if (string.IsNullOrWhiteSpace(model.POSPresentFlag))
                    {
                        result.Msg = "请选择是否允许前台赠送。";
                        return result;
                    }
                    newValue = model.POSPresentFlag;
                    break;

                // Status "2" is checked in two passes. The first pass rejects the request if any
                // item is a bulk-item component (IsBulkItem with 2) or has a stock total that
                // fails the Dequal zero test at 4 decimals. Only after every item passes does the
                // second pass remove combine relations. This order means a rejected batch leaves
                // all combine data untouched.
                case "ItemStatus":
                    if (string.IsNullOrWhiteSpace(model.ItemStatus))
                    {
                        result.Msg = "请选择商品状态。";
                        return result;
                    }
                    newValue = model.ItemStatus;
                    foreach (string itemId in model.ItemIdList)
                    {
                        if (newValue.ToString() == "2")
                        {
                            if (BulkItemBiz.Proxy.IsBulkItem(itemId, 2))
                            {
                                result.Msg = "商品[" + itemId + "]是散装商品的成分商品，请从散装商品成分单中删除后再淘汰。";
                                return result;
                            }
                            if (!BaseUtil.Dequal(BaseUtil.VarToFloat(ItemBiz.Proxy.ItemIdStockQtys(itemId)), 0, 4))
                            {
                                result.Msg = "请将该商品[" + itemId + "]库存处理完后，再进行淘汰。";
                                return result;
                            }
                        }

                    }

                    foreach (string itemId in model.ItemIdList)
                    {
                        if (newValue.ToString() == "2")
                        {
                            // These combine deletions run before the status update itself.
                            DeleteItemCombineInfo(itemId);
                        }
                    }
                    break;

                case "POSDiscountFlag":
                    if (string.IsNullOrWhiteSpace(model.POSDiscountFlag))
                    {
                        result.Msg = "请选择是否允许前台折扣。";
                        return result;
                    }
                    newValue = model.POSDiscountFlag;
                    break;

                case "POSBargainingFlag":
                    if (string.IsNullOrWhiteSpace(model.POSBargainingFlag))
                    {
                        result.Msg = "请选择是否允许前台议价。";
                        return result;
                    }
                    newValue = BaseUtil.VarToStr(model.POSBargainingFlag);
                    break;

                case "DisplayObsoleteFlag":
                    if (string.IsNullOrWhiteSpace(model.DisplayObsoleteFlag))
                    {
                        result.Msg = "请选择是否允许显示商品。";
                        return result;
                    }
                    // DisplayObsoleteFlag and ClearoutFlag are stored as booleans, so
                    // newValue.ToString() yields "True" or "False" and always passes the final
                    // empty check.
                    newValue = model.DisplayObsoleteFlag == "1";
                    break;

                case "RetailSetPriceFlag":
                    if (string.IsNullOrWhiteSpace(model.RetailSetPriceFlag))
                    {
                        result.Msg = "请选择是否允许前台定价。";
                        return result;
                    }
                    newValue = model.RetailSetPriceFlag;
                    break;
                case "POSSwapFlag":
                    if (string.IsNullOrWhiteSpace(model.POSSwapFlag))
                    {
                        result.Msg = "请选择是否允许前台退换货。";
                        return result;
                    }
                    newValue = BaseUtil.VarToStr(model.POSSwapFlag);
                    break;

                case "ItemClsId":
                    if (string.IsNullOrWhiteSpace(model.ItemCls))
                    {
                        result.Msg = "请选择商品类别。";
                        return result;
                    }
                    // Category and brand keys are both passed through BaseUtil.DecodeKeyAsStr
                    // before the update uses them.
                    newValue = BaseUtil.DecodeKeyAsStr(model.ItemCls);
                    break;

                // Each item is judged by its current SellWay, and an item already on the target
                // supplier is skipped. For "B", a change is allowed if the item has no last sale
                // date, or if the old supplier's last pay date is on or after it. For "A", it is
                // allowed when the new supplier is neither "B" nor "C", and otherwise only with
                // zero summed stock. For "C", it is blocked only when the new supplier is "A" or
                // "B" and the item has stock flow. Any other SellWay goes through unchecked.
                case "SupplierId":
                    if (string.IsNullOrWhiteSpace(model.SupplierId))
                    {
                        result.Msg = "请选择商品主供应商。";
                        return result;
                    }
                    newValue = model.SupplierId;

                    foreach (string itemId in model.ItemIdList)
                    {
                        Item item = ItemBiz.Proxy.Load(itemId);
                        Supplier newSupplier = SupplierBiz.Proxy.Load(newValue.ToString());

                        if (item.SupplierId == newValue.ToString())
                        {
                            continue;
                        }

                        string lastSaleDate = ItemBiz.Proxy.GetItemLastSaleDate(itemId);
                        if (item.SellWay == "B") //联营模式
                        {
                            string lastPayDate = ItemBiz.Proxy.GetAlliedSupplierLastPayDate(item.SupplierId);
                            // A blank last pay date with a non-blank last sale date falls into the
                            // rejecting branch.
                            if (string.IsNullOrWhiteSpace(lastSaleDate)
                                || (!string.IsNullOrWhiteSpace(lastPayDate) && BaseUtil.VarToDate(lastPayDate) >= BaseUtil.VarToDate(lastSaleDate)))
                            {
                                continue;
                            }
                            else
                            {
                                result.Msg = "商品[" + itemId + "]存在未结算的账款，不允许切换供应商。";
                                return result;
                            }
                        }
                        else if (item.SellWay == "A") //统销模式
                        {
                            if (newSupplier.SellWay != "B" && newSupplier.SellWay != "C")
                            {
                                continue;
                            }

                            var stockQty = (double)0;
                            // StockQty is summed over every row the query returns. Rows of 3 and
                            // -3, for example, total 0 and allow the change.
                            var ds = ItemBiz.Proxy.GetItemStockQty(string.Format(" AND Item.Id = {0} ", SqlUtil.GetSQLValue(itemId)));
                            if (ds != null && ds.Rows.Count > 0)
                            {
                                stockQty = ds.AsEnumerable().Sum(dr => BaseUtil.VarToFloat(dr["StockQty"]));
                            }

                            if (BaseUtil.Dequal(stockQty, 0, 4))
                            {
                                continue;
                            }
                            else
                            {
                                // The quantity is shown with the user's quantity precision, so
                                // precision 2 prints 12.5 as 12.50.
                                result.Msg = "商品[" + itemId + "]库存为" + stockQty.ToString(string.Format("f{0}", Sess.User.SystemQuantityPrecision)) + "，不允许切换供应商。";
                                return result;
                            }
                        }
                        else if (item.SellWay == "C") //代销模式
                        {
                            if (newSupplier.SellWay == "B" || newSupplier.SellWay == "A") //切换的供应商不是代销模式
                            {
                                if (!ItemBiz.Proxy.IsExistItemIdInStockFlow(item.Id)) //且商品没有出入库流
                                {
                                    continue; //允许切换供应商
                                }
                                else //否则不允许切换供应商
                                {
                                    result.Msg = "代销商品[" + item.Id + "]已产生出入库流水，不允许切换供应商。";
                                    return result;
                                }
                            }
                        }
                    }

                    break;

                // The trimmed text is parsed with Single.Parse under the current culture, and
                // non-numeric input makes it throw. The value must lie in 0 to 1 inclusive, so
                // 0.13 passes and 13 fails. The untrimmed original string is what gets stored.
                case "PurchaseTaxRate":
                    if (string.IsNullOrWhiteSpace(model.PurchaseTaxRate))
                    {
                        result.Msg = "请输入进项税率。";
                        return result;
                    }

                    float purchaseTaxRate = Single.Parse(model.PurchaseTaxRate.Trim());
                    if (purchaseTaxRate > 1 || purchaseTaxRate < 0)
                    {
                        result.Msg = "进项税率必须在0-1范围内。";
                        return result;
                    }
                    newValue = model.PurchaseTaxRate;
                    break;

                case "ItemBrandId":
                    if (string.IsNullOrWhiteSpace(model.ItemBrand))
                    {
                        result.Msg = "请选择商品品牌。";
                        return result;
                    }
                    newValue = BaseUtil.DecodeKeyAsStr(model.ItemBrand);
                    break;

                // Digits only: "12" passes, while "-1" and "1.5" are rejected. The empty case has
                // already been caught by the whitespace check above.
                case "DisPreDays":
                    if (string.IsNullOrWhiteSpace(model.DisPreDays))
                    {
                        result.Msg = "请输入失效预警天数。";
                        return result;
                    }
                    if (!Regex.IsMatch(model.DisPreDays, @"^\d*$"))
                    {
                        result.Msg = "请输入有效的失效预警天数。";
                        return result;
                    }
                    newValue = model.DisPreDays;
                    break;

                case "PickUpType":
                    if (string.IsNullOrWhiteSpace(model.PickUpType))
                    {
                        result.Msg = "请选择提货方式。";
                        return result;
                    }
                    newValue = BaseUtil.VarToStr(model.PickUpType);
                    break;

                // The three unit factors are converted with VarToFloat and are not range-checked.
                case "PurchaseUnitFactor":
                    if (string.IsNullOrWhiteSpace(model.PurchaseUnitFactor))
                    {
                        result.Msg = "请输入采购规格。";
                        return result;
                    }
                    newValue = BaseUtil.VarToFloat(model.PurchaseUnitFactor);
                    break;

                case "SalesUnitFactor":
                    if (string.IsNullOrWhiteSpace(model.SalesUnitFactor))
                    {
                        result.Msg = "请输入批发规格。";
                        return result;
                    }
                    newValue = BaseUtil.VarToFloat(model.SalesUnitFactor);
                    break;

                case "DeliveryUnitFactor":
                    if (string.IsNullOrWhiteSpace(model.DeliveryUnitFactor))
                    {
                        result.Msg = "请输入配送规格。";
                        return result;
                    }
                    newValue = BaseUtil.VarToFloat(model.DeliveryUnitFactor);
                    break;

                case "ShelfLife":
                    if (string.IsNullOrWhiteSpace(model.ShelfLife))
                    {
                        result.Msg = "请输入保质天数。";
                        return result;
                    }
                    if (!Regex.IsMatch(model.ShelfLife, @"^\d*$"))
                    {
                        result.Msg = "请输入有效的保质天数。";
                        return result;
                    }
                    newValue = model.ShelfLife;
                    break;

                case "SalesTaxRate":
                    if (string.IsNullOrWhiteSpace(model.SalesTaxRate))
                    {
                        result.Msg = "请输入销项税率。";
                        return result;
                    }

                    float saleTaxRate = Single.Parse(model.SalesTaxRate.Trim());
                    if (saleTaxRate > 1 || saleTaxRate < 0)
                    {
                        result.Msg = "销项税率必须在0-1范围内。";
                        return result;
                    }
                    newValue = model.SalesTaxRate;
                    break;

                case "PurchaseUnit":
                    if (string.IsNullOrWhiteSpace(model.PurchaseUnit))
                    {
                        result.Msg = "请选择采购单位。";
                        return result;
                    }
                    newValue = model.PurchaseUnit;
                    break;

                case "SalesUnit":
                    if (string.IsNullOrWhiteSpace(model.SalesUnit))
                    {
                        result.Msg = "请选择批发单位。";
                        return result;
                    }
                    newValue = model.SalesUnit;
                    break;

                case "DeliveryUnit":
                    if (string.IsNullOrWhiteSpace(model.DeliveryUnit))
                    {
                        result.Msg = "请选择配送单位。";
                        return result;
                    }
                    newValue = model.DeliveryUnit;
                    break;

                case "ClearoutFlag":
                    if (string.IsNullOrWhiteSpace(model.ClearoutFlag))
                    {
                        result.Msg = "请选择是否为出清商品。";
                        return result;
                    }
                    newValue = model.ClearoutFlag == "1";
                    break;

                case "CardPaymentFlag":
                    if (string.IsNullOrWhiteSpace(model.CardPaymentFlag))
                    {
                        result.Msg = "请选择是否允许储值卡支付。";
                        return result;
                    }
                    newValue = model.CardPaymentFlag;
                    break;

                case "ProductPlace":
                    if (string.IsNullOrWhiteSpace(model.ProductPlace))
                    {
                        result.Msg = "请输入产地。";
                        return result;
                    }
                    newValue = model.ProductPlace;
                    break;

                case "AllowPromotionFlag":
                    if (string.IsNullOrWhiteSpace(model.AllowPromotionFlag))
                    {
                        result.Msg = "请选择是否允许参与促销。";
                        return result;
                    }
                    newValue = BaseUtil.VarToStr(model.AllowPromotionFlag);
                    break;

                // Membership is checked before the value. Every item that loads must have SellWay
                // "B", and items that fail to load are skipped by the null test.
                case "PoolRate":

                    foreach (string itemId in model.ItemIdList)
                    {
                        Item item = ItemBiz.Proxy.Load(itemId);
                        if (item != null && item.SellWay != "B")
                        {
                            result.Msg = "商品[" + itemId + "]不是联营商品，不能设置联营扣点。";
                            return result;
                        }
                    }
                    if (string.IsNullOrWhiteSpace(model.PoolRate))
                    {
                        result.Msg = "请输入联营扣点。";
                        return result;
                    }
                    newValue = BaseUtil.VarToStr(model.PoolRate);
                    break;

                default:
                    result.Msg = "无法识别的属性。";
                    return result;
            }

            // The last guard, shared by every branch that breaks out of the switch.
            if (newValue.ToString() == string.Empty)
            {
                result.Msg = "修改值不能为空。";
                return result;
            }
            // Each id goes through SqlUtil.GetSQLValue; the results are joined with commas and
            // wrapped in parentheses. The same text is reused in the log description.
            var itemIds = "(" + string.Join(",", model.ItemIdList.Select(SqlUtil.GetSQLValue)) + ")";

            if (PelmeRa.Bll.ItemBiz.Proxy.UpdatePropertyByIds(itemIds, model.ItemProperty, newValue))
            {
                if (model.ItemIdList.Count > 50)
                {
                    result.Msg = "保存成功！由于修改商品数过多，请通知门店手动同步商品！";
                    result.Status = 1;
                }
                else
                {
                    result.Msg = "保存成功！";
                    result.Status = 1;
                }

                // A log row is written only after a successful update. Missing user fields are
                // written as the literal text "null", and the description records the id list, the
                // property name and the new value.
                SysLog log = new SysLog();
                log.OperId = Sess.User.ID == null ? "null" : Sess.User.ID;
                log.OperName = Sess.User.Name == null ? "null" : Sess.User.Name;
                log.LoginIp = Sess.User.LoginIP == null ? "null" : Sess.User.LoginIP;
                log.BranchId = Sess.User.OrganNo == null ? "null" : Sess.User.OrganNo;
                log.LogType = "0";
                log.FuncName = "批量修改商品档案";
                log.OperDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                string itemids = "修改商品" + itemIds + "，" + model.ItemProperty + "改为" + (newValue == null ? null : "" + newValue);
                log.Description = itemids;
                SysLogBiz.Proxy.Insert(log);


                return result;
            }
            else
            {
                result.Msg = "保存失败！";
                return result;
            }
        }

        [HttpPost]
        public object OnLoadPage()
        {
            // Pick-up types come from LoadPickUpType for the quoted codes '1' and '2'. When that
            // query returns no rows, the list falls back to the dictionary entries from
            // ListPickUpType, and both sources are mapped to the same OptionId and OptionName
            // shape under key p1.
            var dt = ItemBiz.Proxy.LoadPickUpType("'1','2'");
            List<DictTable> pickUpTypes;
            if (dt != null && dt.Rows.Count > 0)
            {
                pickUpTypes = dt.AsEnumerable().Select(a => new DictTable
                {
                    OptionId = a.Field<string>("PickUpType"),
                    OptionName = a.Field<string>("Name")
                }).ToList();
            }
            else//没有则查找字典项之中的数据
            {
                pickUpTypes = PelmeRa.Bll.DataBiz<PelmeRa.Bll.DictBiz>.Proxy.ListPickUpType().
                     Select(a => new DictTable
                     {
                         OptionId = a.Id,
                         OptionName = a.Name
                     }).ToList();
            }
            return new { p1 = pickUpTypes };
        }

        /// <summary>
        /// Stops at the first item that has combine rows and returns Status 0 with a prompt; Status
        /// 1 means none of the items has any. The ItemStatus branch of DoSave removes the same
        /// relations through DeleteItemCombineInfo.
        /// </summary>
        [HttpPost]
        public ObjResult CheckItemCombine(List<string> itemIdList)
        {
            var result = new ObjResult { Status = 0, Msg = "" };
            foreach (var itemId in itemIdList)
            {
                DataTable dt = ItemBiz.Proxy.IsInItemCombineExist(itemId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    result.Msg = "有组合拆分关系，不能淘汰，是否删除组合拆分关系？";
                    return result;
                }
            }
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// An item can appear in several rows of one combine. Taking the distinct CombineId values
        /// with DataView.ToTable(true, ...) deletes each combine once.
        /// </summary>
        private void DeleteItemCombineInfo(string itemId)
        {
            DataTable dt = ItemBiz.Proxy.IsInItemCombineExist(itemId);
            if (dt != null && dt.Rows.Count > 0)
            {
                DataView dataView = new DataView(dt);
                DataTable table = dataView.ToTable(true, "CombineId");
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        ItemCombineBiz.Proxy.Delete(Convert.ToString(row["CombineId"]));
                    }
                }
            }
        }



        #endregion

        #region 信息导入
        /// <summary>
        /// Status of each preview row, keyed by the row's zero-based index in the uploaded entry
        /// list. It is created on first use within the request and copied into the session by
        /// PreviewUploadedFile.
        /// </summary>
        private Dictionary<int, ItemEntryStatus> _entryStatusDict;

        /// <summary>
        /// 存储每一行条目的处理状态。
        /// </summary>
        private Dictionary<int, ItemEntryStatus> EntryStatusDict
        {
            get
            {
                if (_entryStatusDict == null)
                {
                    _entryStatusDict = new Dictionary<int, ItemEntryStatus>();
                }

                return _entryStatusDict;
            }
        }
        /// <summary>
        /// 取得当前用户会话中已经处理过的行状态数据。
        /// </summary>
        private Dictionary<int, ItemEntryStatus> EntryStatusDictFromSess
        {
            get
            {
                var status = this.SessionExt().Get<Dictionary<int, ItemEntryStatus>>("BatchImportItemStatus");

                return status ?? new Dictionary<int, ItemEntryStatus>();
            }
            set
            {
                this.SessionExt().Set("BatchImportItemStatus", value);
            }
        }
        /// <summary>
        /// Set by MergeEntryList when it removes rows, and cleared by the UploadedEntryPkList
        /// getter when it rebuilds its copy.
        /// </summary>
        private bool needRefreshEntryPkList;
        public bool NeedRefreshEntryPkList
        {
            get
            {
                return needRefreshEntryPkList;
            }
            private set
            {
                needRefreshEntryPkList = value;
            }
        }


        /// <summary>
        /// Removes the import keys from the session. The return value reflects only the last
        /// removal, the ErrorItem key.
        /// </summary>
        [HttpGet]
        public bool ClearSession()
        {
            this.SessionExt().RemoveSession("BatchImportEntryList");
            this.SessionExt().RemoveSession("BatchImportEntryPkList");
            this.SessionExt().RemoveSession("BatchImportItemStatus");
            this.SessionExt().RemoveSession("EditColList");
            return this.SessionExt().RemoveSession("ErrorItem");
        }

        /// <summary>
        /// Rebuilt by every preview. RetrieveRowIndicator adds a row for each not-found or
        /// ambiguous entry, and PreviewUploadedFile reads those rows back to build the error list.
        /// </summary>
        private DataTable ErrorItem = null;
        private DataTable CheckRepeat = null;
        private StringBuilder duplicateStringBuilder;

        /// <summary>
        /// 验证上传的文件合法性
        /// </summary>
        /// <param name="files">当前请求中上传的文件</param>
        /// <param name="fileExtension">传出参数，提交上来的文件的扩展名</param>
        /// <returns>验证失败返回错误信息；成功返回空字符串</returns>
        private string ValidateFile(HttpFileCollection files, ref string fileExtension)
        {
            string[] allowedExtensions = new[] { ".xls", ".xlsx", ".txt" };
            //检验上传的文件个数和文件类型是否支持。
            if (files.Count == 0)
            {
                return "请选择需要导入的文件。";
            }
            //校验通过，返回扩展名（小写是为了方便判断）
            fileExtension = System.IO.Path.GetExtension(files[0].FileName).ToLower();
            if (!allowedExtensions.Contains(fileExtension))
            {
                return "请确认选择的文件类型为'.xls 或 .xlsx 或 .txt'。";
            }

            if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                if (files[0].FileName.Contains("_异常"))
                {
                    return "不能将异常文件导入。";
                }
            }

            return "";
        }

        /// <summary>
        /// Returns a plain message string when the file is rejected, and otherwise an object with
        /// v1 (preview table), v2 (error rows), v3 (duplicate table) and v4 (field count of the
        /// first line). The column list must be deserialized first because the title row and the
        /// padding cells depend on it.
        /// </summary>
        [HttpPost]
        public object DoBatchImport()
        {
            //前端传来列信息，供后台处理
            var editCols = HttpContext.Current.Request["editCols"];
            EditColList1 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<EditCols>>(editCols);


            string pageTitle = "批量修改商品档案";
            var serverDir = HttpContext.Current.Server.MapPath("~");
            var files = HttpContext.Current.Request.Files;
            string fileExtension = string.Empty;
            string v = ValidateFile(files, ref fileExtension);
            if (v != "")
            {
                return v;
            }


            List<string> entryList = null;

            //读取上传文件。* * * * * * * * * * * 
            if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                try
                {
                    entryList = ExcelHelper.ReadExcelFileAsStringList(files[0].InputStream, PROPERTY_SPLIT_CHAR, PROPERTY_SPLIT_CHAR_SUBSTITUTE);
                }
                catch
                {
                    throw new InvalidOperationException("读取文件出错，请上传正确的导入文件");
                }
            }
            else if (fileExtension.Equals(".txt"))
            {
                try
                {
                    entryList = TxtUtil.ReadTxtFileAsStringList(files[0].InputStream);
                }
                catch
                {
                    throw new InvalidOperationException("读取文件出错，请上传正确的导入文件");
                }
                // Tabs become commas so tab-separated text lines match the comma layout used
                // everywhere else; for example "001\tA" becomes "001,A".
                for (int i = 0; i < entryList.Count(); i++)
                {
                    if (entryList[i].Contains("\t"))
                    {
                        entryList[i] = entryList[i].Replace("\t", ",");
                    }
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("不受支持的文件类型：{0}，请上传Excel文件(.xls, .xlsx)或文本文件(.txt)。", fileExtension));
            }
            //* * * * * * * * * * * * * * * * * * * * * * * * * * * * *   
            if (entryList.Count == 0)
            {
                return new { v1 = "此文件内容为空。", v2 = 0 };
            }
            // The count of comma-separated fields in the first line, for example 3 for "001,A,B".
            int entrylength = entryList[0].Split(',').Length;


            string errorDataHtml = "";
            string verifyData;
            string previewTableHtml = PreviewUploadedFile(entryList, pageTitle, out verifyData);
            if (duplicateStringBuilder != null && duplicateStringBuilder.Length > 0)
            {
                //当商品唯一性被破坏时，让用户手动选择
                errorDataHtml = "<table cellpadding='0' id='grid' cellspacing='0' border='0' class='importingTable'><tr>"
                    + this.RetrieveTitleRow() + "</tr>" + duplicateStringBuilder.ToString() + "</table>";
            }
            return new { v1 = previewTableHtml, v2 = verifyData, v3 = errorDataHtml, v4 = entrylength };
        }

        /// <summary>
        /// 从到目前为止已经验证过的状态集合中获取信息并插入新的数据。
        /// </summary>
        /// <param name="entry">导入文件中的行记录</param>
        /// <param name="rowIndex">记录所在的行索引</param>
        /// <returns></returns>
        private StringBuilder DecorateEntryForPreview(string entry, int rowIndex)
        {
            if (string.IsNullOrEmpty(entry))
            {
                return new StringBuilder();
            }

            return this.RetrieveRowIndicator(entry, rowIndex);
        }
        /// <summary>
        /// 将数据行中的空数据行补全输出。
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private string RetrieveEmptyCols(string entry)
        {
            StringBuilder sb = new StringBuilder();
            var arr = entry.Split(',');

            string td = "";

            foreach (var field in arr.Skip(1))
            {
                if (field == null)
                {
                    td = "";
                }
                else
                {
                    td = string.Format("<td>{0}</td>", string.IsNullOrEmpty(field) ? "&nbsp;" : HttpUtility.HtmlEncode(field));

                }
                sb.Append(td);
            }
            for (int i = 0; i <= EditColList1.Count - arr.Length; i++)
            {
                sb.Append(string.Format("<td>{0}</td>", "&nbsp;"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// 根据商品键值返回不同的行结处理类型
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private StringBuilder RetrieveRowIndicator(string entry, int rowIndex)
        {
            var data = entry.Split(',');
            string itemKey = entry;
            DataTable dt = ItemBiz.Proxy.GetItemKeyIncludeThirdPartyId(itemKey, true);
            // The index and status cells take a rowspan equal to the candidate count, so they span
            // every candidate row of an ambiguous entry. The shown index is rowIndex + 1, counting
            // from 1.
            string s1 = @"
    	<td rowspan='{0}'><em>{1}</em></td>
        <td rowspan='{0}'><i class='{2}' title='{3}'></i></td>
";
            string s2 = @"
        <td><p class='importingTdTit'>{0}<label for='{5}'>{1}</label></p></td>
        <td>{2}</td>
        <td>{3}</td>
        <td>{4}</td>";
            StringBuilder sb = new StringBuilder();
            if (dt.Rows.Count == 0)
            {
                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");

                sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                sb.AppendFormat(s1, 1, rowIndex + 1, "imdeleteIco", "商品不存在或者错误生鲜码，系统自动跳过。");
                sb.AppendFormat(s2, HttpUtility.HtmlEncode(itemKey), "", "", "", "");
                sb.Append(this.RetrieveEmptyCols(entry));
                sb.Append("</tr>");

                DataRow drr = ErrorItem.NewRow();
                // The key is stored with a leading apostrophe. PreviewUploadedFile trims it off
                // again before matching entries.
                drr["Status"] = "不存在"; drr["ItemId"] = "'" + itemKey;
                ErrorItem.Rows.Add(drr);
            }

            #region 有重复的情形
            else if (dt.Rows.Count > 1)
            {
                sb.Append(string.Format("<tr data-row-index='{0}' data-status='duplicate' data-value='' style='color:red'>", rowIndex));
                sb.AppendFormat(s1, dt.Rows.Count, rowIndex + 1, "imselectIco", "查询到多个匹配商品，请选择其中一个。");

                int k = 0;
                foreach (DataRow row in dt.Rows)
                {
                    string itemId = BaseUtil.VarToStr(row["Id"]);
                    string itemName = BaseUtil.VarToStr(row["Name"]);
                    string barcode = BaseUtil.VarToStr(row["BarCode"]);
                    string thirdPartyId = BaseUtil.VarToStr(row["ThirdPartyID"]);
                    string id = string.Format("r_{0}_{1}", rowIndex, k);

                    // Only the first candidate shares the opening row that holds the rowspan
                    // cells; each later candidate starts its own row without them.
                    if (k > 0)
                    {
                        sb.Append(string.Format("<tr data-row-index='{0}' style='color:red'>", rowIndex));
                    }
                    // All candidates of one entry share the radio name row_{rowIndex}, so only one
                    // can be picked. The value passed on is the trimmed "id#barcode", which
                    // MergeEntryList later splits on '#'.
                    sb.AppendFormat(s2, string.Format("<input type='radio' id='{0}' onclick=\"onSelectItem('{2}','{1}');\" class='radioLeft' data-row-index='{1}' name='row_{1}' />", id, rowIndex, itemId.Trim() + "#" + barcode.Trim()), itemId, itemName, barcode, thirdPartyId, id);
                    sb.Append(this.RetrieveEmptyCols(entry));
                    sb.Append("</tr>");

                    k++;
                }

                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Duplicate, "", "");

                DataRow dr = ErrorItem.NewRow();
                dr["Status"] = " "; dr["ItemId"] = "'" + itemKey;
                ErrorItem.Rows.Add(dr);
            }
            #endregion

            #region 没有重复的情形
            else
            {
                DataRow row = dt.Rows[0];

                string itemId = BaseUtil.VarToStr(row["Id"]);
                string itemName = BaseUtil.VarToStr(row["Name"]);
                string barcode = BaseUtil.VarToStr(row["BarCode"]);
                string thirdPartyId = BaseUtil.VarToStr(row["ThirdPartyID"]);

                sb.AppendFormat(s1, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                sb.AppendFormat(s2, string.Format("", rowIndex), itemId, itemName, barcode, thirdPartyId, "");
                sb.Append(this.RetrieveEmptyCols(entry));
                sb.Append("</tr>");

                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, itemId, barcode);
            }
            #endregion
            return sb;
        }

        /// <summary>
        /// 根据商品键值返回不同的行结处理类型
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private StringBuilder RetrieveRowIndicatorError(string entry, int rowIndex, string errorMsg)
        {
            var data = entry.Split(',');
            string itemKey = entry;
            DataTable dt = ItemBiz.Proxy.GetItemKeyIncludeThirdPartyId(itemKey, true);
            string s1 = @"
    	<td rowspan='{0}'><em>{1}</em></td>
        <td rowspan='{0}'><i class='{2}' title='{3}'></i></td>
";
            string s2 = @"
        <td><p class='importingTdTit'>{0}<label for='{5}'>{1}</label></p></td>
        <td>{2}</td>
        <td>{3}</td>
        <td>{4}</td>";
            StringBuilder sb = new StringBuilder();
            if (dt.Rows.Count == 0)
            {
                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");

                sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                sb.AppendFormat(s1, 1, rowIndex + 1, "imdeleteIco", "商品不存在或者错误生鲜码，系统自动跳过。");
                sb.AppendFormat(s2, HttpUtility.HtmlEncode(itemKey), "", "", "", "");
                sb.Append(this.RetrieveEmptyCols(entry));
                sb.Append("</tr>");
            }

            #region 有重复的情形
            else if (dt.Rows.Count > 1)
            {
                sb.Append(string.Format("<tr data-row-index='{0}' data-status='duplicate' data-value='' style='color:red'>", rowIndex));
                sb.AppendFormat(s1, dt.Rows.Count, rowIndex + 1, "imselectIco", "查询到多个匹配商品，请选择其中一个。");

                int k = 0;
                foreach (DataRow row in dt.Rows)
                {
                    string itemId = BaseUtil.VarToStr(row["Id"]);
                    string itemName = BaseUtil.VarToStr(row["Name"]);
                    string barcode = BaseUtil.VarToStr(row["BarCode"]);
                    string thirdPartyId = BaseUtil.VarToStr(row["ThirdPartyID"]);
                    string id = string.Format("r_{0}_{1}", rowIndex, k);

                    if (k > 0)
                    {
                        sb.Append(string.Format("<tr data-row-index='{0}' style='color:red'>", rowIndex));
                    }
                    sb.AppendFormat(s2, string.Format("<input type='radio' id='{0}' onclick=\"onSelectItem('{2}','{1}');\" class='radioLeft' data-row-index='{1}' name='row_{1}' />", id, rowIndex, itemId.Trim() + "#" + barcode.Trim()), itemId, itemName, barcode, thirdPartyId, id);
                    sb.Append(this.RetrieveEmptyCols(entry));
                    sb.Append("</tr>");

                    k++;
                }

            }
            #endregion

            #region 没有重复的情形
            else
            {
                DataRow row = dt.Rows[0];

                string itemId = BaseUtil.VarToStr(row["Id"]);
                string itemName = BaseUtil.VarToStr(row["Name"]);
                string barcode = BaseUtil.VarToStr(row["BarCode"]);
                string thirdPartyId = BaseUtil.VarToStr(row["ThirdPartyID"]);
                Item item = PelmeRa.Bll.ItemBiz.Proxy.Load(itemId);


                sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                sb.AppendFormat(s1, 1, rowIndex + 1, "imdeleteIco", errorMsg);
                sb.AppendFormat(s2, string.Format("", rowIndex), itemId, itemName, barcode, thirdPartyId, "");
                sb.Append(this.RetrieveEmptyCols(entry));
                sb.Append("</tr>");
            }
            #endregion
            return sb;
        }
        /// <summary>
        /// Blank entries yield an empty builder here as well, so they never appear in the error
        /// list.
        /// </summary>
        private StringBuilder DecorateEntryForPreviewError(string entry, int rowIndex, string errorStatus)
        {
            if (string.IsNullOrEmpty(entry))
            {
                return new StringBuilder();
            }

            return this.RetrieveRowIndicatorError(entry, rowIndex, errorStatus);
        }


        /// <summary>
        /// 预览文件中的记录，并根据不同情况显示不同的操作，需要用户确认或者选项单个记录。
        /// </summary>
        /// <param name="entryList"></param>
        /// <param name="pageTitle">用户操作的导入页面标题</param>
        /// <param name="errorDataHtml">错误的数据</param>
        /// <returns></returns>
        private string PreviewUploadedFile(List<string> entryList, string pageTitle, out string errorDataHtml)
        {
            ErrorItem = new DataTable();
            ErrorItem.Columns.Add("Status");
            ErrorItem.Columns.Add("ItemId");
            CheckRepeat = new DataTable();
            CheckRepeat.Columns.Add("ItemId");
            CheckRepeat.Columns.Add("BranchId");
            StringBuilder sb = new StringBuilder();
            StringBuilder sb1 = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();

            sb.Append("<table cellpadding='0' id='grid' cellspacing='0' border='0' class='importingTable'>");
            sb.Append(string.Format("<tr>{0}</tr>", this.RetrieveTitleRow()));
            sb2.Append(string.Format("<tr>{0}</tr>", this.RetrieveTitleRow()));
            List<string> entries = entryList;

            for (int i = 0; i < entries.Count; i++)
            {
                string entry = entries[i];
                var td = this.DecorateEntryForPreview(entry, i);
                sb.Append(td);
            }
            for (int i = 0; i < entries.Count; i++)
            {
                string entry = entries[i];
                if (ErrorItem != null && ErrorItem.Rows.Count > 0)
                {
                    foreach (DataRow drr in ErrorItem.Rows)
                    {
                        string itemKey = drr["ItemId"].ToString().Trim(new char[] { '\'' }).Trim();
                        if (entry.Contains(itemKey))
                        {
                            string errorStatus = drr["Status"].ToString();
                            var td1 = this.DecorateEntryForPreviewError(entry, i, errorStatus);
                            sb1.Append(td1);
                        }
                    }
                }

            }

            this.SessionExt().Set("BatchImportEntryList", entries);
            this.SessionExt().Set("ErrorItem", ErrorItem);
            this.SessionExt().Set("CheckRepeat", CheckRepeat);
            this.SessionExt().Set("BatchImportItemStatus", EntryStatusDict);
            // The error HTML is cut at each "</tr>", and only rows marked data-status='skip' are
            // kept, so duplicate candidate rows are left out. The icon markup is stripped so the
            // title text shows as cell text: "<i class='imdeleteIco' title='X'></i>" becomes "X".
            foreach (var s in sb1.ToString().Split(new string[] { "</tr>" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string rowHtml = s;
                if (rowHtml.Contains("data-status='skip'"))
                {
                    rowHtml = rowHtml.Replace("<i class='imdeleteIco' title='", "");
                    rowHtml = rowHtml.Replace("'></i>", "");
                    sb2.AppendFormat("{0}</tr>", rowHtml);
                }
            }
            sb.Append("</table>");
            errorDataHtml = sb2.ToString();
            return sb.ToString();
        }

        /// <summary>
        /// Six fixed header cells, followed by one HTML-encoded header for each column in
        /// EditColList1. The preview, error and duplicate tables all share this header.
        /// </summary>
        private string RetrieveTitleRow()
        {
            StringBuilder sb = new StringBuilder(@"
    	<th width='40px'>序号</th>
        <th width='40px'>状态</th>
        <th width='110px'>商品编号</th>
        <th width='110px'>商品名称</th>
        <th width='110px'>国际条码</th>
        <th width='110px'>第三方编码</th>");



            foreach (EditCols ec in this.EditColList1)
            {
                sb.AppendFormat("<th width='auto'>{0}</th>", HttpUtility.HtmlEncode(ec.title));
            }

            return sb.ToString();
        }


        /// <summary>
        /// data holds picks as "rowIndex:id#barcode" joined by ';'. Every picked row index must
        /// have a saved status, because FirstOrDefault on a missing one yields a pair with a null
        /// Value.
        /// </summary>
        private void MergeEntryList(string data, string ImportParam, string PageTitle, out string ErrMsg)
        {
            ErrMsg = "";
            List<int> toRemovedEntryIndexList = new List<int>();

            string[] entryList = BaseUtil.VarToStr(data).Split(';');
            var dict = this.EntryStatusDictFromSess;
            foreach (string selection in entryList)
            {
                if (string.IsNullOrEmpty(selection))
                {
                    continue;
                }
                int rowIndex = BaseUtil.VarToInt(selection.Split(':')[0]);
                string itemKey = BaseUtil.VarToStr(selection.Split(':')[1]);
                var barcode = "";
                if (itemKey.Contains("#"))
                {
                    var arr = itemKey.Split('#');
                    if (arr != null && arr.Count() > 1)
                    {
                        itemKey = arr[0];
                        barcode = arr[1];
                    }
                }
                if (barcode == "")
                {
                    var item = ItemBiz.Proxy.Load(itemKey);
                }


                // The picked id and barcode become the row's final values. The updated dictionary
                // is saved right after the loop so the reads below see it.
                var entryStatus = dict.FirstOrDefault(t => t.Value.RowIndex == rowIndex);
                entryStatus.Value.FinalItemIdValue = itemKey;
                entryStatus.Value.FinalItemBarcodeValue = barcode;

            }
            this.SessionExt().Set("BatchImportItemStatus", dict);

            var entriesSkipped = this.EntryStatusDictFromSess.Where(
                t => (t.Value.Status == EntryStatus.NotExisted || t.Value.Status == EntryStatus.NoShow) //商品不存在，或者商品不显示
                ).ToList();
            entriesSkipped.ForEach(t => toRemovedEntryIndexList.Add(t.Value.RowIndex));
            var entries = this.SessionExt().Get<List<string>>("BatchImportEntryList");
            if (entries.Count == 0)
            {
                ErrMsg = "导入的数据有误,请检查数据正确性.";
                return;
            }
            var itemPropertyDict = this.EntryStatusDictFromSess;

            // Each non-empty entry becomes its final id, '#', its final barcode, and the rest of
            // the line from its first comma. For example, "6901,A,B" with final values 001 and
            // 6901 becomes "001#6901,A,B". Blank entries become "#,0" so indices stay aligned with
            // the saved statuses.
            for (int i = 0; i < entries.Count; i++)//将商品的itemId更新为相应的ItemId
            {
                string entry = entries[i];
                if (!string.IsNullOrEmpty(entry))
                {
                    var es = itemPropertyDict[i];
                    var pos = entry.IndexOf(',');
                    var values = "";
                    if (pos > 0)
                    {
                        values = entry.Substring(pos);
                    }
                    string entry_new = es.FinalItemIdValue + "#" + es.FinalItemBarcodeValue + values;
                    entries[i] = entry_new;
                }
                else
                {
                    entries[i] = "#,0";
                }


            }
            //删除无用的行
            foreach (var index in toRemovedEntryIndexList.OrderByDescending(index => index))
            {
                entries.RemoveAt(index);
                this.NeedRefreshEntryPkList = true;
            }

            this.SessionExt().Set("BatchImportEntryList", entries);
        }

        private List<string> uploadedEntryPkList;
        /// <summary>
        /// Holds a copy of the session entry list. The copy is rebuilt on first read, or after
        /// MergeEntryList has removed rows and set the refresh flag.
        /// </summary>
        public List<string> UploadedEntryPkList
        {
            get
            {
                if (uploadedEntryPkList == null || this.NeedRefreshEntryPkList)
                {
                    this.NeedRefreshEntryPkList = false;
                    //为了迅速排序，如果没有在迭代过程中添加或者修改或者删除就无需重新获取
                    uploadedEntryPkList = new List<string>();
                    this.SessionExt().Get<List<string>>("BatchImportEntryList").ForEach(t => uploadedEntryPkList.Add(t));
                }
                return uploadedEntryPkList;
            }
        }

        /// <summary>
        /// obj.data arrives as a JSON value, and .Value gives its string. After merging, the
        /// entries are saved as BatchImportEntryPkList and returned joined by ';', with the
        /// trailing separator cut off. For example, "001#6901,A" and "002#,B" give
        /// "001#6901,A;002#,B".
        /// </summary>
        [HttpPost]
        public object Import(dynamic obj)
        {
            var result = new ObjResult { Status = 0, Msg = "", Data = "" };
            string importData = "";
            if (obj.data != null)
            {
                importData = obj.data.Value;
            }

            string errMsg = "";
            this.MergeEntryList(importData, "", "批量修改商品档案", out errMsg);
            this.SessionExt().Set("BatchImportEntryPkList", UploadedEntryPkList);

            this.SessionExt().Set("BatchImportEntryPkList", UploadedEntryPkList);
            StringBuilder sb = new StringBuilder();
            foreach (string entryPk in UploadedEntryPkList)
            {
                sb.Append(entryPk + ";");
            }
            if (sb.ToString() != "")
                result.Data = sb.ToString().Substring(0, sb.ToString().Length - 1);
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Takes the ';'-joined text that Import returns and uses the part before the first '#' of
        /// each piece as the item key, so "001#6901,A" loads item 001. Items that do not load are
        /// skipped. The same cost-price override as GetListData applies, and TotalCount is simply
        /// the number of items, with no paging.
        /// </summary>
        [HttpPost]
        public PagedList<Item> GetImportListData(dynamic obj)
        {
            string itemKeysText = "";
            if (obj.data != null)
            {
                itemKeysText = obj.data.Value;
            }

            List<Item> data = new List<Item>();
            string[] arr = itemKeysText.Split(';');
            if (arr != null && arr.Length > 0)
            {
                for (int i = 0; i < arr.Length; i++)
                {
                    var arr1 = arr[i].Split('#');
                    var itemKey = "";
                    if (arr1.Count() > 1)
                    {
                        itemKey = arr1.ElementAt(0);
                        var barcode = arr1.ElementAt(1);
                    }
                    Item item = ItemBiz.Proxy.Load(itemKey);
                    if (item != null)
                    {
                        data.Add(item);
                    }
                }
            }
            if (Sess.User.Property == "8" || Sess.User.Property == "6")
            {
                if (!Sess.User.HideCostPriceFlag)
                {
                    foreach (var item in data)
                    {
                        string itemId = item.Id;
                        string err;
                        ItemProc itemProc = ItemBiz.Proxy.ItemByProc("IT", Sess.User.ID, Sess.User.OperBranchId, Sess.User.OperDCBranchId, Sess.User.OperBranchId, null, null, itemId, "0", 0, out err, "", "");

                        item.PurchasePrice = itemProc == null ? 0 : itemProc.ActualPrice;
                    }
                }
            }
            return new PagedList<Item>
            {
                DataList = data,
                TotalCount = data.Count
            };
        }
        //商品导入模板
        public HttpResponseMessage ExportExcelDetailForImport(dynamic entityNew)
        {
            var fileName = "导入模板";
            ExcelExporter exporter = new ExcelExporter();

            var s = (string)JsonConvert.SerializeObject(entityNew.ColunmDate.ToString());
            s = s.Replace("\"", "");
            List<ExportColumn> entities = new List<ExportColumn>();
            string[] arr = s.Split(new char[] { '、' });
            if (s != null && s.Length > 0)
            {

                for (int i = 0; i <= arr.Length - 1; i++)
                {
                    if (arr[i].Trim() != "")
                    {
                        var s2 = arr[i].Trim();
                        s2 = s2.Replace("\"", "");
                        entities.Add(new ExportColumn()
                        {
                            ColDataType = "string",
                            Index = i,
                            Align = "center",
                            Caption = s2,
                            Caption2 = "",
                            Name = s2,
                            Visible = true
                        });
                    }
                }

            }
            MemoryStream stream = exporter.GetExcelStream(entities);
            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StreamContent(stream);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.ms-excel");
            // The file name is URL-encoded as UTF-8 so the non-ASCII name survives in the
            // Content-Disposition header.
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = HttpUtility.UrlEncode(fileName + ".xlsx", Encoding.UTF8)
            };
            return result;
        }
        #endregion
    }
}
