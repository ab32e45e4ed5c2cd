/*
 * Turns a report's query conditions into two forms: a readable "description:value;" summary and an
 * AND-joined SQL filter fragment over table alias a. The filter is built from two JSON lists on a
 * dynamic request object: QueryParam, whose meaning depends on ParamType, and filterColumns, which
 * carry an explicit Operator. TransCompareSymbol does two jobs: it gives the display text for an
 * operator, and through IsCompareSymbol it acts as the list of allowed operators. Text values are
 * escaped by doubling quotes, and column names by doubling closing brackets. Report setup methods
 * load a report's config into controller fields, which GetFuncId later reads, and build its grid
 * columns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Text;
using System;
using System.Globalization;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using PelmeRa.Bll;
using PelmeRa.Model;
using GalvaVio.Web;
using GalvaVio.Web.Report;
using ZalvoRa.Core;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using ReportConfig = GalvaVio.Web.ReportConfig;

namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        /// <summary>
        /// Builds one "ParamDesc:value;" segment for each condition whose final value is non-empty.
        /// DefaultValue is trimmed, so it must not be null. For example, a FilterNum condition with
        /// Param "&gt;=" and value "5" becomes its description, then the mapped text for "&gt;=",
        /// then 5.
        /// </summary>
        protected string GetEncodedCondis(List<GalvaVio.Web.ReportCondiItem> QueryParam)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var condi in QueryParam)
            {
                var defVal = condi.DefaultValue.Trim();
                if (condi.ParamType=="RadioList")
                {
                    // Param must be a JArray of Value/Text items, or the cast throws. A matching
                    // Value is replaced by its Text, and an unmatched value is kept as typed.
                    var arr = (JArray)(condi.Param);
                    foreach (JToken jt in arr)
                    {
                        if (jt["Value"].VarToStr() == defVal)
                        {
                            defVal = jt["Text"].VarToStr(); continue;
                        }
                    }
                }
                else if (condi.ParamType=="DropDown")
                {
                    // The same lookup as for RadioList, but on Id/Name pairs.
                    var arr = (JArray)(condi.Param);
                    foreach (JToken jt in arr)
                    {
                        if (jt["Id"].VarToStr() == defVal)
                        {
                            defVal = jt["Name"].VarToStr(); continue;
                        }
                    }
                }
                else if (condi.ParamType=="FilterNum")
                {
                    // An unknown symbol maps to "", so only the number remains.
                    defVal = $"{(TransCompareSymbol(condi.Param.VarToStr()))}{defVal}";
                }
                else if(condi.ParamType== "FieldCompare")
                {
                    // This branch ignores DefaultValue and joins Value1, Validators and Value2
                    // directly.
                    defVal = $"{(condi.Value1)}{(condi.Validators)}{(condi.Value2)}";
                }
                else if(condi.ParamType=="FieldIsNull")
                {
                    defVal = $"{(condi.Value1)}{(condi.Validators)}{(condi.Value2)}";
                }
                // Conditions that end up empty leave no segment, including an empty FieldCompare.
                if(!string.IsNullOrEmpty(defVal))
                {
                    sb.Append(condi.ParamDesc + ":" + defVal + ";");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only the six listed symbols map to text, for example "&gt;=" to "大于等于". Any other input,
        /// including null, gives "", which IsCompareSymbol treats as a rejected operator.
        /// </summary>
        public string TransCompareSymbol(string symbol)
        {
            string result = "";
            switch (symbol)
            {
                case "=":
                    result = "等于";
                    break;
                case "<>":
                    result = "不等于";
                    break;
                case ">":
                    result = "大于";
                    break;
                case ">=":
                    result = "大于等于";
                    break;
                case "<":
                    result = "小于";
                    break;
                case "<=":
                    result = "小于等于";
                    break;
            }
            return result;
        }

         /// <summary>
         /// Numeric export columns get null and all others get an empty string.
         /// </summary>
         internal string GetCellEnd(ExportColumn c)
        {
            if (c.IsNumber)
            {
                return null;
            }
            return "";
        }
        #region 过滤条件变换

        /// <summary>
        /// Doubling quotes keeps the value inside a '...' literal, for example it's becomes it''s.
        /// A null value stays null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Doubling "]" keeps the name inside [...], for example a]b becomes a]]b.
        /// </summary>
        private static string EscapeSqlName(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }

        private bool IsCompareSymbol(string symbol)
        {
            return !string.IsNullOrEmpty(TransCompareSymbol(symbol));
        }

        /// <summary>
        /// Parses with the invariant culture and allows a sign, a decimal point and an exponent, so
        /// "-12.5" and "1.5E3" both pass.
        /// </summary>
        private static bool IsNumberText(string value)
        {
            decimal parsedNumber;
            return decimal.TryParse(value, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out parsedNumber);
        }

        /// <summary>
        /// Returns null when no condition adds a clause, because condiStr is only ever set by
        /// linking a clause onto it.
        /// </summary>
        public string GetFullFilter(dynamic obj)
        {
            string condiStr = null;
            List<ReportCondiItem> condis = null;
            if (obj.QueryParam != null)
            {
                // QueryParam is written back to JSON text and read again as a typed condition
                // list.
                condis = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ReportCondiItem>>(obj.QueryParam.ToString());
            }

            if (condis != null)
            {
                foreach (ReportCondiItem condi in condis)
                {
                    // A QueryParam condition adds a clause only if it is marked as a filter field
                    // and has a value.
                    if (!string.IsNullOrEmpty(condi.DefaultValue) && condi.IsFilterField)
                    {
                        var lp = "a.[" + EscapeSqlName(condi.ParamName) + "]";
                        string itemStr = null;
                        if (condi.ParamType == "PickBox")
                        {
                            var val = condi.DefaultValue;
                            // Names ending in "id" (any case) use the decoded key with no
                            // wildcard. Other names use the decoded value as a prefix match with a
                            // trailing %.
                            if (condi.ParamName.ToLower().EndsWith("id"))
                            {
                                val = "'" + EscapeSqlText(Common.DecodeKeyAsStr(val)) + "'";
                            }
                            else
                            {
                                val = "'" + EscapeSqlText(Common.DecodeValueAsStr(val)) + "%'";
                            }
                            itemStr = lp + " like " + val;
                        }
                        else if (condi.ParamType == "MultiPickBox")
                        {
                            var val = condi.DefaultValue;
                            // Escaping runs before the split, so quotes inside keys are doubled
                            // while the inserted ',' separators stay active. For example, keys
                            // "1;2" give in ('1','2').
                            val = "'" + EscapeSqlText(Common.DecodeKeyAsStr(val)).Replace(";", "','") + "'";
                            itemStr = lp + " in (" + val + ")";
                        }
                        else if (condi.ParamType == "FilterNum")
                        {
                            // The operator must be one of the six symbols and the value must parse
                            // as a number, or the condition is skipped. For example, ">" with "10"
                            // gives a.[X]>10.
                            if (condi.Param.ToString() == "") continue;
                            if (!IsCompareSymbol(condi.Param.ToString())) continue;
                            var numVal = condi.DefaultValue.Trim();
                            if (!IsNumberText(numVal)) continue;
                            itemStr = lp + condi.Param.ToString() + numVal;
                        }
                        else if (condi.ParamType == "DateSpan")
                        {
                            // The value has the form "from;to", and either side may be empty. From
                            // gets 00:00:00 and to gets 23:59:59, and the result is parenthesized
                            // only if at least one side is present.
                            var tmpMate = condi.DefaultValue.Trim().Split(';');
                            var dateFrom = tmpMate[0].Trim();
                            var dateTo = tmpMate.Length > 1 ? tmpMate[1].Trim() : "";
                            if (dateFrom != "")
                            {
                                itemStr = string.Format("{0}>='{1}'", lp, EscapeSqlText(dateFrom + " 00:00:00"));
                            }
                            if (dateTo != "")
                            {
                                itemStr = Common.Link(itemStr, " and ", string.Format("{0}<='{1}'", lp, EscapeSqlText(dateTo + " 23:59:59")));
                            }
                            if (!string.IsNullOrEmpty(itemStr))
                            {
                                itemStr = "(" + itemStr + ")";
                            }
                        }
                        else if (condi.ParamType == "DropDown")
                        {
                            var val = condi.DefaultValue;
                            // The column is compared with the option's Name, not its Id. The first
                            // matching Id is swapped for its Name, and an unmatched value is used
                            // as is.
                            var arr = (JArray)(condi.Param);
                            foreach (JToken jt in arr)
                            {
                                if (jt["Id"].VarToStr() == val)
                                {
                                    val = jt["Name"].VarToStr(); break;
                                }
                            }
                            itemStr = lp + " = '" + EscapeSqlText(val) + "'";

                        }
                        else
                        {
                            // Every other type becomes a contains match: the trimmed value is
                            // wrapped in % on both sides and passed through SqlUtil.CheckSQLStr.
                            itemStr = lp + " like " + SqlUtil.CheckSQLStr("%" + condi.DefaultValue.Trim() + "%");
                        }
                        if (!string.IsNullOrEmpty(itemStr))
                        {
                            condiStr = Common.Link(condiStr, " and ", itemStr);
                        }
                    }
                }
            }
            List<ReportCondiItem> newcondis = null;
            if (obj.filterColumns != null)
            {
                newcondis = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ReportCondiItem>>(obj.filterColumns.ToString());
            }

            if (newcondis != null)
            {
                foreach (ReportCondiItem condi in newcondis)
                {
                    // filterColumns entries use their own Operator, and entries with an empty
                    // operator add nothing.
                    if (condi.IsFilterField)
                    {
                        var lp = "a.[" + EscapeSqlName(condi.ParamName) + "]";
                        string itemStr = null;
                        if (condi.Operator.ToString() != "")
                        {
                            if (condi.Operator.ToString() == "IS NULL" || condi.Operator.ToString() == "IS NOT NULL")
                            {
                                // IS NULL and IS NOT NULL need no value, so they are emitted even
                                // when DefaultValue is empty.
                                itemStr = string.Format("{0} {1}", lp, condi.Operator.ToString());
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(condi.DefaultValue)) continue;
                                // Only LIKE, NOT LIKE or one of the six compare symbols gets past
                                // this check, and the rest are skipped.
                                if (condi.Operator.ToString() != "LIKE" && condi.Operator.ToString() != "NOT LIKE" && !IsCompareSymbol(condi.Operator.ToString())) continue;
                                if (condi.Operator.ToString() == "LIKE" || condi.Operator.ToString() == "NOT LIKE")
                                {
                                    // LIKE and NOT LIKE always wrap the value in % on both sides,
                                    // whatever the column type.
                                    itemStr = string.Format("{0} {1} '%{2}%'", lp, condi.Operator.ToString(), EscapeSqlText(condi.DefaultValue));
                                }
                                else if (condi.ParamType == "date")
                                {
                                    if (condi.Operator.ToString() == "=")
                                    {
                                        // SQL Server style 23 renders yyyy-mm-dd, so "=" matches
                                        // the whole day regardless of the time part. Other
                                        // operators compare the raw column.
                                        itemStr = string.Format("CONVERT(varchar(100), {0}, 23) {1} '{2}'", lp, condi.Operator.ToString(), EscapeSqlText(condi.DefaultValue));
                                    }
                                    else
                                    {
                                        itemStr = string.Format("{0} {1} '{2}'", lp, condi.Operator.ToString(), EscapeSqlText(condi.DefaultValue));
                                    }
                                }
                                else if (condi.ParamType == "datetime")
                                {
                                    if (condi.Operator.ToString() == "=")
                                    {
                                        // Style 20 renders yyyy-mm-dd hh:mi:ss, so "=" ignores
                                        // fractional seconds.
                                        itemStr = string.Format("CONVERT(varchar(100), {0}, 20) {1} '{2}'", lp, condi.Operator.ToString(), EscapeSqlText(condi.DefaultValue));
                                    }
                                    else
                                    {
                                        itemStr = string.Format("{0} {1} '{2}'", lp, condi.Operator.ToString(), EscapeSqlText(condi.DefaultValue));
                                    }
                                }
                                else
                                {
                                    itemStr = string.Format("{0} {1} '{2}'", lp, condi.Operator.ToString(), EscapeSqlText(condi.DefaultValue));
                                }
                            }
                            if (!string.IsNullOrEmpty(itemStr))
                            {
                                condiStr = Common.Link(condiStr, " and ", itemStr);
                            }
                        }
                    }
                }
            }
            return condiStr;
        }

        #endregion

        #region 报表设置
        /// <summary>
        /// 动态获取报表样本查询条件
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public dynamic GetSysReportCondi(string id)
        {
            // If no report is found, the fields below keep their earlier values, but the query
            // items are still built from id.
            dynamic report = ReportDataUtil.GetReportById(id);
            if (report != null)
            {
                var r = report as ReportConfig;
                // These fields are shared with the rest of the controller, and GetFuncId returns
                // the FuncNo set here.
                funcId = r.Id;
                FuncNo = r.FuncNo;
                ReportTip = r.ReportTip;
                Power = GetLoadPower();


            }
            return new { QueryItems = CreateQueryCondiPart(id), Power = Power, ReportTip = ReportTip };
        }

        /// <summary>
        /// Returns whatever FuncNo currently holds, so GetSysReportCondi must run first for this to
        /// reflect the requested report.
        /// </summary>
        protected override string GetFuncId()
        {
            return FuncNo;
        }


        #endregion

        public List<CGridViewColumn> GetSysReportColumn(string id,  string searchType, bool initDeleteColumns)
        {
            // When initDeleteColumns is true, the stored setup for this id is deleted before the
            // grid is generated, so generation does not read the old setup.
            if (initDeleteColumns)//是否删除列
            {
                DataBiz<ReportBiz>.Proxy.DeleteSysReportSetupByKey(id);
            }
            // Grid columns are generated for the current session user's ID.
            return Common.GenReportGrid(id, false, Sess.User.ID, searchType, "0");
        }
    }
}
