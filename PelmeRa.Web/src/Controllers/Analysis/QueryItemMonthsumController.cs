/*
 * Serves a monthly item analysis report and a set of endpoints that drive the daily and monthly
 * jxc computations. GetPageData asks GetSysReportColumn to rebuild the grid columns for a grouping
 * type and trim them, then pairs them with the user's load permissions. GetSysReportData maps a
 * dynamic query payload onto QueryAnlysisParams and a PagerInfo, runs the query through the
 * ReportBiz proxy and returns one page plus a summary table. The jxc endpoints read dates from a
 * dynamic request, normalise their text form, call the same proxy and return flags, dates or
 * status strings.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using GalvaVio.Web.Report;
using ZalvoRa.Core;
using System.Data;
using GalvaVio.Web;
using PelmeRa.Model;
using PelmeRa.Model.Report;
using PelmeRa.Web.Models;
using System.Net.Http;
using System.Web.Http.Results;
using System.Web.Http;
namespace PelmeRa.Web.Controllers.Analysis
{
    public class QueryItemMonthsumController : PelmeRa.Web.Controllers.Page.OtherReportCommon
    {
        #region 父类方法重载
        protected override string GetFuncId()
        {
            // The function id is a fixed value, whatever the user or request.
            return "1016";
        }   
        #endregion

        #region WebAPI 接口方法
        public List<CGridViewColumn> GetSysReportColumn(string id, string type)
        {
            DataTableRef dataRef = new DataTableRef();
            // The stored system setup for this report id is deleted on every call, before
            // GenReportGrid runs. GetPageData calls this method on each page load, so the setup is
            // cleared each time as well.
            PelmeRa.Bll.DataBiz<PelmeRa.Bll.ReportBiz>.Proxy.DeleteSysReportSetupByKey(id);//清除系统报表设置数据
            List<CGridViewColumn> column = CommonUtil.GenReportGrid(id, id, default(ActualPriceMappedPriceType), 0, user.ID, type);//type 分组类型 0 总店 2 门店 3 地区 4 分类 5 品牌   
            // Trimming works on the list that GenReportGrid returned, so only this response loses
            // the columns.
            SetGridViewColumnVisible(column, type);
            return column;
        }
        /// <summary>
        /// Removes columns by name according to the grouping type. Type "2" drops only the branch
        /// columns; "3", "4" and "5" each drop a different set of item, class, brand, supplier or
        /// branch columns. "0" and any other value keep every column. When Find matches nothing it
        /// returns null, and Remove(null) just returns false, so a missing column name does not
        /// throw.
        /// </summary>
        private void SetGridViewColumnVisible(List<CGridViewColumn> source, string type) {
            switch (type) {
                case "2"://门店
                    source.Remove(source.Find(i => i.Name == "BranchId"));
                    source.Remove(source.Find(i => i.Name == "BranchName"));
                    break;
                case "3"://地区
                    source.Remove(source.Find(i => i.Name == "ItemId"));
                    source.Remove(source.Find(i => i.Name == "Barcode"));
                    source.Remove(source.Find(i => i.Name == "ItemName"));
                    source.Remove(source.Find(i => i.Name == "ItemClsId"));
                    source.Remove(source.Find(i => i.Name == "ItemClsName"));
                    source.Remove(source.Find(i => i.Name == "ItemBrandId"));
                    source.Remove(source.Find(i => i.Name == "ItemBrandName"));
                    source.Remove(source.Find(i => i.Name == "SupplierId"));
                    source.Remove(source.Find(i => i.Name == "SupplierName"));
                    break;
                case "4"://分类
                    source.Remove(source.Find(i => i.Name == "BranchId"));
                    source.Remove(source.Find(i => i.Name == "BranchName"));
                    source.Remove(source.Find(i => i.Name == "ItemId"));
                    source.Remove(source.Find(i => i.Name == "Barcode"));
                    source.Remove(source.Find(i => i.Name == "ItemName"));
                    source.Remove(source.Find(i => i.Name == "ItemBrandId"));
                    source.Remove(source.Find(i => i.Name == "ItemBrandName"));
                    source.Remove(source.Find(i => i.Name == "SupplierId"));
                    source.Remove(source.Find(i => i.Name == "SupplierName"));
                    break;
                case "5"://品牌
                    source.Remove(source.Find(i => i.Name == "BranchId"));
                    source.Remove(source.Find(i => i.Name == "BranchName"));
                    source.Remove(source.Find(i => i.Name == "ItemId"));
                    source.Remove(source.Find(i => i.Name == "Barcode"));
                    source.Remove(source.Find(i => i.Name == "ItemName"));
                    source.Remove(source.Find(i => i.Name == "ItemClsId"));
                    source.Remove(source.Find(i => i.Name == "ItemClsName"));
                    source.Remove(source.Find(i => i.Name == "ItemBrandId"));
                    source.Remove(source.Find(i => i.Name == "ItemBrandName"));
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 获取页面数据
        /// </summary>
        /// <returns></returns>
        public ObjResult GetPageData(string id, string searchType)
        {
             // Status is always 1 here. A failure inside GetSysReportColumn or GetLoadPower
             // propagates as an exception rather than changing the status.
             ObjResult objResult = new ObjResult(){ Status = 1};
            var gridcolumn = GetSysReportColumn(id, searchType);              
            PowerItem powerItem = base.GetLoadPower();
           
            objResult.Data = new { Power = powerItem, ColumnInfo = gridcolumn}; 
            
            return objResult;
        }
        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public override PelmeRa.Model.Report.ReportData GetSysReportData(object obj)
        {
            // The payload is read through dynamic, so the QueryParam, SysReportId, ActiveIndex and
            // PageSize members are resolved only at run time.
            dynamic param = obj;
            QueryAnlysisParams sp = new QueryAnlysisParams();
            // The operator id, operator branch and super-grant flag come from the session, not
            // from the request.
            sp.OperId = Sess.User.ID;
            sp.OperBranchId = Sess.User.OperBranchId;
            sp.OperSuperGrantFlag = Sess.User.SuperGrantFlag;
            sp.ReportType = param.QueryParam.GroupByModel;//分组类型
            sp.RptId = param.SysReportId.Value;
            // YearMonth is required. Any value Convert.ToDateTime can parse is reduced to its
            // month in yyyy-MM form, so the day part is discarded. Unparsable text throws a
            // FormatException.
            String yatMonthValue = ZalvoRa.Core.BaseUtil.VarToStr(param.QueryParam.YearMonth);
            if(!ZalvoRa.Core.BaseUtil.IsEmpty(yatMonthValue)){
                sp.YearMonth = Convert.ToDateTime(yatMonthValue).ToString("yyyy-MM");
            }else{
                throw new Exception("查询日期不能为空");
            }
         
            // Each optional filter is copied only when the member is present. The id-style keys
            // pass through DelBracket, while barcode and name are copied as they are.
            if (param.QueryParam.ItemId_Key != null)
            {
                sp.ItemId = ZalvoRa.Core.StrUtil.DelBracket(param.QueryParam.ItemId_Key.Value);
            }
            if (param.QueryParam.ItemBarcode != null)
            {
                sp.ItemBarcode = param.QueryParam.ItemBarcode.Value;
            }
            if (param.QueryParam.ItemName != null)
            {
                sp.ItemName = param.QueryParam.ItemName.Value;
            }
            if (param.QueryParam.ItemClsId_Key != null)
            {
                sp.ItemClsId = ZalvoRa.Core.StrUtil.DelBracket(param.QueryParam.ItemClsId_Key.Value);            
            }
            if (param.QueryParam.ItemBrandId_Key != null)
            {
                sp.ItemBrandId = ZalvoRa.Core.StrUtil.DelBracket(param.QueryParam.ItemBrandId_Key.Value);              
            }
            if (param.QueryParam.BranchId != null)
            {
                sp.BranchId = ZalvoRa.Core.StrUtil.DelBracket(param.QueryParam.BranchId.Value);
            }
            if (param.QueryParam.BranchRegionId != null)
            {
                sp.BranchRegionId = ZalvoRa.Core.StrUtil.DelBracket(param.QueryParam.BranchRegionId.Value);
            }
            if (param.QueryParam.BranchClsId != null)
            {
                sp.BranchClsId = ZalvoRa.Core.StrUtil.DelBracket(param.QueryParam.BranchClsId.Value);             
            }        
           
            PagerInfo pagerInfo = new PagerInfo();//获取前端分页数据
            // The client sends a one-based page number and the pager is zero-based, so page 1
            // becomes ActiveIndex 0.
            pagerInfo.ActiveIndex = (int)(param.ActiveIndex.Value) - 1;
            pagerInfo.PageSize = (int)(param.PageSize.Value);
            // totalData is handed to GetQueryAnlysis and read afterwards as the summary table.
            // pagerInfo is likewise read after the call for the record count.
            DataTableRef totalData = new DataTableRef();
           
            DataTable dtGrid = PelmeRa.Bll.DataBiz<PelmeRa.Bll.ReportBiz>.Proxy.GetQueryAnlysis(pagerInfo, sp,totalData);

            
            return new PelmeRa.Model.Report.ReportData()
            {
                TotalCount = pagerInfo.GetRecordCount(),
                DataList = dtGrid,
                TotalData = totalData.Table//汇总数据
            };
        }
        #region 进销存相关
        /// <summary>
        /// 获取开启结束月的日期，以便进行日结和月结
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public Object GetJxcDaySumDate(Object request)
        {
            // Any date value is normalised to yyyy-MM-dd before it goes to the proxy. Both
            // returned dates then have '-' swapped for '/' and are trimmed.
            string dateText = ZalvoRa.Core.BaseUtil.VarToDate((request as dynamic).date).ToString("yyyy-MM-dd");  
            string beginDate = PelmeRa.Bll.DataBiz<PelmeRa.Bll.ReportBiz>.Proxy.GetJXCDaySumBeginDate().Replace("-","/").Trim();
            string endDate = PelmeRa.Bll.DataBiz<PelmeRa.Bll.ReportBiz>.Proxy.GetJXCDaySumEndDate(dateText).Replace("-", "/").Trim();
            // When no end date comes back, the current day is used, in the same slash-separated
            // form.
            if (string.IsNullOrEmpty(endDate))
            {
                endDate = DateTime.Now.ToString("yyyy-MM-dd").Replace("-", "/").Trim();
            }
            return new { beginDate = beginDate, endDate = endDate};                       
        }
        /// <summary>
        /// 生成进销存的日计算
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public String  CrateJXCDaySumData(Object request)
        {
            // Any exception from the proxy is swallowed and reported as "-1", and success returns
            // "1". resultString is only returned from the catch path.
            string resultString = string.Empty;
            DateTime date = ZalvoRa.Core.BaseUtil.VarToDate((request as dynamic).date);
            string dateText =date.ToString("yyyy-MM-dd");
            try
            {                
                PelmeRa.Bll.DataBiz<PelmeRa.Bll.ReportBiz>.Proxy.CreateJxcDaySumData(dateText);
                return "1";
            }
            catch (Exception)
            {
                resultString = "-1";
            }
            return resultString;
        }
        /// <summary>
        /// 生成进销存月结
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public String CreateJxcSettleMonthData(Object request)
        {            
            string resultString = string.Empty;
            DateTime date = ZalvoRa.Core.BaseUtil.VarToDate((request as dynamic).date);
            string dateText = date.ToString("yyyy-MM-dd");
            try
            {
                // On success this returns "1". On failure it returns the exception's message
                // rather than a fixed code, so a caller must treat any other string as error text.
                PelmeRa.Bll.DataBiz<PelmeRa.Bll.ReportBiz>.Proxy.CreateJxcSettleMonthData(dateText);
                return "1";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }
        /// <summary>
        /// 判断下月是否月结/判断指定月份是否月结
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public Object JudgeIsJxcSettle(Object request)
        {           
            // Hyphens are stripped before the settlement checks, so a yyyy-MM month becomes yyyyMM
            // and a yyyy-MM-dd date becomes yyyyMMdd.
            string month = ZalvoRa.Core.BaseUtil.VarToStr((request as dynamic).month).Replace("-", "").Trim();
            string date = ZalvoRa.Core.BaseUtil.VarToStr((request as dynamic).settleDate).Replace("-", "").Trim();
            // Each boolean answer from the proxy is sent back as "1" or "0".
            string isNextMonthSettle = PelmeRa.Bll.DataBiz<PelmeRa.Bll.ReportBiz>.Proxy.JudgeIsJxcSettleMonth(month) ? "1" : "0";
            string isSettleMonth = PelmeRa.Bll.DataBiz<PelmeRa.Bll.ReportBiz>.Proxy.JudgeIsJxcSettleDay(date) ? "1" : "0";
            string beginDate = PelmeRa.Bll.DataBiz<PelmeRa.Bll.ReportBiz>.Proxy.GetJXCDaySumBeginDate().Replace("-", "/").Trim();
            // The end date is looked up with the raw settleDate text, hyphens included, unlike the
            // stripped value used for JudgeIsJxcSettleDay.
            string endMonthDate = PelmeRa.Bll.DataBiz<PelmeRa.Bll.ReportBiz>.Proxy.GetJXCDaySumEndDate(ZalvoRa.Core.BaseUtil.VarToStr((request as dynamic).settleDate)).Replace("-", "/").Trim();
            return new { isNextMonthSettle = isNextMonthSettle, isSettleMonth = isSettleMonth, beginDate = beginDate, endDate = endMonthDate };
        }
        [System.Web.Http.HttpPost]
        public void SetSettleEndDate( Object request)
        {
            // The date is normalised to yyyy-MM-dd and passed on. The endpoint returns nothing, so
            // a failure reaches the caller only as an exception.
            string date = ZalvoRa.Core.BaseUtil.VarToDate((request as dynamic).date).ToString("yyyy-MM-dd");  
            PelmeRa.Bll.DataBiz<PelmeRa.Bll.ReportBiz>.Proxy.SetSettleEndDate(date);
        }
        #endregion
        #endregion
    }
}
