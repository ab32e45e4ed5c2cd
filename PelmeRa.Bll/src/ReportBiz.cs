/*
 * Builds report queries for purchase, stock, account, retail, member, analysis, message and
 * stocktaking reports, runs each through the shared Session as a stored-procedure call, and
 * returns the resulting DataTable. Most query methods follow one pattern: copy filter fields from
 * a params object onto a procedure object, turn the optional IPagerInfo's zero-based page index
 * into a one-based page number, execute, push the total row count back into the pager, and
 * optionally pass a second result table out through DataTableRef. The custom report path first
 * loads a ReportConfig to learn the procedure name, then fills named parameters from a dictionary.
 * Setup, initialisation and settlement members either run parameter-only procedures or forward to
 * a ReportDao obtained from the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PelmeRa.Dal.Report;
using PelmeRa.Model;
using LanteTec.Bll;
using ZalvoRa.Core;
using System.Linq;
using LanteTec.Dal;
using PelmeRa.Model.Report;
using PelmeRa.Model.Params;


namespace PelmeRa.Bll
{
    /// <summary>
    /// 报表业务
    /// </summary>
    public class ReportBiz : DataBiz<ReportBiz>
    {
        #region 采购报表

        /// <summary>
        /// 采购明细查询
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryPurchase2(IPagerInfo info, QueryPurchaseParams ps)
        {
            //构造参数对象
            QueryPurchase get = new QueryPurchase();

            // Each filter field is copied across unchanged; nothing is trimmed or defaulted here,
            // so empty or null values reach the procedure as the caller left them.
            get.Id = ps.Id;
            get.Barcode = ps.Barcode;
            get.Name = ps.Name;
            get.Size = ps.Size;
            get.real_qty = ps.real_qty;
            get.real_amt = ps.real_amt;

            // The pager index is zero-based while the procedure takes a one-based page number, so
            // index 0 is sent as page 1. This method dereferences info without a null check, so a
            // null pager throws here.
            get.current_page = info.GetActiveIndex() + 1;
            get.page_size = info.GetPageSize();

            //执行调用
            DataSet ds = Session.GetProcDataSet(get);

            //取总记录数
            info.SetRecordCount(ds.Tables[1].Rows[0]["total_rows"].VarToInt());

            // The result set is read by position: table 1, row 0 supplies total_rows for the
            // pager, and table 2 holds the page of rows. Table 0 is not used. If fewer than three
            // tables come back, or table 1 has no row, these indexers throw.
            return ds.Tables[2];
        }

        /// <summary>
        /// 进货单商品明细汇总表
        /// </summary>
        /// <param name="info"></param>
        /// <param name="note"></param>
        /// <returns></returns>
        public virtual DataTable GetReceivingNoteDetails(IPagerInfo info, ReceivingNoteDetailParams note)
        {
            //构造参数对象
            ReceivingNoteDetail get = new ReceivingNoteDetail();
            // Date range, item, supplier, sheet and operator filters go straight through, in the
            // same shape as the purchase detail query above.
            get.BeginDate = note.BeginDate;
            get.EndDate = note.EndDate;
            get.ItemNO = note.ItemNO;
            get.ItemSubNO = note.ItemSubNO;
            get.ItemName = note.ItemName;
            get.SupplierNo = note.SupplierNo;
            get.SheetNO = note.SheetNO;
            get.OperNO = note.OperNO;
            // One-based page number from the zero-based pager index. For example, index 2 with a
            // page size of 20 requests page 3 of 20 rows.
            get.current_page = info.GetActiveIndex() + 1;
            get.page_size = info.GetPageSize();

            //执行调用
            DataSet ds = Session.GetProcDataSet(get);
            //取总记录数
            info.SetRecordCount(ds.Tables[1].Rows[0]["total_rows"].VarToInt());
            // Expects the same three-table layout as GetQueryPurchase2: the count in table 1 and
            // the rows in table 2.
            return ds.Tables[2];
        }

        #endregion

        #region 采购报表

        /// <summary>
        /// 采购单大中类别明细
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public virtual DataTable GetPurchaseCls(IPagerInfo info, PurchaseClsParams ps)
        {
            //构造参数对象
            PurchaseCls get = new PurchaseCls();

            // Only the date range, supplier and branch come from ps. Paging is taken from info,
            // which must not be null here.
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.EndDate;
            get.SupplierId = ps.SupplierId;
            get.BranchId = ps.BranchId;
            // The class level is fixed to "1" whatever ps holds, so this method cannot be used to
            // query another level.
            get.ClsLevel = "1";
            get.current_page = info.GetActiveIndex() + 1;
            get.page_size = info.GetPageSize();

            //执行调用
            DataSet ds = Session.GetProcDataSet(get);

            //取总记录数
            info.SetRecordCount(ds.Tables[1].Rows[0]["total_rows"].VarToInt());

            // Same positional layout as the other purchase queries: the count in table 1 and the
            // rows in table 2.
            return ds.Tables[2];
        }

        /// <summary>
        /// 实时库存查询
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryStock(IPagerInfo info, QueryStockParams ps, DataTableRef tableRef = null)
        {
            // The report id is hard-coded, so this QueryStock object runs the item stock report.
            // GetQueryStockFlow builds the same object type with a different id.
            QueryStock get = new QueryStock();
            get.RptId = "St_Query_ItemStock";
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.EndDate;
            get.ItemId = ps.ItemId;
            // Barcode and name filters are forced to empty strings, so only ItemId narrows the
            // result by item.
            get.ItemBarcode = "";
            get.ItemName = "";
            get.BranchId = ps.BranchId;

            // With a pager, the one-based page it points at is requested. Without one, both page
            // number and page size are sent as zero.
            if (info != null)
            {
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            // All tables the procedure returns are read into one DataSet. The primary rows and any
            // extra table are picked from it by position below.
            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                // The count comes from get.TotalSize, read after the call, rather than from a
                // result table as in the purchase queries.
                info.SetRecordCount(get.TotalSize);
            }

            // The second table is handed out only when exactly two tables come back. With one
            // table, or three or more, tableRef.Table keeps whatever it held before.
            if (tableRef != null && ds.Tables.Count == 2)
            {
                tableRef.Table = ds.Tables[1];
            }

            // Table 0 is the primary result. An empty DataSet would make this indexer throw.
            return ds.Tables[0];
        }

        /// <summary>
        /// 商品库存变动查询
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryStockFlow(IPagerInfo info, QueryStockParams ps, DataTableRef tableRef = null)
        {
            QueryStock get = new QueryStock();
            // Same procedure object as GetQueryStock, but with the stock-flow report id. The rest
            // of the method matches it step for step.
            get.RptId = "St_Query_ItemStockFlow";
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.EndDate;
            get.ItemId = ps.ItemId;
            // As in the stock query, barcode and name are blanked and only ItemId filters by item.
            get.ItemBarcode = "";
            get.ItemName = "";
            get.BranchId = ps.BranchId;

            // Without a pager, zero page number and zero page size are sent, the same convention
            // as the other fixed-id reports.
            if (info != null)
            {
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                // The pager is updated only when one was passed. The count is taken from the call
                // object after execution.
                info.SetRecordCount(get.TotalSize);
            }

            // The optional second table is passed out only for an exact two-table result.
            if (tableRef != null && ds.Tables.Count == 2)
            {
                tableRef.Table = ds.Tables[1];
            }

            return ds.Tables[0];
        }

        /// <summary>
        /// 礼品库存查询
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryGiftStock(IPagerInfo info, QueryGiftStockParams ps, DataTableRef tableRef = null)
        {
            // Gift stock reuses the item fields of its procedure object. The gift name goes into
            // ItemName, the barcode is blanked, and GiftId is sent separately.
            QueryGiftStock get = new QueryGiftStock();
            get.RptId = "Vip_Query_GiftStock";
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.ItemId = ps.ItemId;
            get.ItemBarcode = "";
            get.ItemName = ps.GiftName;
            get.GiftId = ps.GiftId;
            get.BranchId = ps.BranchId;

            if (info != null)
            {
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                // Zero page values are sent when no pager is given.
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                // The record count is read from get.TotalSize after the call, as in the stock
                // queries.
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                // A caller that wants the extra table must pass a DataTableRef. It is filled only
                // for a two-table result.
                tableRef.Table = ds.Tables[1];
            }

            return ds.Tables[0];
        }
        #endregion

        #region 账务报表

        /// <summary>
        /// 供应商付款统计表
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQuerySupplierPaySummary(IPagerInfo info, QueryAccountParams ps, DataTableRef tableRef = null)
        {
            // QueryAccount with a fixed supplier-pay summary id. SupplierId narrows by supplier,
            // and CustomerId is left unset for this report.
            QueryAccount get = new QueryAccount();
            get.RptId = "Ac_Query_SupplierPaySummary";
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.EndDate;
            get.BranchId = ps.BranchId;
            get.SupplierId = ps.SupplierId;

            if (info != null)
            {
                // The pager's zero-based index becomes a one-based page. For example, index 0
                // becomes page 1.
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                // The extra table, when present, is the second table of an exactly two-table
                // result.
                tableRef.Table = ds.Tables[1];
            }

            return ds.Tables[0];
        }

        /// <summary>
        /// 供应商付款单明细表
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQuerySupplierPayDetail(IPagerInfo info, QueryAccountParams ps, DataTableRef tableRef = null)
        {
            QueryAccount get = new QueryAccount();
            // Detail variant of the supplier-pay report. Apart from the report id it is built
            // exactly like the summary.
            get.RptId = "Ac_Query_SupplierPayDetail";
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.EndDate;
            get.BranchId = ps.BranchId;
            get.SupplierId = ps.SupplierId;

            if (info != null)
            {
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                // Total rows come from the call object, not from a result table.
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                tableRef.Table = ds.Tables[1];
            }

            return ds.Tables[0];
        }

        /// <summary>
        /// 客户往来统计表
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryCustomerRecSummary(IPagerInfo info, QueryAccountParams ps, DataTableRef tableRef = null)
        {
            QueryAccount get = new QueryAccount();
            // Customer reports send CustomerId in place of SupplierId. Otherwise they are built
            // like the supplier reports.
            get.RptId = "Ac_Query_CustomerRecSummary";
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.EndDate;
            get.BranchId = ps.BranchId;
            get.CustomerId = ps.CustomerId;

            if (info != null)
            {
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                // Without a pager no count is recorded, and zero paging values were sent.
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                tableRef.Table = ds.Tables[1];
            }

            return ds.Tables[0];
        }

        /// <summary>
        /// 客户往来明细表
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryCustomerRecDetail(IPagerInfo info, QueryAccountParams ps, DataTableRef tableRef = null)
        {
            QueryAccount get = new QueryAccount();
            // Customer detail report. Only the id differs from the customer summary.
            get.RptId = "Ac_Query_CustomerRecDetail";
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.EndDate;
            get.BranchId = ps.BranchId;
            get.CustomerId = ps.CustomerId;

            if (info != null)
            {
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                // The second table is handed out only when the DataSet holds exactly two tables.
                tableRef.Table = ds.Tables[1];
            }

            return ds.Tables[0];
        }
        #endregion

        #region 报表查询存储过程调用

        /// <summary>
        /// 零售报表初始化
        /// </summary>
        /// <param name="reportId"></param>
        public virtual void ReportInit(string reportId)
        {
            // Runs a parameter-only init procedure for the given report id. Nothing is returned to
            // the caller.
            PReportInit get = new PReportInit();
            get.ReportId = reportId;
            Session.ExecProc(get);
        }

        /// <summary>
        /// 临时调用-零售报表初始化
        /// </summary>
        /// <param name="reportId"></param>
        public virtual void ReportCustomInit(int reportId)
        {
            // Takes an integer id and forwards it to ReportDao, instead of building a procedure
            // object like ReportInit does.
            base.Get<ReportDao>().ReportCustomInit(reportId);
        }

        /// <summary>
        /// 进销存报表-分店减扣统计查询
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryBranchdeduct(IPagerInfo info, QueryRetailParams ps, DataTableRef tableRef = null)
        {
            // Unlike the fixed-id queries, RptId comes from the caller, so one PQueryRetail object
            // serves whichever report ps names.
            PQueryRetail get = new PQueryRetail();
            get.RptId = ps.RptId;
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.EndDate;
            get.SheetId = ps.SheetId;
            get.BranchId = ps.BranchId;
            get.BranchRegionId = ps.BranchRegionId;
            get.BranchClsId = ps.BranchClsId;
            get.ItemClsId = ps.ItemClsId;
            get.ItemClsId = ps.ItemClsId;
            get.ItemBrandId = ps.ItemBrandId;
            get.ItemId = ps.ItemId;
            get.ItemBarcode = ps.ItemBarcode;
            get.ItemName = ps.ItemName;
            // Cashier, card and assistant filters are copied. Fields that GetQueryRetail also
            // sets, such as PayFlag, VipId or SupplierId, are not assigned here and keep the
            // values a new PQueryRetail starts with.
            get.CashierId = ps.CashierId;
            get.CardId = ps.CardId;
            get.AssistantId = ps.AssistantId;

            if (info != null)
            {
                // One-based page from the pager, or zero page and size without one.
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                // The count is taken from TotalSize after execution.
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                tableRef.Table = ds.Tables[1];
            }

            // Table 0 holds the report rows. Table 1, if it is the only other table, has already
            // gone to tableRef.
            return ds.Tables[0];
        }

        /// <summary>
        /// 账务报表查询
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryAccount(IPagerInfo info, QueryAccountParams ps, DataTableRef tableRef = null)
        {
            PQueryAccount get = new PQueryAccount();
            // The caller-supplied RptId selects the account report. Both the BeginDate/EndDate
            // pair and the SDate/EDate pair are forwarded, so the procedure receives two date
            // ranges.
            get.RptId = ps.RptId;
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.EndDate;
            get.SDate = ps.SDate;
            get.EDate = ps.EDate;
            get.BranchId = ps.BranchId;
            get.AlliedShopId = ps.AlliedShopId;
            get.AlliedShopName = ps.AlliedShopName;
            get.CustomerId = ps.CustomerId;
            get.CustomerName = ps.CustomerName;
            get.SupplierId = ps.SupplierId;
            get.SupplierName = ps.SupplierName;
            get.SheetId = ps.SheetId;
            get.VipId = ps.VipId;
            get.VipName = ps.VipName;
            // Region filters for supplier and customer, plus pay status and sheet type, are sent
            // alongside the name and id filters. The procedure receives ids and names for shop,
            // customer, supplier and member alike.
            get.SupplierRegionId = ps.SupplierRegionId;
            get.CustomerRegionId = ps.CustomerRegionId;
            get.PayStatus = ps.PayStatus;
            get.SheetType = ps.SheetType;

            if (info != null)
            {
                // Standard paging conversion from the zero-based pager index to a one-based page.
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                // The optional second table follows the same exactly-two-tables rule as the fixed
                // account reports.
                tableRef.Table = ds.Tables[1];
            }

            return ds.Tables[0];
        }

        #endregion

        #region 库存管理-库存盘点-生成批号，库存盘点-库存盈亏


        /// <summary>
        /// Lists stocktaking-neglect rows for one batch by building a text filter that
        /// StocktakingNeglectBiz applies.
        /// </summary>
        public virtual List<StocktakingNeglect> getStocktakingNeglect(string BatchId)
        {
            EntityParams eps = new EntityParams();
            // The batch id is embedded in the filter text rather than passed as a parameter.
            // Single quotes are doubled so the value stays inside the quoted literal, so A'1
            // becomes A''1. A null id becomes an empty string, which compares SheetId with ''. The
            // alias a must exist in the query that ListByParams runs.
            eps.SqlFilter = " a.SheetId = '" + (BatchId ?? string.Empty).Replace("'", "''") + "' ";
            return StocktakingNeglectBiz.Proxy.ListByParams(eps);
        }
        #endregion

        #region 自定义报表

        /// <summary>
        /// 取查询报表存储过程参数
        /// </summary>
        /// <param name="procName"></param>
        /// <returns></returns>
        public virtual List<ReportFilterCondition> GetProcParams(string procName)
        {
            // Requests the parameter list of the named procedure.
            GetProcParameters get = new GetProcParameters();
            get.ProcName = procName;
            var reader = Session.GetProcDataReader(get);
            // Each reader row is mapped onto a ReportFilterCondition, giving one entry per row the
            // procedure returns.
            return Session.ListFromFree<ReportFilterCondition>(reader);
        }

        /// <summary>
        /// 取报表查询下拉列表中的字典数据
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="rptId"></param>
        /// <returns></returns>
        public virtual DataTable GetRptFilterConditionData(string procName, string rptId)
        {
            // Same procedure object as GetProcParams, but with ReportId also set, and read as a
            // DataSet instead of a reader.
            GetProcParameters get = new GetProcParameters();
            get.ProcName = procName;
            get.ReportId = rptId;

            DataTable table = null;

            var ds = Session.GetProcDataSet(get);

            // Returns null, not an empty table, when the procedure yields no result set, so
            // callers must check for null.
            if (ds.Tables.Count > 0)
            {
                table = ds.Tables[0];
            }

            return table;
        }

        /// <summary>
        /// 取报表查询中的文本框查询条件
        /// </summary>
        /// <param name="rptId"></param>
        /// <returns></returns>
        public virtual DataTable GetRptTextBoxFilters(int rptId)
        {
            // Text-box filters for a report. Only the integer report id is sent, and
            // GetProcDataTable returns a single table.
            GetRptTextBoxFilters get = new GetRptTextBoxFilters();
            get.RptId = rptId;

            return Session.GetProcDataTable(get);
        }

        /// <summary>
        /// 取报表查询中的日期类查询条件
        /// </summary>
        /// <param name="rptId"></param>
        /// <returns></returns>
        public virtual DataTable GetRptDateFilters(int rptId)
        {
            // Date filters use their own procedure object with the same single-id, single-table
            // pattern.
            GetRptDateFilters get = new GetRptDateFilters();
            get.RptId = rptId;

            return Session.GetProcDataTable(get);
        }

        /// <summary>
        /// 取报表查询中的枚举条件
        /// </summary>
        /// <param name="rptId"></param>
        /// <returns></returns>
        public virtual DataTable GetRptListControlFilters(int rptId)
        {
            // List-control filters complete the set of three filter lookups, each keyed only by
            // report id.
            GetRptListFilters get = new GetRptListFilters();
            get.RptId = rptId;

            return Session.GetProcDataTable(get);
        }

        #region 自定义报表查询存储过程调用

        /// <summary>
        /// 自定义报表查询
        /// </summary>
        /// <param name="rptId"></param>
        /// <param name="info"></param>
        /// <param name="dictParams"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetCustRptQueryRecs(int rptId, IPagerInfo info, Dictionary<string, object> dictParams, DataTableRef tableRef = null)
        {
            // 取自定义报表配置信息
            ReportConfig rptConfig = ReportConfigBiz.Proxy.Load(rptId.ToString());
            // A missing configuration is reported as ArgumentException carrying the id, before any
            // procedure object is built.
            if (rptConfig == null)
            {
                throw new ArgumentException(string.Format("未找到自定义报表(ReportConfig.Id={0})", rptId));
            }
            // 创建自定义存储过程复合对象
            CustomRptStoredProc get = new CustomRptStoredProc(rptConfig.ProcName);

            // 设置参数值
            foreach (var kv in dictParams)
            {
                // Each dictionary entry becomes a named procedure parameter. A null dictionary
                // throws in the foreach.
                get.SetParamValue(kv.Key, kv.Value);
            }

            if (info != null)
            {
                // Here the pager index is passed as is, without adding one. Without a pager the
                // page number is 0 and the page size defaults to 50 rows.
                get.CurrentPage = info.GetActiveIndex();
                get.PageSize = info.GetPageSize();
            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 50;
            }
            // 当期页码参数名
            string currentPageParamName = get.DictParams.Keys.FirstOrDefault(t => t.ToLower() == "current_page" || t.ToLower() == "currentpage");
            // Paging parameter names are looked up among the procedure's own parameters,
            // case-insensitively. Either current_page or currentpage is accepted, and either
            // page_size or pagesize. FirstOrDefault yields null when neither spelling exists.
            string pageSizeParamName = get.DictParams.Keys.FirstOrDefault(t => t.ToLower() == "page_size" || t.ToLower() == "pagesize");
            // Paging values are written only when both names are found. A procedure with just one
            // of them gets no paging values from here. When written, they overwrite any entry of
            // the same name supplied through dictParams.
            if (currentPageParamName != null && pageSizeParamName != null)
            {
                get.SetParamValue(currentPageParamName, get.CurrentPage);
                get.SetParamValue(pageSizeParamName, get.PageSize);
            }

            var ds = Session.GetProcDataSet(get);

            // Table 0 is the default result. An empty DataSet throws here before any check.
            DataTable table = ds.Tables[0];
            // Chooses the detail table. With more than two tables, table 1 replaces table 0 when
            // both have the same non-zero column count and the same first column name, and table 1
            // has more rows. For example, table 0 with one row and table 1 with 30 rows of the
            // same columns returns table 1. Equal row counts keep table 0.
            if (ds.Tables.Count > 2 && ds.Tables[0].Columns.Count == ds.Tables[1].Columns.Count && ds.Tables[0].Columns.Count > 0 &&
                ds.Tables[1].Rows.Count > ds.Tables[0].Rows.Count && ds.Tables[0].Columns[0].ColumnName == ds.Tables[1].Columns[0].ColumnName)
            {
                table = ds.Tables[1];
            }

            // The count is read from row 0 of table 2 only when there is a pager, more than two
            // tables, at least one row, and a column whose lowercased name is total_rows.
            // Otherwise the pager's count is left unchanged.
            if (info != null && ds.Tables.Count > 2 && ds.Tables[2].Rows.Count > 0)
            {
                if (ds.Tables[2].Columns.Cast<DataColumn>().Select(t => t.ColumnName.ToLower()).Contains("total_rows"))
                {
                    info.SetRecordCount(ds.Tables[2].Rows[0]["total_rows"].VarToInt());
                }
            }

            if (tableRef != null && ds.Tables.Count > 3)
            {
                // The extra table for custom reports is the fourth one, and it is handed out only
                // when more than three tables come back.
                tableRef.Table = ds.Tables[3];
            }

            return table;
        }

        /// <summary>
        /// 自定义列表报表查询
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public virtual DataTable GetCustRptConfigListRecs(IPagerInfo info, QueryReportConfigParams ps)
        {
            // Lists report configurations filtered by name. GetProcDataTable returns one table,
            // and TotalSize supplies the count.
            GetRptConfig get = new GetRptConfig();
            get.RptName = ps.RptName;

            if (info != null)
            {
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                // Without a pager, zero page and zero size are sent.
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            var table = Session.GetProcDataTable(get);

            if (info != null)
            {
                info.SetRecordCount(get.TotalSize);
            }

            return table;
        }

        #endregion 自定义报表查询存储过程调用

        #endregion 自定查询业务

        #region 自定义报表1

        /// <summary>
        /// Forwards column name, caption and index to ReportDao. This class adds no checks or
        /// transaction of its own.
        /// </summary>
        public virtual void InitSysReportSetup(string ColumnName, string Cap, int i)
        {
            base.Get<ReportDao>().InitSysReportSetup(ColumnName, Cap, i);
        }

        /// <summary>
        /// 添加报表计算列
        /// </summary>
        public virtual void AddSysReportCalcSetup(string reportId, string ColumnName, string Cap, string calcExpr, string dataType, int sort, string sqlCalcExpr, string FormatString)
        {
            // Arguments pass through, in the same order, to InsertSysReportCalcSetup.
            base.Get<ReportDao>().InsertSysReportCalcSetup(reportId, ColumnName, Cap, calcExpr, dataType, sort, sqlCalcExpr, FormatString);
        }


        public virtual void UpdateSysReportCalcSetup(string reportId, string ColumnName, string Cap, string calcExpr, string dataType, string code, string sqlExpr, string FormatString, string calcExprs, string AggregateFunc)
        {
            // The update takes code to identify the calculated column, plus expression, format and
            // aggregate fields. All of them are forwarded unchanged.
            base.Get<ReportDao>().UpdateSysReportCalcSetup(reportId, ColumnName, Cap, calcExpr, dataType, code, sqlExpr, FormatString, calcExprs, AggregateFunc);
        }

        public virtual bool IsExitCalcCol(string reportId, string code)
        {
            // Returns the DAO's answer on whether a calculated column with this code exists for
            // the report.
            return base.Get<ReportDao>().IsExitCalcCol(reportId, code);
        }

        public virtual void DeleteSysReportCalcSetup(string reportId, string code)
        {
            // Removes one calculated column, keyed by report id and code, through the DAO.
            base.Get<ReportDao>().DeleteSysReportCalcSetup(reportId, code);
        }

        public virtual void InitSysReportSetupNum(string ColumnName, string Cap, int i)
        {
            // Numbered variant of the setup init, forwarded with the same three arguments.
            base.Get<ReportDao>().InitSysReportSetupNum(ColumnName, Cap, i);
        }

        public virtual void InitEnquiryRequestItemDaily()
        {
            // Parameterless init, delegated entirely to the DAO.
            base.Get<ReportDao>().InitEnquiryRequestItemDaily();
        }

        public virtual void InitSysReportSetupByReportId(string SysReportId, string ColumnName, string Cap, int i, string ColumnHeaderCap2)
        {
            // Calls the five-argument InitSysReportSetup overload, which also takes a report id
            // and a second header caption, unlike the three-argument method above.
            base.Get<ReportDao>().InitSysReportSetup(SysReportId, ColumnName, Cap, i, ColumnHeaderCap2);
        }

        public virtual void DeleteSysReportSetup()
        {
            // This parameterless delete calls the DAO overload that takes no report id.
            base.Get<ReportDao>().DeleteSysReportSetup();
        }

        public virtual void DeleteSysReportSetupByReportId(string SysReportId)
        {

            // Passes the id to the one-argument DeleteSysReportSetup overload.
            base.Get<ReportDao>().DeleteSysReportSetup(SysReportId);

        }

        public virtual void DeleteSysReportSetupByKey(string SysReportId)
        {

            // Uses a separate DAO method, DeleteSysReportSetupByKey, with the same single id.
            base.Get<ReportDao>().DeleteSysReportSetupByKey(SysReportId);

        }

        #endregion

        #region 营业综合查询
        /// <summary>
        /// 营业综合查询
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetSaleReportData(string BranchId, string conDateStr)
        {
            // Branch id and date string go straight to ReportDao.GetSaleData. The format of
            // conDateStr is left to the DAO.
            return base.Get<ReportDao>().GetSaleData(BranchId, conDateStr);
        }
        #endregion

        #region 报表计算和计算期间管理

        /// <summary>
        /// 计算期初期末
        /// </summary>
        /// <returns></returns>
        public virtual string GetJXCDaySumBeginDate()
        {
            //计算期间管理
            return base.Get<ReportDao>().GetJXCDaySumBeginDate();
        }

        /// <summary>
        /// The date string is forwarded untouched to the DAO's GetJxcDaySumEndDate, whose casing
        /// differs from this method's name.
        /// </summary>
        public virtual string GetJXCDaySumEndDate(string date)
        {
            return base.Get<ReportDao>().GetJxcDaySumEndDate(date);
        }

        /// <summary>
        /// 创建报表数据
        /// </summary>
        /// <param name="jxcDaySumDate"></param>
        public virtual void CreateJxcDaySumData(string jxcDaySumDate)
        {
            //储存过程调用
            St_Pr_Jxc_DateSum jxcDet = new St_Pr_Jxc_DateSum();
            // Runs the daily summary procedure for the given date string. No result is returned.
            jxcDet.JxcDaySumDate = jxcDaySumDate;
            Session.ExecProc(jxcDet);
        }

        /// <summary>
        /// 創建報表數據-按月
        /// </summary>
        /// <param name="jxcDaySumDate"></param>
        public virtual void CreateJxcSettleMonthData(string jxcDaySumDate)
        {
            //报表月结调用储存过程
            St_Pr_Jxc_MonthSettle st_month = new St_Pr_Jxc_MonthSettle();
            // The monthly settle procedure takes its value in JxcSettleMonth, although the
            // parameter here is named jxcDaySumDate.
            st_month.JxcSettleMonth = jxcDaySumDate;
            Session.ExecProc(st_month);
        }

        #endregion

        #region 会员分析查询

        /// <summary>
        /// 会员分析查询
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryVIP(IPagerInfo info, QueryVipParams ps, DataTableRef tableRef = null)
        {
            PQueryVIP get = new PQueryVIP();
            // RptId from ps chooses the member report. Every listed filter is copied, so one
            // params object serves all member analysis reports.
            get.RptId = ps.RptId;
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.EndDate;
            get.SheetId = ps.SheetId;
            get.GiftId = ps.GiftId;
            get.BranchId = ps.BranchId;
            get.InitialBranchId = ps.InitialBranchId;
            get.BranchRegionId = ps.BranchRegionId;
            get.BranchClsId = ps.BranchClsId;
            get.GiftName = ps.GiftName;
            get.CashierId = ps.CashierId;
            get.Days = ps.Days;
            get.VipId = ps.VipId;
            get.VipClsId = ps.VipClsId;
            get.CardType = ps.CardType;
            get.ItemId = ps.ItemId;
            get.ItemBrandId = ps.ItemBrandId;
            get.ItemBarcode = ps.ItemBarcode;
            get.ItemName = ps.ItemName;
            get.BirthdayType = ps.BirthdayType;
            get.Birthday = ps.Birthday;
            get.EndBirthday = ps.EndBirthday;
            get.SchemeId = ps.SchemeId;
            get.EffectFlag = ps.EffectFlag;
            get.PresentTypeFlag = ps.PresentTypeFlag;
            get.DepositTypeFlag = ps.DepositTypeFlag;
            get.CashFlag = ps.CashFlag;
            get.OperType = ps.OperType;
            get.VipClsCardFlag = ps.VipClsCardFlag;
            // Flags, integral bounds, conditions and previous class id pass through as given. No
            // value is checked or converted here.
            get.VipStatic = ps.VipStatic;
            get.VipChangeFlowType = ps.VipChangeFlowType;
            get.Memo = ps.Memo;
            get.PayFlag = ps.PayFlag;
            get.GTIntegral = ps.GTIntegral;
            get.LTIntegral = ps.LTIntegral;
            get.Conditions = ps.Conditions;
            get.Integral = ps.Integral;
            get.OldVipClsId = ps.OldVipClsId;
            get.SQL = ps.SQL;
            get.PlanFlag = ps.PlanFlag;
            get.ItemClsId = ps.ItemClsId;
            get.ReportType= ps.ReportType;
           
            if (info != null)
            {
                // One-based page from the pager, or zeros when no pager is given.
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                // The count is read from TotalSize after the call.
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                // The second table is passed out only for an exact two-table result.
                tableRef.Table = ds.Tables[1];
            }

            return ds.Tables[0];
        }

        #endregion

        #region 统计分析

        /// <summary>
        /// 统计分析查询
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryAnlysis(IPagerInfo info, QueryAnlysisParams ps, DataTableRef tableRef = null)
        {
            // When YearMonth is longer than four characters and the report is not one of the three
            // plan reports, it is parsed with DateTime.Parse and rewritten as yyyy-MM on ps
            // itself, so the caller's object changes too. A four-character value is left alone. An
            // unparsable string throws FormatException. The three plan reports receive YearMonth
            // as given.
            if (ps.YearMonth != null && ps.YearMonth.Length > 4 && ps.RptId != "Am_Query_BranchPlan_Month" &&
                ps.RptId != "Am_Query_BranchPlan_Year" && ps.RptId != "Am_Query_OperatorPlan_Month")
            {
                ps.YearMonth = DateTime.Parse(ps.YearMonth).ToString("yyyy-MM");
            }
            QueryAnalysis get = new QueryAnalysis();
            // The report id from ps selects which analysis the procedure runs. Year, YearMonth,
            // time and price ranges, and class level are copied below.
            get.RptId = ps.RptId;
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.BeginDate;
            get.Year = ps.Year;
            get.YearMonth = ps.YearMonth;
            get.BranchId = ps.BranchId;
            get.BranchRegionId = ps.BranchRegionId;
            get.BranchClsId = ps.BranchClsId;
            get.SupplierId = ps.SupplierId;
            get.ItemId = ps.ItemId;
            get.ItemBarcode = ps.ItemBarcode;
            get.ItemName = ps.ItemName;
            get.ItemClsId = ps.ItemClsId;
            get.ItemBrandId = ps.ItemBrandId;
            get.SalesManId = ps.SalesManId;
            get.ServesItemFlag = ps.ServesItemFlag;
            get.PropertyId = ps.PropertyId;
            get.ReportType = ps.ReportType;
            get.BeginTime = ps.BeginTime;
            get.EndTime = ps.EndTime;
            get.BeginPrice = ps.BeginPrice;
            get.EndPrice = ps.EndPrice;
            get.ClsLevel = ps.ClsLevel;

            if (info != null)
            {
                // Standard paging conversion from the pager's zero-based index.
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataSet ds = Session.GetProcDataSet(get);
            // A first cell of -1 in table 0 is treated as a signal. An empty DataTable is returned
            // at once, before the pager count or tableRef is set.
            if (ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0][0].VarToStr() == "-1")
            {
                return new DataTable();
            }
            if (info != null)
            {
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                tableRef.Table = ds.Tables[1];
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns the DAO's answer on whether the given month string is settled.
        /// </summary>
        public virtual bool JudgeIsJxcSettleMonth(string month)
        {
            return base.Get<ReportDao>().JudgeIsJxcSettleMonth(month);
        }

        /// <summary>
        /// Same check for a single end date, forwarded to the DAO.
        /// </summary>
        public virtual bool JudgeIsJxcSettleDay(string endDate)
        {
            return base.Get<ReportDao>().JudgeIsJxcSettleDay(endDate);
        }

        public virtual void SetSettleEndDate(string endDate)
        {
            // Stores the settle end date through the DAO. No result is returned.
            base.Get<ReportDao>().SetSettleEndDate(endDate);
        }

        #endregion

        #region 零售初始化

        public virtual void ReportCustomSetupInit(string reportId)
        {
            // Builds a custom-setup init procedure for the report id. It differs from ReportInit
            // only in the procedure object used.
            PReportCustomInit get = new PReportCustomInit();
            get.ReportId = reportId;
            Session.ExecProc(get);
        }

        #endregion

        #region 常用分析

        public virtual void QueryAlwaysAnalysisInit(string reportId)
        {
            PAlwaysAnalysisInit get = new PAlwaysAnalysisInit();
            // The report id goes into RptId of the analysis init procedure. Nothing is returned.
            get.RptId = reportId;
            Session.ExecProc(get);
        }

        /// <summary>
        /// 查询常用数据
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryAlwaysAnalysis(IPagerInfo info, PAlwaysAnalysis ps, DataTableRef tableRef = null)
        {
            // A fresh PAlwaysAnalysis is built from ps rather than passing ps itself, so only
            // these four fields and paging reach the procedure.
            PAlwaysAnalysis get = new PAlwaysAnalysis();
            get.RptId = ps.RptId;
            get.GroupByModel = ps.GroupByModel;
            get.DateDay = ps.DateDay;
            get.DateMonth = ps.DateMonth;

            if (info != null)
            {
                get.CurrentPage = info.GetActiveIndex() + 1;
                // The page size is fixed at 2000 whatever the pager says. With a pager set to 20
                // rows, the active page still requests 2000 rows.
                get.PageSize = 2000;

            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                // The count from TotalSize is stored even though the page size sent differs from
                // the pager's own.
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                tableRef.Table = ds.Tables[1];
            }

            return ds.Tables[0];
        }
        #endregion

        /// <summary>
        /// 零售相关报表共同查询存储过程
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryRetail(IPagerInfo info, QueryRetailParams ps, DataTableRef tableRef = null)
        {
            PQueryRetail get = new PQueryRetail();
            // Shared retail query with the widest filter set, including pickup state, payment,
            // sale way, voucher, log, memo, order number and duty-time fields. RptId picks the
            // report.
            get.RptId = ps.RptId;
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.EndDate;
            get.SheetId = ps.SheetId;
            get.BranchId = ps.BranchId;
            get.BranchRegionId = ps.BranchRegionId;
            get.BranchClsId = ps.BranchClsId;
            get.ItemClsId = ps.ItemClsId;
            get.ItemClsId = ps.ItemClsId;
            get.ItemBrandId = ps.ItemBrandId;
            get.ItemId = ps.ItemId;
            get.ItemBarcode = ps.ItemBarcode;
            get.ItemName = ps.ItemName;
            get.ServesItemFlag = ps.ServesItemFlag;
            get.CashierId = ps.CashierId;
            get.CardId = ps.CardId;
            get.AssistantId = ps.AssistantId;
            get.PickUpState = ps.PickUpState;
            get.PayFlag = ps.PayFlag;
            get.Sellway = ps.Sellway;
            get.VipId = ps.VipId;
            get.SupplierId = ps.SupplierId;
            get.VoucherId = ps.VoucherId;
            get.LogInfo = ps.LogInfo;
            get.Memo = ps.Memo;
            get.BusinessOrderNo = ps.BusinessOrderNo;
            get.BeginDutyTime = ps.BeginDutyTime;
            // Duty-time bounds, date type and commission type are extra to the branch-deduct query
            // above.
            get.EndDutyTime = ps.EndDutyTime;
            get.DateType = ps.DateType;
            get.CommType = ps.CommType;

            if (info != null)
            {
                // Standard conversion from the zero-based pager index to a one-based page.
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                // Without a pager, zero paging values were sent and no count is recorded.
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                tableRef.Table = ds.Tables[1];
            }

            // Table 0 carries the report rows, and table 1 only goes out through tableRef for
            // exactly two tables.
            return ds.Tables[0];
        }

        /// <summary>
        /// 会员储值期限限储金额流水查询存储过程
        /// </summary>
        /// <param name="info">查询分页</param>
        /// <param name="SqlFilter">参数</param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryRechargeStagingLimitFlow(IPagerInfo info, string SqlFilter, DataTableRef tableRef = null)
        {
            GetRechargeStagingLimitFlow get = new GetRechargeStagingLimitFlow();

            // SqlFilter is a comma-separated list read by position and needs at least eleven
            // parts, as in "a,b,c,d,e,f,g,h,i,j,k", or indexing throws. A value containing a comma
            // shifts every later field. Parts after the eleventh are ignored, and a null SqlFilter
            // throws on Split.
            string[] strParam = SqlFilter.Split(',');
            get.BeginDate = strParam[0];
            get.EndDate = strParam[1];
            get.BranchId = strParam[2];
            get.VipClsId = strParam[3];
            get.RechargeId = strParam[4];
            get.RechargeSchemeId = strParam[5];
            get.OperId = strParam[6];
            get.VipId = strParam[7];
            get.Memo = strParam[8];
            get.Status = strParam[9];
            get.OperSuperGrantFlag = strParam[10];

            if (info != null)
            {
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                // Without a pager, this method asks for page 1 of 50 rows instead of the zero
                // values most other queries send.
                get.CurrentPage = 1;
                get.PageSize = 50;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                // The pager count comes from TotalSize after execution.
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                tableRef.Table = ds.Tables[1];
            }

            return ds.Tables[0];
        }

        #region 短信管理

        public virtual DataTable GetQueryMessageSendDetail(IPagerInfo info, QueryMsgParams ps)
        {
            // Message send detail. Filters pass through, and GetProcDataTable returns only the
            // first table, so there is no tableRef.
            QuerySmsSend get = new QuerySmsSend();
            get.RptId = ps.RptId;
            get.MsgUserNo = ps.MsgUserNo;
            get.OperId = ps.OperId;
            get.OperBranchId = ps.OperBranchId;
            get.OperSuperGrantFlag = ps.OperSuperGrantFlag;
            get.BeginDate = ps.BeginDate;
            get.EndDate = ps.EndDate;
            get.Mobile = ps.Mobile;
            get.BranchId = ps.BranchId;
            get.BranchRegionId = ps.BranchRegionId;
            get.BranchClsId = ps.BranchClsId;
            get.SendStatus = ps.SendStatus;

            if (info != null)
            {
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                // Zero page values are sent when no pager is given.
                get.CurrentPage = 0;
                get.PageSize = 0;
            }

            DataTable dt = Session.GetProcDataTable(get);

            if (info != null)
            {
                info.SetRecordCount(get.TotalSize);
            }

            return dt;

        }

        #endregion

        /// <summary>
        /// 库存盘点盈亏查询
        /// </summary>
        /// <param name="info"></param>
        /// <param name="batchId">批号</param>
        /// <param name="containsNoDiffItems">有无差异商品</param>
        /// <param name="itemId">商品编号</param>
        /// <param name="barcode">商品条码</param>
        /// <param name="itemClsId">商品类别</param>
        /// <param name="itemBrandId">商品品牌</param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQuerySotckDiff(IPagerInfo info, string batchId, string containsNoDiffItems, string itemId, string barcode, string itemClsId, string itemBrandId, DataTableRef tableRef = null)
        {
            GetStockDiff get = new GetStockDiff();

            // Filters arrive as separate arguments rather than a params object, and
            // containsNoDiffItems is passed as a string.
            get.BatchId = batchId;
            get.ContainsNoDiffItems = containsNoDiffItems;
            get.ItemId = itemId;
            get.Barcode = barcode;
            get.ItemClsId = itemClsId;
            get.ItemBrandId = itemBrandId;

            if (info != null)
            {
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                // Without a pager, page 1 of 50 rows is requested.
                get.CurrentPage = 1;
                get.PageSize = 50;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                // The second table is handed out only when exactly two tables come back.
                tableRef.Table = ds.Tables[1];
            }

            return ds.Tables[0];
        }

        /// <summary>
        /// 库存盘点私单查询
        /// </summary>
        /// <param name="info"></param>
        /// <param name="SqlFilter">逗号分隔的参数：批号,日期标志,商品类别,零库存标志,库存数量条件</param>
        /// <param name="tableRef"></param>
        /// <returns></returns>
        public virtual DataTable GetQueryStockNegelect(IPagerInfo info, string SqlFilter, DataTableRef tableRef = null)
        {

            GetStockNegelect get = new GetStockNegelect();
            // Five comma-separated positions: batch, date flag, item class, zero flag and stock
            // quantity condition. Fewer than five parts makes indexing throw, extra parts are
            // ignored, and a null SqlFilter throws on Split.
            string[] strParam = SqlFilter.Split(',');
            get.BatchId = strParam[0];
            get.DateFlag = strParam[1];
            get.ItemClsId = strParam[2];
            get.ZeroFlag = strParam[3];
            get.ConditionStockQty = strParam[4];

            if (info != null)
            {
                get.CurrentPage = info.GetActiveIndex() + 1;
                get.PageSize = info.GetPageSize();
            }
            else
            {
                // No pager means page 1 with 50 rows, matching the stock diff query.
                get.CurrentPage = 1;
                get.PageSize = 50;
            }

            DataSet ds = Session.GetProcDataSet(get);

            if (info != null)
            {
                info.SetRecordCount(get.TotalSize);
            }

            if (tableRef != null && ds.Tables.Count == 2)
            {
                tableRef.Table = ds.Tables[1];
            }

            // Table 0 holds the rows. An empty DataSet would throw here.
            return ds.Tables[0];
        }
    }
}
