/*
 * Serves report data over HTTP POST. GetSysReportData turns a dynamic request into parameters, a
 * filter and a page window, and fetches one page of rows plus a summary table through
 * ReportDataUtil. It returns both with the total record count. Subclasses can add parameters for
 * navigation queries by overriding AddDynParams, and a report can post-process its data through a
 * CustomReportBusiness class named after its id.
 */
#region
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalvaVio.Web;
using GalvaVio.Web.DataAdapters;
using MireLio.BLL;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using ZalvoRa.Core;
using ElleRio;
using System.Web.Http;
using PelmeRa.Web.CustomReportBusiness;
using PelmeRa.Model.Report;

#endregion

namespace PelmeRa.Web.Controllers {
    public partial class ReportController : BasePageController {

        #region 属性变量

        //记录报表所匹配功能点的数据
        public string funcId = "0";     //功能点ID
        public string FuncNo = "0";     //功能点编号
        public string ReportTip;        //提示信息
        /// <summary>
        /// Being static, this count is shared by every controller instance and every request.
        /// </summary>
        public static int PagedTotalCount = 0;  //总记录数（报表分页使用）

        public object param = null;

        //取得或设置在视图页面上改变某些条件后，页面数据就会随着查询重新绑定。
        public bool conditionIsChange = false;

        //图表Id
        public string SysReportGraphId = "";
        public string SysReportID="";
        //视图Id
        public string SysReportViewId = "";

        //报表字段集合

        private List<SysReportSetup> _columns;
        private SysReportView _sysReportView;
        private ReportViewConfig _viewConfig;
        private ReportGraphConfig _grapConfig;
        private SysReportGraph _sysReportGraph;

        //Y轴的字段集合
        private List<SysReportSetup> _columnsy;

        //X轴的字段集合
        private List<SysReportSetup> _columnsx;

        #endregion


      

        /// <summary>
        /// 套打PrintReport-获取报表数据-(主要用来获取导出数据)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public ExportData PrintReportData(dynamic obj)
        {
            var result = this.GetAllData(obj);

            return result;
        }

        /// <summary>
        /// 获取SysReport摘要信息
        /// </summary>
        public SysReport GetSysReportInfo(string sysReportId)
        {
            return SysReportBiz.Proxy.Load(sysReportId);
        }

        /// <summary>
        /// Ajax获取报表主体数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public virtual ReportData GetSysReportData(dynamic obj)
        {
            #region 5.1.0.7版本重构部分

            string sysReportId = obj.SysReportId.Value;
            Dictionary<string, object> dictParams = GetParams(obj);

            // The hook runs only when the request carries isNavQuery set to true; a request
            // without that field skips it.
            if (obj.isNavQuery != null && obj.isNavQuery.Value)
            {
                AddDynParams(dictParams, obj);
            }


            var pageInfo = new ReportPagerInfo();
            // The client sends a 1-based page number while the pager uses a 0-based index, so page
            // 1 becomes index 0.
            pageInfo.ActiveIndex = (int)obj.ActiveIndex.Value - 1;
            pageInfo.PageSize = (int)obj.PageSize.Value;

            // The same cache key is passed for every report and every request.
            string key = "ReportData_Cache_0";
            DataTable dtSummaryinfo = null;
            //报表数据
            DataTable dtData = ReportDataUtil.GetReportData(sysReportId, pageInfo, GetFullFilter(obj), dictParams, key, out dtSummaryinfo);

            // Column names of both tables are lowered, so clients and custom handlers must use
            // lowercase names.
            dtData = DataTableUtil.ColumnNameConvertToLower(dtData);
            dtSummaryinfo = DataTableUtil.ColumnNameConvertToLower(dtSummaryinfo);

            //报表数据封装成返回结果集(统计行数)
            ReportData reportData = new ReportData() { TotalCount = pageInfo.GetRecordCount(), DataList = dtData };


            //示例：自定义报表视图数据处理
            Type type = Assembly.Load("PelmeRa.Web").GetType("PelmeRa.Web.CustomReportBusiness." + sysReportId.Trim());
            // The lookup uses the trimmed report id, so id "SalesDaily" maps to
            // PelmeRa.Web.CustomReportBusiness.SalesDaily; missing, abstract or non-ICustomReport
            // types are skipped and the data stays as queried.
            if (type != null && !type.IsAbstract && typeof(ICustomReport).IsAssignableFrom(type))
            {
                // Activator.CreateInstance needs a public parameterless constructor, and a new
                // handler is built on each call.
                var customReport = (ICustomReport)Activator.CreateInstance(type);
                customReport.GetDataAfter(sysReportId, dtData, dtSummaryinfo);
            }

            // The summary is attached after the custom handler ran, so any in-place changes it
            // made to that table are returned.
            reportData.TotalData = dtSummaryinfo;

            return reportData;

            #endregion
        }

      

        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="dictParams"></param>
        /// <param name="obj"></param>
        protected virtual void AddDynParams(Dictionary<string, object> dictParams, dynamic obj)
        {

        }

    }
}
