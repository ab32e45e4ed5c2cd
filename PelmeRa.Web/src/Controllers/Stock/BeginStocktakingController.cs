/*
 * Serves the web pages for opening stocktaking sheets of type "PW" by supplying hooks that the
 * generic sheet-page base class calls. On the list page, a JSON query object is turned into a SQL
 * filter. On the edit page, a new sheet is stamped with the current user, gets a sheet number on
 * first save, and is validated for memo lengths and for other unapproved sheets on the same
 * branch. Item rows reach the grid through a `DataTable` built from an "itemId$qty;..." string or
 * from a barcode lookup. `BranchNext` checks whether a branch may start an opening stocktake at
 * all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using LanteTec.Model;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using System.Data.SqlClient;
using System.Data;
using Newtonsoft.Json.Linq;
using System.Text;

namespace PelmeRa.Web.Controllers.Stock
{
    public class BeginStocktakingController : SheetPageController<BeginStocktaking>
   {

        protected override string GetFuncId()
        {
            return "0815";
        }

        /// <summary>
        /// Every clause is appended to " 1=1 " so each helper can prefix "and". A null query object
        /// returns only " 1=1 ", with no date range. Any non-null object gets a date range, even
        /// when it has no date keys.
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            String sql = " 1=1 ";
            if (obj != null)
            {
                String operDateFrom = "";
                String operDateTo = "";

                // 解析对象中的每个属性
                foreach (var prop in (JObject)obj)
                {
                    // `Id` matches as a substring on both sides, while `BranchId`, `OperId` and
                    // `ApproveFlag` must match exactly.
                    switch (prop.Key)
                    {
                        case "OperDateFrom":
                            operDateFrom = prop.Value.ToString();
                            break;
                        case "OperDateTo":
                            operDateTo = prop.Value.ToString();
                            break;
                        // 作业单特殊字段
                        case "Id":
                            SqlUtil.AndQDoubleLike(ref sql, "a.Id", prop.Value.VarToStr());
                            break;
                        case "BranchId":
                            SqlUtil.AndQSame(ref sql, "a.BranchId", prop.Value.VarToStr());
                            break;
                        case "OperId":
                            SqlUtil.AndQSame(ref sql, "a.OperId", prop.Value.VarToStr());
                            break;
                        case "ApproveFlag":
                            SqlUtil.AndQSame(ref sql, "a.ApproveFlag", prop.Value.VarToStr());
                            break;
                        default:
                            // The key is concatenated into the SQL as a column name, so only keys
                            // that pass `IsColumnName` are used. For example, "Memo" becomes a
                            // substring filter on a.Memo, while "a.Memo" is ignored.
                            if (IsColumnName(prop.Key))
                            {
                                SqlUtil.AndQDoubleLike(ref sql, "a." + prop.Key, prop.Value.VarToStr());
                            }
                            break;
                    }
                }

                // 将查询时间转换为DateTime对象
                DateTime operDateFromDateTime = string.IsNullOrEmpty(operDateFrom) ? "2000-01-01".VarToDate() : operDateFrom.VarToDate();
                // Missing bounds are widened. With no `OperDateFrom` the range starts at
                // 2000-01-01, and with no `OperDateTo` it ends ten years after today, so sheets
                // with future dates still match.
                DateTime operDateToDateTime = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : operDateTo.VarToDate();

                // 构建日期范围的SQL
                SqlUtil.AndQSmallDate(ref sql, "a.operDate", operDateFromDateTime.ToString("yyyy-MM-dd"), operDateToDateTime.ToString("yyyy-MM-dd"));
            }
            return sql;
        }

        /// <summary>
        /// Accepts a non-empty name that doesn't start with a digit and contains only letters,
        /// digits or underscores. For example, "Item_2" passes, while "2Item" and "a.Id" fail.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            return !string.IsNullOrEmpty(name) && !char.IsDigit(name[0])
                && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }
       

        /// <summary>
        /// Gives the list page the user's default query day range for sheets.
        /// </summary>
        protected override object OnLoadListPage()
        {
            return new
            {
                sheetQueryDaysBegin = user.SheetQueryDaysBegin,
                sheetQueryDaysEnd = user.SheetQueryDaysEnd
            };
        }
        protected override object OnLoadPage(BeginStocktaking entity)
        {
            return new
            {
                hideCostPriceFlag = Sess.User.HideCostPriceFlag
            };

        }
      
        /// <summary>
        /// Sets defaults for a new sheet from the session user. `OperDate` keeps the current time,
        /// not just the date.
        /// </summary>
        protected override void OnNewEntity(BeginStocktaking entity)
        {
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperDate = DateTime.Now;
        }

        protected override void OnLoadEntity(BeginStocktaking entity)
        {

        }

        /// <summary>
        /// Only a new sheet gets a fresh "PW" sheet number for the user's organ, so an edited sheet
        /// keeps its id.
        /// </summary>
        protected override void OnSaveEntity(BeginStocktaking entity)
        {
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PW", Sess.User.OrganNo);
                entity.Type = "PW";
            }
        }

        /// <summary>
        /// `Status` starts at 0, so a memo failure returns a failing result. Finding other
        /// unapproved sheets only fills `Msg`, and `Status` is still set to 1 at the end.
        /// </summary>
        protected override ObjResult OnValidate(BeginStocktaking entity)
        {
            ObjResult result = new ObjResult { Status = 0,Msg="" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过50位字符（50个汉字）！";
                return result;
            }
            if (entity.Details.AsEnumerable<BeginStocktakingEntry>()
                    .Where<BeginStocktakingEntry>(row => !WebUI.LenValidate(row.Memo, 100)).Count() > 0)
            {
                result.Msg = "单据明细中【备注】内容长度不能超过50位字符。";
                return result;
            }

            if (string.IsNullOrEmpty(entity.BranchId) == false)
            {
                EntityParams options = new EntityParams();
                if (entity.IsNewEntity)
                {
                    // Quotes are doubled so the branch id sits inside a SQL string literal. When
                    // editing, the sheet's own id is excluded so it doesn't count against itself.
                    options.SqlFilter = " a.BranchId = '" + entity.BranchId.Replace("'", "''") + "' and a.ApproveFlag <> 1  ";
                }
                else
                {
                    options.SqlFilter = " a.BranchId = '" + entity.BranchId.Replace("'", "''") + "' and a.ApproveFlag <> 1 and a.Id !='" + entity.Id.Trim().Replace("'", "''") + "'";
                }
                List<BeginStocktaking> entityList = BeginStocktakingBiz.Proxy.ListByParams(options);
                if (entityList.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("机构/仓库[" + entity.BranchId + "]" + entity.BranchName + "存在未审核的期初盘点单:");
                    foreach (BeginStocktaking e in entityList)
                    {
                        sb.AppendLine(e.Id);
                    }
                    result.Msg = sb.ToString();
                }
            }
            result.Status = 1;
            return result;
        }

         

        /// <summary>
        /// Approves the sheet as the current user, and reports success once `Approve` returns.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            BeginStocktakingBiz.Proxy.Approve(id, true, Sess.User.ID);
            return new ObjResult { Status = 1, Msg = "" };
        }

        /// <summary>
        /// `queryParam.Id` carries the item list string rather than a sheet id. It is expanded into
        /// rows of a fresh table.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            //获取列字段列表
            System.Data.DataTable table = this.GetTable();
            return this.GetItemBySheetType(table, sheetType, id, param);
        }
        /// <summary>
        /// Each ';'-separated entry is "itemId$qty", split at the last '$'. For example,
        /// "A01$3;B02" yields A01 with quantity 3 and B02 with quantity 0. Entries that fail lookup
        /// or are bulk packages add text to the message and produce no row, so the result can hold
        /// both errors and good rows. `Status` is left at its default.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            dynamic bracnId = BaseUtil.VarToStr(param.bracnId);
            StringBuilder sbErr = new StringBuilder();
            string[] strArray = str_item.Split(';');

            for (int i = 0; i < strArray.Length; i++)
            {
                if (BaseUtil.VarToStr(strArray[i]) != "")
                {
                    // The id is trimmed only when the entry has no '$'. A '$' at position 0 counts
                    // as no quantity, because the check is `> 0`.
                    string itemId = strArray[i].LastIndexOf('$') > 0 ? strArray[i].Substring(0, strArray[i].LastIndexOf('$')) : strArray[i].Trim();
                    double itemNum = BaseUtil.VarToFloat(strArray[i].LastIndexOf('$') > 0 ? strArray[i].Substring(strArray[i].LastIndexOf('$') + 1) : "0");
                    //验证商品是否存在

                    string message;
                    ItemProc item = ItemBiz.Proxy.ItemByProc("PW", Sess.User.ID, Sess.User.OperBranchId, bracnId, null, null, null, itemId, null, 0, out message);
                    if (!String.IsNullOrEmpty(message) && message != "")
                    {
                        sbErr.Append(message);
                    }
                    else
                    {
                        // Items with `UnitBarcodeFlag` "1" are rejected and named in the message.
                        if (item.UnitBarcodeFlag == "1")
                        {
                            sbErr.Append(string.Format("商品{0}为大包装。", item.Id));
                            continue;
                        }

                        DataRow dr = dt.NewRow();
                        dr["ItemId"] = item.Id;
                        dr["Barcode"] = item.Barcode;
                        dr["ItemName"] = item.Name;
                        dr["UnitId"] = item.UnitId;
                        dr["UnitName"] = item.UnitName;
                        dr["Size"] = item.Size;
                        dr["UnitFactor"] = item.UnitFactor;
                        dr["StocktakingQty"] = itemNum;
                        // Quantity in the entered unit times the unit factor. For example, 3 × 12
                        // gives an `ActualQty` of 36.
                        dr["ActualQty"] = BaseUtil.VarToFloat(dr["StocktakingQty"]) * BaseUtil.VarToFloat(dr["UnitFactor"]);
                        dr["BasicPrice"] = 0;
                        dr["TaxRate"] = item.PurchaseTaxRate;
                        dr["InTaxRate"] = item.PurchaseTaxRate;
                        dr["Memo"] = ""; ;
                        //管部新增 begin

                        dr["CRetailPrice"] = item.RetailPrice;  // 0008916: [期初盘点] 数据处理异常，商品零售单价、零售金额无值
                        // The retail subtotal uses decimals. For example, 3 × 2.50 gives 7.50.
                        dr["CRetailSubAmt"] = Convert.ToDecimal(dr["StocktakingQty"]) * Convert.ToDecimal(dr["CRetailPrice"]);
                        //管部新增 end
                        dr["BalanceAmount"] = BaseUtil.VarToFloat(dr["StocktakingQty"]) * BaseUtil.VarToFloat(dr["BasicPrice"]);

                        dt.Rows.Add(dr);
                    }
                }
            }

            return new ObjResult { Msg = sbErr.ToString(), Data = dt };
        }

        /// <summary>
        /// Supplies the item combo box. An empty `SelectItemParams` XML is decoded into an object
        /// and then filled with the sheet type, operator and branch. The pager asks for page 0 with
        /// a page size of 1.
        /// </summary>
        protected override System.Data.DataTable cb_InitializeDataSource(dynamic obj)
        {
            string branchId = obj.Param.BranchId;
            string xml = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams options = new EntityParams
            {
                PagerInfo = new PagerInfo
                {
                    ActiveIndex = 0,
                    PageSize = 1
                },
                SqlFilter = xml
            };

            SelectItemParams selectParams = StrUtil.DecodeParams(options.SqlFilter, typeof(SelectItemParams))
               as SelectItemParams;//根据20150505改变接口传入的参数

            selectParams.SheetType = "PW";
            selectParams.OperId = Sess.User.ID;
            selectParams.OperBranchId = Sess.User.OperBranchId;
            selectParams.BranchId = BaseUtil.DecodeKeyAsStr(branchId);
            string barcode = obj.QueryParam.FieldValue;
            var arr_barcode = ItemBiz.Proxy.GetItemIdBarcode(barcode, false, "", "");
            // When the barcode lookup returns exactly one row, the filter matches that exact
            // barcode. Zero or several rows fall back to `Share.GetValueToSql`.
            if (arr_barcode.Rows.Count == 1)
            {
                selectParams.SQL = string.Format(" and Item.Barcode = '{0}'", Convert.ToString(arr_barcode.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                selectParams.SQL = Share.GetValueToSql(barcode, "cb");
            }
            return ItemBiz.Proxy.ListItemByProc(options.PagerInfo, selectParams);
        }

        /// <summary>
        /// The column names must match those written in `GetItemBySheetType`. Columns added by name
        /// alone are of type string, which is why numeric values are parsed back with `VarToFloat`
        /// and `Convert.ToDecimal` there. `FlowId` is never filled in this controller.
        /// </summary>
        private DataTable GetTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("FlowId");
            dt.Columns.Add("ItemId");
            dt.Columns.Add("Barcode");
            dt.Columns.Add("ItemName");
            dt.Columns.Add("UnitId");
            dt.Columns.Add("UnitName");
            dt.Columns.Add("Size");
            dt.Columns.Add("StocktakingQty");
            dt.Columns.Add("UnitFactor");
            dt.Columns.Add("ActualQty");
            dt.Columns.Add("BasicPrice");
            dt.Columns.Add("BalanceAmount");

            dt.Columns.Add("CRetailPrice");
            dt.Columns.Add("CRetailSubAmt");
            dt.Columns.Add("TaxRate");
            dt.Columns.Add("Memo");
            dt.Columns.Add("InTaxRate");

            return dt;
        }

        /// <summary>
        /// Refuses the branch with `Status` 0 when the id is empty, when stock already exists
        /// there, or when any opening stocktaking sheet exists for it. Both later checks run, so if
        /// both fail the second message replaces the first.
        /// </summary>
        [System.Web.Http.HttpPost]
        public object BranchNext(dynamic obj)
        {
            ObjResult result = new ObjResult { Status = 1, Msg = "" };
            string branchId = obj.branchId;
            if (string.IsNullOrEmpty(branchId))
            {
                result.Msg = "盘点仓库不能为空";
                result.Status = 0;
                return result;
            }
            else
            {
                if (StockBiz.Proxy.IsExistStock(branchId))
                {
                    result.Msg = "此仓库已存在库存数据，不能做期初盘点。";
                    result.Status = 0;
                }
                EntityParams options = new EntityParams();
                options.SqlFilter = " 1=1 and a.BranchId='" + branchId.Replace("'", "''") + "'";
                // Any non-null result counts as an existing sheet, whatever its approval state.
                if (BeginStocktakingBiz.Proxy.SearchByParams(options) != null)
                {
                    result.Msg = "此仓库已存在期初盘点单，不能重复盘点。";
                    result.Status = 0;
                }
                return result;
            }
        }
    }
}
