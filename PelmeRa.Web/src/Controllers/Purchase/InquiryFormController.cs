/*
 * Drives the purchase inquiry sheet pages on top of SheetPageController. It builds the list
 * filter, stamps new sheets with the current operator, and on save drops zero-quantity details and
 * assigns an XJ sheet number. OnValidate checks the memo length, and OnApprove hands approval to
 * InquiryFormBiz. For item entry, OnGetDataById passes a semicolon-separated list of item codes
 * with optional "$quantity" suffixes to GetItemBySheetType, which fills a table shaped by
 * GetTable. cb_InitializeDataSource narrows an item lookup to an exact match when the input
 * resolves to a single item, and SupplierNext returns the chosen supplier with a validity date one
 * month ahead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Text;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using System.Data;
using Newtonsoft.Json;
using System.Data.OleDb;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Purchase
{
    public class InquiryFormController : SheetPageController<Model.InquiryForm>
    {
        protected override string GetFuncId()
        {
            return "0209";
        }

        /// <summary>
        /// Starts from " 1=1 " so that every condition can be appended with a leading AND. When obj
        /// is null, only the type, visibility and approval clauses below apply.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string sqlFilter = " 1=1 ";
            if (obj != null)
            {
                SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(obj.Id));
                SqlUtil.AndQSame(ref sqlFilter, "a.SupplierId", BaseUtil.VarToStr(obj.SupplierId));
                SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.VarToStr(obj.OperId));
                // Default bounds are a fixed early date and ten years from today, so a missing
                // bound still gives a closed range. For example, a query with only OperDateFrom
                // runs from that date to today plus ten years.
                DateTime MyOperDateFrom = BaseUtil.VarToDate("1991-01-01");
                DateTime MyOperDateTo = DateTime.Today.AddYears(10);
                string OperDateFrom = BaseUtil.VarToStr(obj.OperDateFrom);
                string OperDateTo = BaseUtil.VarToStr(obj.OperDateTo);
                if (OperDateFrom != "" && OperDateFrom != null)
                    MyOperDateFrom = BaseUtil.VarToDate(OperDateFrom);
                if (OperDateTo != "" && OperDateTo != null)
                    MyOperDateTo = BaseUtil.VarToDate(OperDateTo);
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", MyOperDateFrom.ToString("yyyy-MM-dd"),
                    MyOperDateTo.ToString("yyyy-MM-dd"));

                SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));
            }
            

            // Always limits results to XJ sheets that the current user either operated or whose
            // SalesMan is returned by the SQL function for that user. Single quotes in the user id
            // are doubled so the id cannot end the string literal early.
            string MultiSQL = " and  a.Type='XJ' ";
            MultiSQL += string.Format(" AND (A.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan('{0}')) or a.OperId='{0}') ", (Sess.User.ID ?? "").Replace("'", "''"));

            // The multi-stage approval clause for this entity type and user is appended last,
            // after all the other conditions.
            MultiSQL += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);
            sqlFilter += MultiSQL;
            return sqlFilter;
        }

        /// <summary>
        /// Supplies the list page with its default query date range, taken from the current user's
        /// settings.
        /// </summary>
        protected override object OnLoadListPage()
        {
            string beginDate = this.user.SheetQueryDaysBegin;
            string endDate = this.user.SheetQueryDaysEnd;
            return new { BeginDate = beginDate, EndDate = endDate };
        }

        protected override object OnLoadPage(Model.InquiryForm entity)
        {
            return "";
        }

        /// <summary>
        /// A new sheet gets the current time and the logged-in operator's id, name and organ
        /// number.
        /// </summary>
        protected override void OnNewEntity(Model.InquiryForm entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
        }

        protected override void OnSaveEntity(Model.InquiryForm entity)
        {
            //删除数量为0的单据明细
            entity.Details.RemoveAll(o => BaseUtil.Dequal(o.PurchaseQty, 0));

            // A sheet number is generated only for new entities, so an edit keeps its Id. Setting
            // Type to XJ matches the filter in OnSqlFilter.
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("XJ", Sess.User.OrganNo);
                entity.Type = "XJ";
            }
        }

        /// <summary>
        /// Returns Status 0 with a message when Memo is longer than 100 characters. A null or empty
        /// memo passes, and any passing entity gets Status 1.
        /// </summary>
        protected override ObjResult OnValidate(Model.InquiryForm entity)
        {
            ObjResult res = new ObjResult { Status = 0, Msg = "" };
            if (!string.IsNullOrEmpty(entity.Memo))
            {
                if (entity.Memo.Length > 100)
                {
                    res.Msg = "备注长度不能超过100位字符（50个汉字）。";
                    return res;
                }
            }
            res.Status = 1;
            return res;
        }

        /// <summary>
        /// Always reports Status 1 when Approve returns. An exception thrown from Approve
        /// propagates to the caller.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult res = new ObjResult();
            InquiryFormBiz.Proxy.Approve(id, true, Sess.User.ID);
            res.Status = 1;
            return res;
        }

        [HttpPost]
        public object SupplierNext(dynamic obj)
        {
            string supplierId = obj.supplierId;
            // A missing supplierId returns Status 0 before any supplier is loaded.
            if (string.IsNullOrEmpty(supplierId))
            {
                return new { res = new ObjResult { Status = 0, Msg = "没有供应商数据" } };
            }
            Supplier supplier = SupplierBiz.Proxy.Load(supplierId);

            string salesManAndName = BaseUtil.EncodeKey(supplier.SalesMan, supplier.SalesManName);

            // The validity date is one month from now with the time dropped. AddMonths clamps to
            // the last day of a shorter month, and the result is formatted as yyyy-MM-dd.
            DateTime StandardDate = DateTime.Now.AddMonths(1);
            DateTime newDate = new DateTime(StandardDate.Year, StandardDate.Month, StandardDate.Day);
            String validDate = newDate.ToString("yyyy-MM-dd");

            return new
            {
                Supplier = supplier,
                validDate = validDate,
                sellWay = supplier.SellWay,
                res = new ObjResult { Status = 1, Msg = "" }
            };
        }

        /// <summary>
        /// 通过编号加载一个实体对象（主表和子表数据）。
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="param">SelectItemParams</param>
        /// <returns>
        /// returns ObjResult。
        /// </returns>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // queryParam.Id carries the entered item text, which is passed on as str_item.
            string sheetNo = queryParam.Id;
            string items = param.SheetType;
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, items, sheetNo, param);
        }

        /// <summary>
        /// 根据输入数据的类型(条码、商品名、拼音等)，取出唯一商品，形成一个实体对象。
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="str_item"></param>
        /// <param name="param"></param>
        /// <returns>返回ObjResult </returns>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            StringBuilder sbText = new StringBuilder(); //扫码的文本

            // Entries are separated by ';', and each may end in '$' followed by a quantity.
            string[] sArray = str_item.Split(';');

            string supplierId = param.SupplierId;
            string branchId = param.BranchId;
            //单据明细是否自动合并重复商品（1-合并 ; 0-不合并）
            string itemIsEmerged = SysSettingBiz.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value;
            for (int i = 0; i < sArray.Length; i++)
            {
                string str_items;
                // LastIndexOf > 0 means a '$' appears after the first character. "6901234$12"
                // yields item text "6901234" and quantity 12. Text without a '$', or with '$' only
                // at position 0, is trimmed and given quantity 0. Text before a '$' is not
                // trimmed.
                if (sArray[i].LastIndexOf('$') > 0)
                    str_items = sArray[i].Substring(0, sArray[i].LastIndexOf('$'));
                else
                    str_items = sArray[i].Trim();
                double qty = BaseUtil.VarToFloat(sArray[i].LastIndexOf('$') > 0
                    ? sArray[i].Substring(sArray[i].LastIndexOf('$') + 1)
                    : "0");
                string err;
                // Each entry is resolved separately for sheet type XJ and the given supplier. An
                // error text is collected instead of adding a row, so one bad entry does not stop
                // the rest.
                ItemProc item = ItemBiz.Proxy.ItemByProc("XJ", Sess.User.ID, Sess.User.OperBranchId, null, null,
                    supplierId.Trim(), null, str_items, "0", 0, out err);
                if (!string.IsNullOrEmpty(err) && err != "")
                {
                    sbText.Append(err);
                }
                else
                {
                    DataRow dRow = dt.NewRow();
                    dRow["ItemId"] = item.Id;
                    dRow["Barcode"] = item.Barcode;
                    dRow["ItemName"] = item.Name;
                    dRow["UnitId"] = item.UnitId;
                    dRow["Size"] = item.Size;
                    dRow["UnitName"] = item.UnitName;
                    dRow["PurchaseQty"] = qty;
                    // Price and subtotal start at 0 and are left for the user to fill in.
                    dRow["ActualPrice"] = 0;
                    dRow["SubAmt"] = 0;
                    dRow["Memo"] = item.Memo;
                    dt.Rows.Add(dRow);
                }
            }
            // Status is always 1. Msg carries the joined error texts of any entries that failed to
            // resolve.
            return new ObjResult { Status = 1, Msg = sbText.ToString(), Data = dt };
        }

        /// <summary>
        /// 通过商品唯一码查询商品相关信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string supplierId = obj.Param.SupplierId;

            // An empty serialized SelectItemParams is decoded into a fresh parameter object. The
            // pager asks for the first page with a page size of 1.
            string selectItemParams =
                @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams entityPara = new EntityParams();
            entityPara.PagerInfo = new PagerInfo
            {
                ActiveIndex = 0,
                PageSize = 1
            };
            entityPara.SqlFilter = selectItemParams;
            SelectItemParams param = StrUtil.DecodeParams(entityPara.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            param.SheetType = "XJ";
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;
            param.BranchId = Sess.User.OperBranchId;
            // The supplier restriction applies only when the Purchase_Manage_ItemSup setting for
            // the user's organ is "1". The supplier id arrives in key form and is decoded first.
            if(SysSettingBiz.Proxy.LoadByKey("Purchase_Manage_ItemSup",Sess.User.OrganNo).Value == "1")
            {
                param.SupplierId = BaseUtil.DecodeKeyAsStr(supplierId);
            }
            string queryParam = obj.QueryParam.FieldValue;

            // When exactly one row matches, the query becomes an exact barcode match and the
            // supplier restriction is dropped. Otherwise Share.GetValueToSql builds the filter
            // from the raw input.
            DataTable dt = ItemBiz.Proxy.GetItemIdBarcode(queryParam);
            //通过商品唯一码查询到唯一数据直接进行精确查询
            if (dt.Rows.Count == 1)
            {
                param.SQL = string.Format(" and Item.Barcode = '{0}'", dt.Rows[0]["Barcode"].ToString().Replace("'", "''"));
                param.SupplierId = null;
            }
            else
            {
                //对队列的商品进行过滤查询
                param.SQL = Share.GetValueToSql(queryParam, "cb");
            }
            //说明原来的查询条件已为已经转换为唯一码特征
            if (dt.Rows.Count > 0)
            {
                // A row with flag "1" overrides both earlier branches. The first such row's Id and
                // Barcode become an exact match, and the supplier restriction is cleared.
                List<DataRow> dataRows = dt.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (dataRows.Count > 0)
                {
                    param.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", dataRows[0]["Id"].ToString().Replace("'", "''"), dataRows[0]["Barcode"].ToString().Replace("'", "''"));
                    param.SupplierId = null;
                }
            }
            return ItemBiz.Proxy.ListItemByProc(entityPara.PagerInfo, param);
        }

        /// <summary>
        /// 获取进货询价单数据源格式
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {
            // All columns are untyped and default to string. FlowId is part of the shape, but
            // GetItemBySheetType never fills it.
            DataTable dt = new DataTable();
            dt.Columns.Add("FlowId");
            dt.Columns.Add("ItemId");
            dt.Columns.Add("Barcode");
            dt.Columns.Add("ItemName");
            dt.Columns.Add("UnitId");
            dt.Columns.Add("UnitName");
            dt.Columns.Add("Size");
            dt.Columns.Add("PurchaseQty");
            dt.Columns.Add("ActualPrice");
            dt.Columns.Add("SubAmt");
            dt.Columns.Add("Memo");
            return dt;
        }

        
    }
}
