/*
 * Serves a sheet page for promotion margin records: it turns list queries into a SQL filter, fills
 * supplier and branch display fields on load, sets defaults on new sheets, validates them, and
 * tidies details before saving. Several HTTP POST actions build detail rows, either from a list of
 * barcodes with quantities or from retail or stock data for a supplier, and feed an item lookup
 * combo box. GetTable defines the single column layout that those detail builders fill. Branch ids
 * are stored as a comma list with a trailing comma but shown as a semicolon list; LoadEntity and
 * OnSaveEntity convert between the two forms.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using GalvaVio.Web;
using ZalvoRa.Core;
using DbUtil = ZalvoRa.Core.DbUtil;
using PelmeRa.Bll;
using PelmeRa.Bll.Promotion;
using PelmeRa.Model;
using PelmeRa.Model.Promotion;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Purchase
{
    public class PromotionMarginController : SheetPageController<PromotionMargin>
    {
        protected override string GetFuncId() { return "0219"; }


        #region 查询

        /// <summary>
        /// Builds a WHERE fragment that starts as the always-true "1 = 1", so each SqlUtil helper
        /// can append its condition with AND on the "a" table alias.
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            string sql = "1 = 1";

            dynamic query = obj;

            SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(query.Id));
            SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.VarToStr(query.OperId));
            SqlUtil.AndQSame(ref sql, "a.SupplierId", BaseUtil.VarToStr(query.SupplierId));
            string fromStr = BaseUtil.VarToStr(query.OperDateFrom);
            string toStr = BaseUtil.VarToStr(query.OperDateTo);
            // Missing bounds fall back to a fixed early date and to ten years after today, so the
            // date condition always gets both ends.
            DateTime from = string.IsNullOrEmpty(fromStr) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(fromStr);
            DateTime to = string.IsNullOrEmpty(toStr) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(toStr);
            SqlUtil.AndQSmallDate(ref sql, "a.operDate", from.ToString("yyyy-MM-dd"), to.ToString("yyyy-MM-dd"));

            SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(query.ApproveFlag));
            SqlUtil.AndQSame(ref sql, "a.AccountStatus", BaseUtil.VarToStr(query.AccountStatus));

            return sql;
        }

        protected override object OnLoadListPage()
        {
            // Passes the user's default sheet query range to the list page.
            string begin = user.SheetQueryDaysBegin;
            string end = user.SheetQueryDaysEnd;

            return new { begin, end };
        }

        #endregion

        protected override object OnLoadPage(PromotionMargin entity)
        {

            // Shows the supplier's mobile number and address, joined by two spaces; if the
            // supplier is not found, SupplierAddr is left as it was.
            Supplier sp = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(entity.SupplierId);
            if (sp != null)
            {
                entity.SupplierAddr = sp.Mobile + "  " + sp.Addr;
            }
            return base.OnLoadPage(entity);
        }

        protected override PromotionMargin LoadEntity(string id)
        {
            var result = base.LoadEntity(id);

            if (!string.IsNullOrEmpty(result.BranchId))
            {
                // Stored ids look like "A,B,": commas are trimmed from both ends before splitting,
                // so the name lookup gets "A" and "B".
                result.BranchName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("Branch", "Name", result.BranchId.Trim(new char[] { ',' }).Split(','));
                // Turns the stored form into the display form, e.g. "A,B," becomes "A;B";
                // OnSaveEntity reverses this.
                result.BranchId = result.BranchId.TrimEnd(new char[] { ',' }).Replace(",", ";");
            }

            return result;
        }

        #region 打印

        protected override ObjResult OnAddPrintCount(string Id)
        {
            return new ObjResult() { Status = 1 };
        }
        #endregion

        #region 浏览


        /// <summary>
        /// Approval is stamped with the session user's id and operating branch; success is reported
        /// whenever the call returns without throwing.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            PromotionMarginBiz.Proxy.Approve(id, Sess.User.ID, Sess.User.OperBranchId);

            return new ObjResult()
            {
                Status = 1,
                Msg = ""
            };
        }

        #endregion

        #region 编辑

        /// <summary>
        /// 创建新实体之后，初始化属性
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(PromotionMargin entity)
        {
            // OperBranchId is set to the organ number here, but OnSaveEntity overwrites it with
            // the operating branch for new sheets.
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            // Margin type "0" is the date-range mode: OnValidate checks dates only for it, and
            // GetSaleDetail reads retail data for it.
            entity.MarginTyle = "0";

            if (entity.IsNewEntity)
            {
                entity.ReconciliationFlag = "0";
            }
        }

        /// <summary>
        /// Returns Status 0 with the message of the first failed check, or Status 1 when all checks
        /// pass.
        /// </summary>
        protected override ObjResult OnValidate(PromotionMargin entity)
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return result;
            }

            if (entity.MarginTyle == "0" && entity.BeginDate > entity.EndDate)
            {
                result.Msg = "开始时间不能大于结束时间";
                return result;
            }

            // Rejects a sheet with no detail rows or whose quantities sum to zero, e.g. rows with
            // quantities 2 and -2.
            if (entity.Details.Count() == 0 || BaseUtil.Dequal(entity.Details.Sum(o => o.ActualQty), 0))
            {
                result.Msg = "请最少增加一条商品记录。";
                return result;
            }

            result.Status = 1;
            return result;
        }

        protected override void OnSaveEntity(PromotionMargin entity)
        {
            // Zero-quantity rows are dropped before the total is taken, so Amount is the sum of
            // SubAmt over the remaining rows.
            entity.Details.RemoveAll(o => BaseUtil.Dequal(o.ActualQty, 0));
            entity.Amount = entity.Details.Sum(x => x.SubAmt);

            if (entity.IsNewEntity)
            {
                // New sheets get a number generated from the "PM" prefix and the operating branch.
                entity.Id = MiscBiz.Proxy.GetSheetNo("PM", Sess.User.OperBranchId);
                entity.Type = "PM";
                entity.AccountStatus = "0";

                entity.OperBranchId = Sess.User.OperBranchId;
            }

            if (!string.IsNullOrEmpty(entity.BranchId))
                entity.BranchId = entity.BranchId.Replace(';', ',').TrimEnd(new char[] { ',' }) + ",";
        }




        #endregion
        [System.Web.Http.HttpPost]
        public object GetSalesDate(dynamic obj)
        {

            return null;

        }
        [System.Web.Http.HttpPost]
        public object SupplierNext(dynamic obj)
        {
            string id = obj.supplierId;
            // The failure result uses the key "Msg", while the success result below uses "msg".
            if (string.IsNullOrEmpty(id))
            {
                return new
                {
                    Msg = new ObjResult()
                    {
                        Status = 0,
                        Msg = "没有供应商数据"
                    }
                };
            }
            Supplier sp = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(id);
            BaseUtil.EncodeKey(sp.SalesMan, sp.SalesManName);
            var result = new
            {
                entity = sp,
                msg = new ObjResult()
                {
                    Status = 1,
                    Msg = ""
                }
            };
            return result;
        }

        protected override object OnGetDataById(object queryParam, dynamic param)
        {
            // Copies the query's Id into param.Ids so the barcode parsing in GetItemBySheetType
            // can be reused.
            string Id = ((dynamic)queryParam).Id;
            param.Ids = Id;
            return GetItemBySheetType(param);

        }

        /// <summary>
        /// Ids is a semicolon-separated list of entries of the form "barcode$qty"; each entry
        /// becomes one detail row, or one message when the item lookup fails.
        /// </summary>
        protected ObjResult GetItemBySheetType(dynamic obj)
        {

            ObjResult result = new ObjResult() { Status = 1 };

            // Merging of repeated items is on only when that system setting's value is exactly
            // "1".
            bool bAutoMerge = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value == "1";

            StringBuilder sbMsg = new StringBuilder();
            DataTable dt = GetTable();
            string supplierid = obj.SupplierId;
            var ids = ((string)obj.Ids).Split(';');
            for (int i = 0; i < ids.Length; i++)
            {

                // Splits at the last '$': "6901$3" gives barcode "6901" and quantity 3. With no
                // '$', or with '$' only in the first position (as in "$5"), the whole trimmed
                // entry is the barcode and the quantity is 0.
                string barcode = ids[i].LastIndexOf('$') > 0 ? ids[i].Substring(0, ids[i].LastIndexOf('$')) : ids[i].Trim();
                double qty = BaseUtil.VarToFloat(ids[i].LastIndexOf('$') > 0 ? ids[i].Substring(ids[i].LastIndexOf('$') + 1) : "0");
                string msg;
                // Looks up the item in the "PO" context for this supplier and user; a non-empty
                // msg means the lookup failed, so no row is added for that entry.
                ItemProc v = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("PO", Sess.User.ID, Sess.User.OperBranchId, null, null, supplierid, null, barcode, "0", 0, out msg, "", "");
                if (!string.IsNullOrEmpty(msg) && msg != "")
                {
                    sbMsg.Append(msg);
                }
                else
                {
                    DataRow dr = dt.NewRow();
                    dr["ItemId"] = v.Id;
                    dr["Barcode"] = v.Barcode;
                    dr["ItemName"] = v.Name;
                    dr["UnitName"] = v.UnitName;

                    dr["Size"] = v.Size;
                    // Only the quantity comes from the input; all prices, the difference and the
                    // amount start at zero.
                    dr["NewPurchasePrice"] = 0;
                    dr["PurchasePrice"] = 0;
                    dr["Difference"] = 0;
                    dr["ActualQty"] = qty;
                    dr["SubAmt"] = 0;
                    dr["Memo"] = v.Memo;

                    if (bAutoMerge)
                    {
                        DataRow ndr = dr;
                        // Instead of appending, MergeRows is given the key columns and the value
                        // columns, so a repeated item can be combined with a row already in dt.
                        DbUtil.MergeRows(dt, ndr, "ItemId,Barcode,UnitName,NewPurchasePrice,PurchasePrice", "Difference,ActualQty,SubAmt");
                    }
                    else
                    {
                        dt.Rows.Add(dr);
                    }
                }
            }

            // Messages from failed lookups are concatenated with no separator, and Status stays 1
            // even when some entries failed.
            if (sbMsg.Length > 0)
                result.Msg = sbMsg.ToString();

            result.Data = dt;

            return result;

        }

        [System.Web.Http.HttpPost]
        public ObjResult GetSaleDetail(dynamic obj)
        {
            ObjResult result = new ObjResult() { Status = 1 };
            string ids = obj.Ids;

            string SupplierId = obj.SupplierId;//供应商

            string beginDate = obj.BeginDate;//开始日期
            string endDate = obj.EndDate;//结束日期
            string docNo = obj.VoucherId;
            string marginTyleFlag = obj.MarginTyle;
            string taskid = obj.BranchId;
            // Builds a quoted SQL list from the branch ids: "A;B" becomes "'A','B'", with any
            // single quotes inside an id doubled.
            string taskids = "";
            if (!string.IsNullOrEmpty(taskid))
            {
                foreach (string item in taskid.Split(new char[] { ';' }))
                    taskids += "'" + item.Replace("'", "''") + "',";
                taskids = taskids.TrimEnd(new char[] { ',' });
            }
            DataTable dt = new DataTable();

            if (marginTyleFlag == "0")
            {
                if (BaseUtil.VarToDate(beginDate) > BaseUtil.VarToDate(endDate))
                {
                    result.Status = 0;
                    result.Msg = "开始日期不能大于结束日期！";
                    return result;
                }

                // Dates are cut to day precision, and " 23:59:59" is added to the end date so that
                // the whole last day is included.
                dt = EntityBiz<PromotionMarginBiz, PromotionMargin>.Proxy.GetDetailFromRetail(SupplierId, BaseUtil.VarToDate(beginDate).ToString("yyyy-MM-dd"), BaseUtil.VarToDate(endDate).ToString("yyyy-MM-dd") + " 23:59:59", taskids, docNo);
            }
            else if (marginTyleFlag == "1")
            {
                // Stock mode ignores the dates and voucher number and passes the supplier id
                // through DelBracket first.
                dt = EntityBiz<PromotionMarginBiz, PromotionMargin>.Proxy.GetDetailFromStock(StrUtil.DelBracket(SupplierId), taskids);
            }

            var tabel = GetTable();
            // A margin type other than "0" or "1" leaves dt empty, so it also ends with this "no
            // data" result.
            if (dt.Rows.Count <= 0)
            {
                result.Status = 0;
                result.Msg = "没有需要提取的数据！";
                return result;
            }
            // Copies the columns into the GetTable layout; FlowId, UnitFactor and Memo stay empty.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow newdr = tabel.NewRow();
                newdr["ItemId"] = dt.Rows[i]["ItemId"];
                newdr["Barcode"] = dt.Rows[i]["Barcode"];
                newdr["ItemName"] = dt.Rows[i]["ItemName"];
                newdr["UnitName"] = dt.Rows[i]["UnitName"];
                newdr["Size"] = dt.Rows[i]["Size"];
                newdr["PurchasePrice"] = dt.Rows[i]["PurchasePrice"];
                newdr["NewPurchasePrice"] = dt.Rows[i]["NewPurchasePrice"];
                newdr["Difference"] = dt.Rows[i]["Difference"];
                newdr["ActualQty"] = dt.Rows[i]["ActualQty"];
                newdr["SubAmt"] = dt.Rows[i]["SubAmt"];
                tabel.Rows.Add(newdr);
            }
            result.Data = tabel;
            return result;
        }

        /// <summary>
        /// Supplies items for the combo box lookup: the query text picks either one exact barcode,
        /// a generic condition, or one flagged item id.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string supplierObj = obj.Param.SupplierId;
            string supplierId = BaseUtil.DecodeKeyAsStr(supplierObj);

            // An empty SelectItemParams XML document is decoded to get a default parameter object,
            // and the pager asks for the first page with a page size of 1.
            var pargam = "<?xml version='1.0' encoding='utf-16'?> \r\n                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            var par = new EntityParams
            {
                PagerInfo = new PagerInfo
                {
                    ActiveIndex = 0,
                    PageSize = 1
                },
                SqlFilter = pargam
            };
            SelectItemParams queryPar = StrUtil.DecodeParams(par.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            queryPar.SheetType = "PM";
            queryPar.OperId = Sess.User.ID;
            queryPar.OperBranchId = Sess.User.OperBranchId;
            queryPar.BranchId = Sess.User.OperBranchId;
            queryPar.SupplierId = supplierId;

            string queryParam = obj.QueryParam.FieldValue;

            DataTable dtIQ = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(queryParam, false, "", "");
            // When the text matches exactly one item, the search is narrowed to that barcode, with
            // single quotes doubled; otherwise GetValueToSql builds the condition under the "cb"
            // key.
            if (dtIQ.Rows.Count == 1)
            {
                queryPar.SQL = string.Format(" and Item.Barcode = '{0}'", Convert.ToString(dtIQ.Rows[0]["Barcode"]).Replace("'", "''"));

            }
            else
            {
                queryPar.SQL = Share.GetValueToSql(queryParam, "cb");
            }


            if (dtIQ.Rows.Count > 0)
            {
                // A row flagged "1" overrides the condition above: the search is pinned to that
                // item's id and the supplier filter is cleared. Only the first flagged row is
                // used.
                var flaggedRows = dtIQ.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();

                if (flaggedRows.Count > 0)
                {
                    queryPar.SQL = string.Format(" and Item.Id = '{0}' ", Convert.ToString(flaggedRows[0]["Id"]).Replace("'", "''"));
                    queryPar.SupplierId = null;
                }
            }

            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(par.PagerInfo, queryPar);


        }

        #region 销售重构
        private DataTable GetTable()
        {
            // Columns added by name are string columns, so numbers stored in them, such as
            // quantities, are held as text.
            DataTable dt = new DataTable
            {
                Columns =
                {
                    "FlowId","ItemId","Barcode", "ItemName", "UnitName", "Size", "UnitFactor" ,"PurchasePrice","NewPurchasePrice", "Difference", "ActualQty", "SubAmt", "Memo"
                }
            };
            return dt;
        }
        #endregion

    }
}
