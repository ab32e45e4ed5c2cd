/*
 * Builds the parameter dictionary for a report query from a dynamic request object and the current
 * user. Fixed entries are added first: the report id, an optional sort field, operator and branch
 * data, and a root parent for two reports. Their names are then frozen as reserved keys. Query
 * conditions, deserialized from JSON, are expanded into one or two entries each according to their
 * ParamType. Every condition name passes through ParamKey, so no condition can replace a fixed
 * entry, and date ranges are checked so the start does not sort after the end.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using GalvaVio.Web;
using PelmeRa.Model;
using Newtonsoft.Json;

using Aspose.Cells;
using PelmeRa.Bll;
using System.Data.SqlClient;
using System.Net.Http;
using MireLio.Hosting;
using MireLio.BLL;
using System.Net.Http.Headers;
using ElleRio;
using System.ComponentModel;

using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers
{
    public partial class ReportController :BasePageController
    {
        #region 获取参数，序列化，共用方法
        /// <summary>
        /// 获取参数，序列化，共用方法
        /// </summary>
        /// <returns></returns>
        protected Dictionary<string, object> GetParams(dynamic obj)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // The report id decides below which fixed entries are added.
            string rptId = obj.SysReportId.Value;
            List<ReportCondiItem> items = null;
            dic.Add("RptId", rptId);

            string strSortField;
            // A missing OrderBy becomes empty, so no CustomOrderByField entry is added.
            if (obj.OrderBy == null) { strSortField = ""; }
            else { strSortField = obj.OrderBy.Value; }
            if (!string.IsNullOrEmpty(strSortField))
            {
                dic.Add("CustomOrderByField", strSortField);
            }

            // These three reports get no OperId entry; every other report does.
            if (rptId != "Cs_Query_ConvenienceSummary" && rptId != "Cs_Query_ConvenienceDetail" && rptId!="Sys_Query_SysLog")
            {
                dic.Add("OperId", user.ID);
            }
            if (rptId == "Am_Query_ItemClsSummary" || rptId == "St_Query_ItemClsStock")
            {
                dic.Add("ParentId", "ROOT");
            }
            dic.Add("OperBranchId", user.OperBranchId);
            dic.Add("OperSuperGrantFlag", user.SuperGrantFlag);
            // Snapshot of the fixed names, taken before any condition is read; the comparer
            // ignores case, so a condition named "operid" is rejected as well.
            HashSet<string> reservedKeys = new HashSet<string>(dic.Keys, StringComparer.OrdinalIgnoreCase);
            // For this report the conditions may come nested under Condi; a top-level QueryParam
            // still replaces them below.
            if (rptId == "Am_Query_ItemDaysum")
            {
                if (obj != null && obj.Condi != null && obj.Condi.QueryParam != null)
                {
                    items = JsonConvert.DeserializeObject<List<ReportCondiItem>>(obj.Condi.QueryParam.ToString());
                }
            }

            // When present, the top-level QueryParam list wins over the Condi list.
            if (obj.QueryParam != null)
            {
                items = JsonConvert.DeserializeObject<List<ReportCondiItem>>(obj.QueryParam.ToString());
            }
                
            
            if (items != null)
            {
                foreach (var condition in items)
                {
                    // Conditions with an empty value, or flagged as filter fields, add nothing.
                    if (!string.IsNullOrEmpty(condition.DefaultValue) && condition.IsFilterField == false)
                    {
                        if (condition.ParamType == "DateSpan")
                        {
                            // ParamName and DefaultValue each hold a start and an end part split
                            // by ';'. For example, names "From;To" with value "A;B" give From=A
                            // and To=B. A value without ';' throws on val[1].
                            var paramNames = condition.ParamName.Split(';');
                            var val = condition.DefaultValue.Trim().Split(';');

                            // A bare ";" means both bounds were left empty, so the range is
                            // skipped.
                            if (condition.DefaultValue != null && condition.DefaultValue != ";")
                            {
                                // Date-only values are widened to the whole day, with the start at
                                // 00:00:00 and the end at 23:59:59, so the end day is included.
                                if (condition.ParamInfo == "yyyy-MM-dd")
                                {
                                    val[0] = val[0] + " 00:00:00";
                                    val[1] = val[1] + " 23:59:59";
                                }
                                // The indexer overwrites an earlier condition entry with the same
                                // name, whereas Add would throw.
                                dic[ParamKey(reservedKeys, paramNames[0])] = val[0];
                                dic[ParamKey(reservedKeys, paramNames[1])] = val[1];
                                // The comparison is textual, so it matches chronological order
                                // when both bounds share the same fixed-width layout. A start that
                                // sorts after the end aborts the whole build.
                                if (string.Compare(val[0], val[1]) == 1)
                                {
                                    throw new Exception("开始日期不能大于结束日期");
                                }
                            }
                        }
                        else if (condition.ParamType == "DateTimeSpan")
                        {
                            // Same steps as DateSpan, including the whole-day widening when
                            // ParamInfo is date-only.
                            var paramNames = condition.ParamName.Split(';');
                            var val = condition.DefaultValue.Trim().Split(';');

                            if (condition.DefaultValue != null && condition.DefaultValue != ";")
                            {
                                if (condition.ParamInfo == "yyyy-MM-dd")
                                {
                                    val[0] = val[0] + " 00:00:00";
                                    val[1] = val[1] + " 23:59:59";
                                }
                                dic[ParamKey(reservedKeys, paramNames[0])] = val[0];
                                dic[ParamKey(reservedKeys, paramNames[1])] = val[1];
                                if (string.Compare(val[0], val[1]) == 1)
                                {
                                    throw new Exception("开始日期不能大于结束日期");
                                }
                            }
                        }
                        else if (condition.ParamType == "PickBox")
                        {
                            // Add throws if an earlier condition already used this name.
                            dic.Add(ParamKey(reservedKeys, condition.ParamName), condition.DefaultValue.DelBracket());
                        }
                        else if (condition.ParamType == "MultiPickBox")
                        {
                            dic.Add(ParamKey(reservedKeys, condition.ParamName), condition.DefaultValue.DelBracket());
                        }
                        else if (condition.ParamType == "FilterNum")
                        {
                            if (!string.IsNullOrEmpty(condition.DefaultValue))
                            {
                                string[] paramNames = condition.ParamName.Split(';');

                                // ParamName holds two names split by ';': the first gets
                                // condition.Param and the second gets the entered value.
                                dic[ParamKey(reservedKeys, paramNames[0])] = condition.Param.ToString();
                                dic[ParamKey(reservedKeys, paramNames[1])] = condition.DefaultValue;
                            }
                        }
                        else if (condition.ParamType == "ValueScope")
                        {
                            if (!string.IsNullOrEmpty(condition.DefaultValue))
                            {
                                string[] paramNames = condition.ParamName.Split(';');
                                // DefaultValue is expected as "low;high", and each bound goes to
                                // the matching name; a value without ';' throws on scopeValues[1].
                                string[] scopeValues = condition.DefaultValue.Split(';');
                                dic[ParamKey(reservedKeys, paramNames[0])] = scopeValues[0];
                                dic[ParamKey(reservedKeys, paramNames[1])] = scopeValues[1];
                            }
                        }
                        else
                        {
                            // Any other type is passed through as a single entry holding the raw
                            // value.
                            dic.Add(ParamKey(reservedKeys, condition.ParamName), condition.DefaultValue);
                        }
                    }
                }
            }
            return dic;
        }

        private static string ParamKey(HashSet<string> reservedKeys, string name)
        {
            if (name != null && reservedKeys.Contains(name.Trim().TrimStart('@')))
            {
                throw new Exception("查询参数名无效: " + name);
            }
            return name;
        }
        #endregion

    }
}
