/*
 * Handles quotation sheets of type "BJ" by plugging into the hooks of the SheetPageController
 * base: list filtering, defaults for a new sheet, validation, numbering on save, and approval.
 * OnValidate checks the memo length, the validity date and duplicate item/barcode rows. For users
 * with SalesPriceLowerRateFlag set, it also checks how far each entered price falls below the
 * sales price that ItemBiz.Proxy.ItemByProc returns. OnGetDataById and cb_InitializeDataSource
 * turn scanned or typed input into item rows. The first fills the column layout from GetTable; the
 * second builds SelectItemParams for ListItemByProc. The SQL fragments and item lookups are scoped
 * to the session user.
 */
namespace PelmeRa.Web.Controllers.Sales
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Web.Http;
    using LanteTec.Model;
    using MireLio.Common;
    using ZalvoRa.Core;
    using TellaVan.Model;
    using PelmeRa.Bll;
    using PelmeRa.Bll.DictTable;
    using PelmeRa.Model;
    using PelmeRa.Web.Controllers.Page;
    using PelmeRa.Web.Models;
    using GalvaVio.Web;

    public class QuotationFormController : SheetPageController<QuotationForm>
    {
        #region 初始化(重写目标方法)
        /// <summary>
        /// 功能编码（报价明细单：0509）
        /// </summary>
        /// <returns>String</returns>
        protected override string GetFuncId()
        {
            //报价明细单
            return "0509";
        }
        /// <summary>
        /// 订单加载列表页时触发，可以给参数赋默认值
        /// </summary>
        /// <returns>目标对象</returns>
        protected override object OnLoadListPage()
        {
            // The list page's default query range comes from the user's own settings, so each user
            // opens the list with their configured begin and end days.
            string days1 = this.user.SheetQueryDaysBegin;
            string days2 = this.user.SheetQueryDaysEnd;
            return new
            {
                days1 = days1,
                days2 = days2
            };
        }

        /// <summary>
        /// 筛选过滤(重写目标方法)
        /// </summary>
        /// <param name="obj">参数</param>
        /// <returns>SQL脚本</returns>
        protected override string OnSqlFilter(object obj)
        {
            dynamic qParam = obj;
            string id = (string)qParam.Id;
            string name = (string)qParam.OperName;  // 经办人姓名筛选
            string operDateFrom = (string)qParam.OperDateFrom;
            string operDateTo = (string)qParam.OperDateTo;
            string applyFlag = (string)qParam.ApproveFlag;
            string customerId = (string)qParam.CustomerId;
            // The filter always starts with the sheet type, so only quotation rows match. Each
            // later SqlUtil call appends an AND clause to this string in place through the ref
            // parameter.
            string sql = " a.Type='BJ' ";
            SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(id));
            SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.DecodeKeyAsStr(name));
            SqlUtil.AndQSame(ref sql, "a.CustomerId", customerId);
            // Blank dates widen the range instead of dropping the condition: a missing start
            // becomes 2000-01-01 and a missing end becomes ten years after today. A query with
            // neither date therefore still gets a bounded OperDate clause.
            DateTime dtFrom = string.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
            DateTime dtTo = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);
            SqlUtil.AndQSmallDate(ref sql, "a.OperDate", dtFrom.ToString("yyyy-MM-dd"), dtTo.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(applyFlag));
            // Limits results to sheets whose SalesMan appears in Sys_Fn_Select_OperatorSaleMan for
            // the current user, or sheets the user entered. SqlEscape doubles any single quotes in
            // the user ID before it is placed inside the quoted literal.
            sql += string.Format(" AND (A.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan('{0}')) or a.OperId='{0}') ", SqlEscape(Sess.User.ID));
            // Appends the multi-stage approval clause for this entity type and user after the base
            // filter, so the approval rules narrow the rows already selected above.
            sql += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);
            return sql;
        }

        /// <summary>
        /// 订单加载页面时触发
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns>目标对象</returns>
        protected override object OnLoadPage(QuotationForm entity)
        {
            // The "1=1" condition loads every row of the price-flag dictionary, and the page
            // receives it as priceFlag.
            DataTable dtPriceFlag = DictTableBiz.Proxy.GetDict("CustomerItemPrice_PriceFlag", "1=1");
            return new { priceFlag = dtPriceFlag };
        }
        /// <summary>
        /// 新增单据时触发
        /// </summary>
        /// <param name="entity">实体</param>
        protected override void OnNewEntity(QuotationForm entity)
        {
            // A new sheet is stamped with the current user as operator, together with that user's
            // organisation and operating branch.
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.BranchId = Sess.User.OperBranchId;

            // Formatting the date as text and parsing it back drops the time part. ValidityDate
            // becomes midnight today, which passes the "not before today" check in OnValidate.
            var date = DateTime.Now.ToString("yyyy-MM-dd");
            entity.ValidityDate = Convert.ToDateTime(date);
        }
        /// <summary>
        /// 保存前触发验证
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns>操作结果</returns>
        protected override ObjResult OnValidate(QuotationForm entity)
        {
            // Status stays 0 on every early return, and each return carries only the first problem
            // found. Status becomes 1 only after all checks pass.
            var result = new ObjResult { Status = 0, Msg = "" };

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }

            // 有效期
            DateTime dtValidity = BaseUtil.VarToDate(entity.ValidityDate);
            // Only the date part of now is compared, so a validity date of today is accepted and
            // yesterday is rejected.
            DateTime day = DateTime.Now;
            var now = day.Date;
            if (dtValidity < now)
            {
                result.Msg = "输入的有效期小于当前日期";
                return result;
            }

            //报价明细单商品不能重复
            foreach (var entry in entity.Details)
            {
                // Each row is counted against all rows with the same ItemId and Barcode. For
                // example, two rows both holding item "A" with barcode "1" give a count of 2, and
                // the first of them is reported. The same item with a different barcode does not
                // count as a duplicate.
                var count = entity.Details.Where(t => t.ItemId == entry.ItemId && t.Barcode == entry.Barcode).Count();
                if (count > 1)
                {
                    result.Msg = "商品[" + entry.ItemId.Trim() + "]条码[" + entry.Barcode.Trim() + "]重复";
                    return result;
                }
            }
            //报价调单价权限验证
            if (Sess.User.SalesPriceLowerRateFlag)
            {
                string message;
                foreach (QuotationFormEntry data in entity.Details)
                {
                    // The item is looked up again for this customer, so the reference price is the
                    // current SalesPrice rather than the value stored on the row. A non-empty
                    // message from the lookup stops validation with that message.
                    ItemProc itemCard = ItemBiz.Proxy.ItemByProc("BJ", Sess.User.ID, Sess.User.OperBranchId, null, null, null, entity.CustomerId, data.ItemId, null, 0, out message, "", "");
                    if (!String.IsNullOrEmpty(message) && message != "")
                    {
                        result.Msg = message;
                        return result;
                    }
                    double dRetailPrice = itemCard.SalesPrice;
                    double dLowerRate = Sess.User.SalesPriceLowerRate;
                    // Only prices below the sales price are checked; equal or higher prices always
                    // pass.
                    if (data.ActualPrice < dRetailPrice)
                    {
                        // When BaseUtil.Dequal reports the user's lower rate as equal to 0, any
                        // reduction is refused.
                        if (BaseUtil.Dequal(dLowerRate, 0, 4))
                        {
                            result.Msg = "您没有调低单价的权限，商品[" + data.ItemId.Trim()+"]" + data.ItemName.Trim() + "原单价是" + dRetailPrice.ToString() + "，录入单价是" + data.ActualPrice.ToString() + "。";
                            return result;
                        }
                        else if (data.ActualPrice < (1 - dLowerRate / 100) * dRetailPrice)
                        {
                            result.Msg = "您已经低于调价权限范围，商品[" + data.ItemId.Trim() + "]" + data.ItemName.Trim() + "原单价是" + dRetailPrice.ToString() + "，录入单价是" + data.ActualPrice.ToString() + "。";
                            return result;
                        }
                    }
                }
            }

            result.Status = 1;
            return result;
        }
        /// <summary>
        /// 保存单据时触发
        /// </summary>
        /// <param name="entity">实体</param>
        protected override void OnSaveEntity(QuotationForm entity)
        {
            if (entity.IsNewEntity)
            {
                // The sheet number and type are set before base.OnSaveEntity runs, so the base
                // save receives them on the new sheet. Existing sheets keep their Id.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("BJ", Sess.User.OrganNo);
                entity.Type = "BJ";
            }

            base.OnSaveEntity(entity);
        }
        /// <summary>
        /// 单据审核操作
        /// </summary>
        /// <param name="id">目标主索引</param>
        /// <returns>操作结果</returns>
        protected override ObjResult OnApprove(string id)
        {
            // Status is set to 1 once QuotationFormBiz.Proxy.Approve returns. An exception from
            // Approve propagates instead of producing a result.
            ObjResult result = new ObjResult();

            // 报价单审核处理
            QuotationFormBiz.Proxy.Approve(id, true, Sess.User.ID);

            result.Status = 1;
            return result;
        }
        /// <summary>
        /// 选择客户
        /// </summary>
        /// <param name="CustomerId">客户编号</param>
        /// <returns>业务员编号，业务员名称</returns>
        [HttpGet]
        public dynamic SelectCustomer(string CustomerId)
        {
            // An empty CustomerId returns empty salesman fields without loading a customer.
            string SalesManId = "";
            string SalesManName = "";
            if (!string.IsNullOrEmpty(CustomerId))
            {
                Customer customer = CustomerBiz.Proxy.Load(CustomerId);
                SalesManId = customer.SalesMan;
                SalesManName = customer.SalesManName;
            }
            return new { SalesManId = SalesManId, SalesManName = SalesManName };
        }
        /// <summary>
        /// 重写目标方法，读取数据
        /// </summary>
        /// <param name="queryParam">查询参数</param>
        /// <returns>获取实体的代理对象（datatable或entityobject）</returns>
        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            string strItem = (string)queryParam.Id;

            // The scanned text comes from queryParam and the sheet type from param. param is
            // passed on so GetItemBySheetType can read CustomerId.
            string sheetType = (string)param.SheetType;
            DataTable dt = GetTable();

            return GetItemBySheetType(dt, sheetType, strItem, param);
        }

        /// <summary>
        /// 根据扫描内容读取报价商品数据
        /// </summary>
        /// <param name="dt">数据集</param>
        /// <param name="sheetType">单据类型</param>
        /// <param name="strItem">扫描内容</param>
        /// <param name="param">查询参数</param>
        /// <returns>返回数据集</returns>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string strItem, dynamic param)
        {
            StringBuilder sber = new StringBuilder();
            string customerId = (string)param.CustomerId;

            // The input may hold several codes separated by ';'. Each code is trimmed and looked
            // up separately, for example "A01; A02" gives two lookups. An empty part is still
            // passed to the lookup.
            string[] strArr = strItem.Split(';');
            for (int i = 0; i < strArr.Length; i++)
            {
                string message;
                ItemProc itemCard = ItemBiz.Proxy.ItemByProc("BJ", Sess.User.ID, Sess.User.OperBranchId, null, null, null, customerId, strArr[i].Trim(), null, 0, out message, "", "");
                // A code whose lookup returns a message adds no row, and later codes are still
                // processed.
                if (!String.IsNullOrEmpty(message) && message != "")
                {
                    sber.Append(message);
                }
                else
                {
                    DataRow dr = dt.NewRow();
                    dr["ItemId"] = itemCard.Id;
                    dr["Barcode"] = itemCard.Barcode;
                    dr["ItemName"] = itemCard.Name;
                    dr["UnitId"] = itemCard.UnitId;
                    dr["UnitName"] = itemCard.UnitName;
                    dr["UnitFactor"] = itemCard.UnitFactor;
                    dr["Size"] = itemCard.Size;
                    // ActualPrice starts at the item's SalesPrice for the customer. This is the
                    // price OnValidate later compares against when it checks reductions.
                    dr["ActualPrice"] = itemCard.SalesPrice;
                    dr["RetailPrice"] = itemCard.RetailPrice;
                    dr["Memo"] = itemCard.Memo;
                    dt.Rows.Add(dr);
                }

            }
            // Msg is always empty here, and Data holds only the rows that were found.
            ObjResult result = new ObjResult
            {
                Msg = "",
                Data = dt
            };

            return result;
        }
        /// <summary>
        /// 重写目标选择框数据点击确定之后执行的方法，设置需要返回的datatable
        /// </summary>
        /// <param name="obj">参数</param>
        /// <returns>选择框返回的数据</returns>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string customerId = (string)obj.Param.CustomerId;//查询参数中的客户编号

            // Decoding this empty XML document gives a SelectItemParams with default values, which
            // the lines below fill in for this sheet and user.
            string strXml = @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

            EntityParams eParams = new EntityParams();
            // The pager asks for page index 0 with a page size of 1.
            eParams.PagerInfo = new PagerInfo()
            {
                ActiveIndex = 0,
                PageSize = 1,

            };
            eParams.SqlFilter = strXml;

            SelectItemParams sip = (SelectItemParams)StrUtil.DecodeParams(eParams.SqlFilter, typeof(SelectItemParams));
            sip.SheetType = "BJ";
            sip.OperId = Sess.User.ID;
            sip.OperBranchId = Sess.User.OperBranchId;
            sip.BranchId = Sess.User.OperBranchId;
            sip.CustomerId = BaseUtil.DecodeKeyAsStr(customerId);

            string strWord = (string)obj.QueryParam.FieldValue;
            // The typed word is first matched against item IDs and barcodes.
            DataTable dtBarcode = ItemBiz.Proxy.GetItemIdBarcode(strWord, false, "", "");
            if (dtBarcode.Rows.Count == 1)
            {
                // When exactly one row matches, the filter is narrowed to that barcode. Otherwise
                // Share.GetValueToSql builds a general filter from the word.
                sip.SQL = string.Format(" and Item.Barcode = '{0}'", SqlEscape(dtBarcode.Rows[0]["Barcode"]));
            }
            else
            {
                sip.SQL = Share.GetValueToSql(strWord, "cb");
            }
            //如果查询到了数据，且数据中存在完全匹配的数据，则只返回完全匹配的数据
            if (dtBarcode.Rows.Count > 0)
            {
                // Rows flagged "1" take precedence over the filter chosen above. For example, if
                // three rows match and only the second has flag "1", the filter becomes that row's
                // Id and Barcode.
                List<DataRow> dRow = dtBarcode.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (dRow.Count > 0)
                {
                    sip.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", SqlEscape(dRow[0]["Id"]), SqlEscape(dRow[0]["Barcode"]));
                    sip.SupplierId = null;//防止完全匹配的数据的进货单位和当前的条码进货单位不一致导致无法通过代理的ListItemByProc方法取到数据
                }
            }

            return ItemBiz.Proxy.ListItemByProc(eParams.PagerInfo, sip);
        }

        #endregion

        #region 私有函数
        /// <summary>
        /// 返回Datatable数据集
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {

            // Columns added by name are string columns. GetItemBySheetType writes its values into
            // these columns by name.
            return (new DataTable()
            {
                Columns = 
                {
                 "ItemId",
                 "Barcode",
                 "ItemName",
                "UnitId",
                "UnitName",
                "Size",
                "UnitFactor",
                "ActualPrice",
                "RetailPrice",
                "Memo"
                } 
            });
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">值</param>
        /// <returns>转义后的字符串</returns>
        private static string SqlEscape(object value)
        {
            // A null value becomes an empty string, and each single quote becomes two, so O'Neil
            // becomes O''Neil.
            return Convert.ToString(value).Replace("'", "''");
        }
        #endregion
    }
}
