/*
 * Turns a clicked report row, sent as JSON, into extra query parameters: AddDynParams copies the
 * row's navigation column into ParentId, then calls the NavDynamicParams hook for subclasses to
 * add more.
 */
using PelmeRa.Bll;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Report
{
    /// <summary>
    /// 二维表报表控制器,添加时自动将行报表中NavColumn的值转换成导航属性参数传递给后台
    /// </summary>
    public class NavReportController : ReportController
    {
        protected override void AddDynParams(Dictionary<string,object> dynParams,dynamic obj)
        {
            // An empty rowData adds nothing and skips the hook.
            if (((JContainer)obj.rowData).HasValues)
            { 
                // The key is NavColumn lowercased; if it is absent, ParentId stays unset but the
                // hook still runs.
                if(obj.rowData[obj.NavColumn.Value.ToLower()] != null)
                    dynParams["ParentId"] = obj.rowData[obj.NavColumn.Value.ToLower()].Value.Trim();
                NavDynamicParams(dynParams, obj.rowData);
            }
        }
        protected virtual void NavDynamicParams(Dictionary<string, object> dynParams,dynamic rowData)
        { 
        }
    }

    public class QueryItemClsSummaryController : NavReportController
    {
        protected override void NavDynamicParams(Dictionary<string, object> dynParams, dynamic rowData)
        {
            // Stores the lookup result for the row's branchname as ItemClsId.
            dynParams["ItemClsId"] = BranchBiz.Proxy.SearchByName(rowData.branchname.Value);
        }
    }
}
