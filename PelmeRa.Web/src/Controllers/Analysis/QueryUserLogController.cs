/*
 * Builds seven user-log counts for a report from posted query conditions. The QueryParam JSON is
 * parsed into condition items, and those with a value that are not filter fields become a
 * name-to-value dictionary, handled according to ParamType. Cashier, branch and log-info values
 * become a shared SQL filter prefix, and BeginDate and EndDate bound every query. Each count comes
 * from a separate UserLogBiz.Proxy.ListByParams call for one FunId, and the seven counts return as
 * strings in an anonymous object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using GalvaVio.Web;
using ElleRio;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Retail;
using PelmeRa.Model;
using PelmeRa.Model.Retail;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json;

namespace PelmeRa.Web.Controllers.Analysis
{
    public class QueryUserLogController : OtherReportCommon
    {
        /// <summary>
        /// Overrides the base class's function id with a fixed string, used as it stands.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0481";
        }



        //获取统计数据
        [HttpPost]
        public object GetSysReportTotal(dynamic obj)
        {
            // Stays null when QueryParam is absent, which leaves oprParams empty so the BeginDate
            // lookup further down throws.
            List<GalvaVio.Web.ReportCondiItem> reportCondiItem = null;
            if (obj.QueryParam != null)
            {
                reportCondiItem = JsonConvert.DeserializeObject<List<GalvaVio.Web.ReportCondiItem>>(obj.QueryParam.ToString());
            }
            Dictionary<string, object> oprParams = new Dictionary<string, object>();
            if (reportCondiItem != null)
            {
                foreach (var item in reportCondiItem)
                {
                    // Items with a null or empty DefaultValue, and items flagged IsFilterField,
                    // add nothing to oprParams.
                    if (!string.IsNullOrEmpty(item.DefaultValue) && !item.IsFilterField)
                    {
                        if (item.ParamType == "DateSpan")
                        {
                            // ParamName and DefaultValue each hold two parts split by ';', so
                            // names "X;Y" with value "a;b" give oprParams["X"]="a" and
                            // oprParams["Y"]="b".
                            string[] p = item.ParamName.Split(';');
                            string[] value = item.DefaultValue.Trim().Split(';');
                            // A DefaultValue of exactly ";" means both ends are blank, so no
                            // entries are added.
                            if (item.DefaultValue != null && item.DefaultValue != ";")
                            {
                                // Indexer assignment overwrites an earlier entry with the same
                                // name, whereas the Add calls below throw ArgumentException on a
                                // duplicate name.
                                oprParams[p[0]] = value[0];
                                oprParams[p[1]] = value[1];

                                // The dates are compared as text, which follows date order only
                                // when both use the same format, and a start that sorts after the
                                // end stops the request with an exception.
                                if (string.Compare(value[0], value[1]) == 1)
                                {
                                    throw new Exception("开始日期不能大于结束日期");
                                }
                            }
                        }
                        else if (item.ParamType == "DateTimeSpan")
                        {
                            //根据准确日期进行参数加工
                            string[] p = item.ParamName.Split(';');
                            string[] value = item.DefaultValue.Trim().Split(';');
                            if (item.DefaultValue != null && item.DefaultValue != ";")
                            {
                                // Date-only input is widened to whole days, so a start "d" becomes
                                // "d 00:00:00" and an end "d" becomes "d 23:59:59".
                                if (item.ParamInfo == "yyyy-MM-dd")
                                {
                                    value[0] = value[0] + " 00:00:00";
                                    value[1] = value[1] + " 23:59:59";
                                }
                                oprParams[p[0]] = value[0];
                                oprParams[p[1]] = value[1];

                                if (string.Compare(value[0], value[1]) == 1)
                                {
                                    throw new Exception("开始日期不能大于结束日期");
                                }
                            }
                        }
                        else if (item.ParamType == "PickBox")
                        {
                            // Stores the value after ExString.DelBracket under the single
                            // ParamName.
                            oprParams.Add(item.ParamName, ZalvoRa.Core.ExString.DelBracket(item.DefaultValue));
                        }
                        else if (item.ParamType == "MultiPickBox")
                        {
                            oprParams.Add(item.ParamName, ZalvoRa.Core.ExString.DelBracket(item.DefaultValue));
                        }
                        else if (item.ParamType == "FilterNum")
                        {
                            if (!string.IsNullOrEmpty(item.DefaultValue))
                            {
                                string[] p = item.ParamName.Split(';');
                                // The first name gets item.Param as a string and the second gets
                                // the entered value.
                                oprParams[p[0]] = item.Param.ToString();
                                oprParams[p[1]] = item.DefaultValue;
                            }
                        }
                        else if (item.ParamType == "ValueScope")
                        {
                            if (!string.IsNullOrEmpty(item.DefaultValue))
                            {
                                string[] p = item.ParamName.Split(';');
                                // A value without ';' leaves value[1] missing, so the next lines
                                // throw IndexOutOfRangeException.
                                string[] value= item.DefaultValue.Split(';');
                                oprParams[p[0]] = value[0];
                                oprParams[p[1]] = value[1];

                            }
                        }
                        else
                        {
                            // Any other ParamType is stored unchanged under ParamName.
                            oprParams.Add(item.ParamName, item.DefaultValue);
                        }
                    }
                }
            }

            // Each condition ends in " and " so the FunId clause can be appended directly, and
            // "1=1" keeps the filter valid when no condition is added.
            string strWhere ="1=1 and ";

            if (oprParams.ContainsKey("CashierId"))
            {
                // An empty value adds no condition for that key.
                var cashierParam = oprParams.Where(p => p.Key == "CashierId").First();
                if (cashierParam.Value.ToString() != "")
                {
                    // The cashier value passes through StrUtil.DelBracket and SqlUtil.CheckSQLStr
                    // and is appended unquoted as the a.OperId comparison.
                    strWhere += "  a.OperId=" + ZalvoRa.Core.SqlUtil.CheckSQLStr(ZalvoRa.Core.StrUtil.DelBracket( cashierParam.Value.ToString())) + " and ";
                }
            }

             if (oprParams.ContainsKey("BranchId"))
            {
                var branchParam = oprParams.Where(p => p.Key == "BranchId").First();
                if (branchParam.Value.ToString() != "")
                {
                    strWhere += " a.BranchId=" + ZalvoRa.Core.SqlUtil.CheckSQLStr(ZalvoRa.Core.StrUtil.DelBracket(branchParam.Value.ToString())) + " and ";
                }
            }

            //操作项目
            if (oprParams.ContainsKey("LogInfo"))
            {
                var logInfoParam = oprParams.Where(p => p.Key == "LogInfo").First();
                if (logInfoParam.Value.ToString() != "")
                {
                    // Unlike the cashier and branch values, LogInfo is not passed through
                    // DelBracket.
                    strWhere += " a.LogInfo=" + ZalvoRa.Core.SqlUtil.CheckSQLStr(logInfoParam.Value.ToString()) + " and ";
                }
            }

            
               //日期
            var beginDate = oprParams.Where(p => p.Key == "BeginDate").First().Value.ToString().Replace("'", "''");

            // Both BeginDate and EndDate must be in oprParams or First throws
            // InvalidOperationException, and single quotes are doubled before the values go inside
            // quoted literals.
            var endDate = oprParams.Where(p => p.Key == "EndDate").First().Value.ToString().Replace("'", "''");

            // The same proxy serves all seven queries that follow.
            var logBiz = UserLogBiz.Proxy;

            // Each count loads the matching rows and takes the list's Count, and the end bound
            // adds " 23:59:59" so the whole end day is included.
            string deleteItem = logBiz.ListByParams(new EntityParams { SqlFilter = strWhere + "  a.FunId = 'DeleteItem' and a.operDate between  '" + beginDate + "'  and  ' " + endDate + "  23:59:59'" }).Count.ToString();
                    // LIKE with a trailing % counts every FunId that starts with ItemHold, while
                    // the other queries match one FunId exactly.
                    string itemhold = logBiz.ListByParams(new EntityParams { SqlFilter = strWhere + "  a.FunId like 'ItemHold%' and a.operDate between  '" + beginDate + "'  and   '" + endDate + "  23:59:59'" }).Count.ToString();
                    string retailReturn = logBiz.ListByParams(new EntityParams { SqlFilter = strWhere + "  a.FunId = 'RetailCancel' and a.operDate between  '" + beginDate + "'  and   '" + endDate + "  23:59:59'" }).Count.ToString();
                    string openBox = logBiz.ListByParams(new EntityParams { SqlFilter = strWhere + "  a.FunId = 'OpenBox' and a.operDate between  '" + beginDate + "'  and   '" + endDate + "  23:59:59'" }).Count.ToString();
                    string itemRemovePi = logBiz.ListByParams(new EntityParams { SqlFilter = strWhere + "  a.FunId = 'ItemRemovePi' and a.operDate between  '" + beginDate + "'  and   '" + endDate + "  23:59:59'" }).Count.ToString();
                    string updateItemPrice = logBiz.ListByParams(new EntityParams { SqlFilter = strWhere + "  a.FunId = 'UpdateItemPrice' and a.operDate between  '"+beginDate+"'  and   '"+endDate+"  23:59:59'" }).Count.ToString();
                    string couzhenCancel = logBiz.ListByParams(new EntityParams { SqlFilter = strWhere + "  a.FunId = 'CouzhenCancel' and a.operDate between  '" + beginDate + "'  and   '" + endDate + "  23:59:59'" }).Count.ToString();
                    // The anonymous object's property names come from the variable names, and each
                    // value is a count in string form.
                    return new { deleteItem, itemhold, retailReturn, openBox, itemRemovePi, updateItemPrice, couzhenCancel };


        }




    }
}
