/*
 * Builds a report export as an HTML table styled with Excel's mso-number-format rules, so Excel
 * can open it as a spreadsheet. GetAllData collects the rows and the visible, ordered columns for
 * a report. Execute turns rows and columns into markup in this order: a title row, an export-date
 * and operator row, a filter placeholder, a one- or two-level header, the data rows and an
 * optional totals row. It then replaces the placeholder with the encoded query conditions. In
 * every section, Execute skips any column whose Name is missing from the DataTable, so the header,
 * body and totals cells stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Text;
using System.Data;
using PelmeRa.Model.Report;
using GalvaVio.Web;
using Newtonsoft.Json;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using Aspose.Cells;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : BasePageController
    {
        /// <summary>
        /// A viewId of zero means a system report, which is fetched directly with the caller's
        /// column list. Any other value is handed to ExecReportView, and the `as` cast yields null
        /// if that call returns something other than ExportData.
        /// </summary>
        public ExportData GetAllData(dynamic obj)
        {
            ExportData eData = new ExportData();
            ReportData dataSource = new ReportData();
            List<ExportColumn> cols = new List<ExportColumn>();
            // viewId is parsed from its string form, so a missing or non-integer value throws
            // instead of choosing a branch.
            if (int.Parse(obj.viewId.ToString()) == 0)
            {
                // An unbounded page size on page 1 puts every row into one page, so the export is
                // not cut at the screen's paging.
                obj.Condi.PageSize = int.MaxValue;
                obj.Condi.ActiveIndex = 1;
                dataSource = (ReportData)GetSysReportData(obj.Condi);
                if (obj.Column != null)
                {
                    // Column arrives as JSON text; when it is absent, cols stays empty and the
                    // export has no data columns.
                    cols = JsonConvert.DeserializeObject<List<ExportColumn>>(obj.Column.ToString());
                }
                cols = cols.Where(a => { return a.Visible; }).OrderBy(a => { return a.Index; }).ToList();
                eData.Columns = cols;
                eData.ReportData = dataSource;
            }
            else
            {
                eData = ExecReportView(obj) as ExportData;
            }
            return eData;
        }

        /// <summary>
        /// Execute returns the whole document as one string.
        /// </summary>
        public string Execute(ReportData dataSource, string fileName, List<ReportCondiItem> QueryParam, List<ExportColumn> Column, Type entityType = null)
        {
            // This is a padding template. When a date string is shorter than its FormatString, the
            // missing tail is copied from the same position in this template.
            string dateFormat = "0001-01-01 00:00:00";
            DataTable dtDataSource = dataSource.DataList;
            StringBuilder sbData = new StringBuilder();
            // Classes f0 to f4 map to 0 to 4 decimals. A numeric column picks one by using its
            // FormatString as the class name. The title cell spans Column.Count(), which counts
            // every column, including ones absent from the DataTable.
            sbData.Append("<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\"><style>td{width: auto;} td.text {mso-number-format: \"@\";} td.f0{mso-number-format: \"0\";text-align: right;} td.f1{mso-number-format: \"0\\.0\";text-align: right;} td.f2{mso-number-format: \"0\\.00\";text-align: right;}td.f3{mso-number-format: \"0\\.000\";text-align: right;} td.f4{mso-number-format: \"0\\.0000\";text-align: right;} tr.title td { mso-number-format: \"@\";} </style></head><table cellSpacing='0' cellPadding='0' border='0' style='FONT-FAMILY: 宋体;font-size:10pt;'><tr style='FONT-FAMILY: 宋体;font-size:12pt;'><td colspan='" + Column.Count() + "' align='center'><b>" + HttpContext.Current.Server.HtmlEncode(fileName) + "</b></td></tr>");
            // #FILTER# is a placeholder that is filled only after the whole table is built.
            sbData.Append("<tr><td>导出日期:" + DateTime.Today.ToShortDateString() + "</td><td>操作员:" + HttpContext.Current.Server.HtmlEncode(user.Name) + "</td></tr><tr style='font-size:10pt;'><td align='left' colspan='" + Column.Count() + "'>#FILTER#</td></tr>");
            sbData.Append("<table cellSpacing='0' cellPadding='0' border='1' style='FONT-FAMILY: 宋体;font-size:10pt;border-width:1px;'>");
            if (Column.Count() > 0)
            {
                StringBuilder OneLevelTitles = new StringBuilder();
                StringBuilder SecondLevelTitles = new StringBuilder();

                OneLevelTitles.Append("<tr class='title'>");
                SecondLevelTitles.Append("<tr class='title'>");
                // preTitle and titleSpan track the current run of adjacent columns that share a
                // Caption2 group title.
                string preTitle = "";
                int titleSpan = 1;
                string spanCellTpl = "<td colspan='{0}' align='center'>{1}</td>";

                foreach (var col in Column)
                {
                    if (dtDataSource.Columns.Contains(col.Name))
                    {
                        if (!string.IsNullOrEmpty(col.Caption2))
                        {
                            string caption2Html = HttpContext.Current.Server.HtmlEncode(col.Caption2);
                            // Only adjacent columns with an identical Caption2 merge. For three
                            // columns grouped under "Q1", the first appends colspan='1'. The
                            // second finds that cell with LastIndexOf and rewrites it to
                            // colspan='2', and the third rewrites it to 3.
                            if (preTitle == col.Caption2)
                            {
                                string oldSpanCell = string.Format(spanCellTpl, titleSpan, caption2Html);
                                titleSpan++;
                                string newSpanCell = string.Format(spanCellTpl, titleSpan, caption2Html);
                                int lastIndex = OneLevelTitles.ToString().LastIndexOf(oldSpanCell);
                                OneLevelTitles.Replace(oldSpanCell, newSpanCell, lastIndex, oldSpanCell.Length);
                            }
                            else
                            {
                                titleSpan = 1;
                                preTitle = col.Caption2;
                                OneLevelTitles.Append(string.Format(spanCellTpl, titleSpan, caption2Html));
                            }
                            // Grouped columns put their own Caption in the second header row,
                            // under the group cell.
                            SecondLevelTitles.Append("<td>" + HttpContext.Current.Server.HtmlEncode(col.Caption) + "</td>");
                        }
                        else
                        {
                            // An ungrouped column ends the run, so a later column with the same
                            // Caption2 starts a new group cell.
                            titleSpan = 1;
                            preTitle = "";
                            // rowspan='2' lets an ungrouped caption cover both header rows.
                            OneLevelTitles.Append("<td rowspan='2'>" + HttpContext.Current.Server.HtmlEncode(col.Caption) + "</td>");
                        }
                    }
                }
                OneLevelTitles.Append("</tr>");
                SecondLevelTitles.Append("</tr>");
                sbData.Append(OneLevelTitles);
                sbData.Append(SecondLevelTitles);
            }
            else
            {
                // This branch runs only when Column is empty, so the loop below adds no cells.
                sbData.Append("<tr>");
                foreach (var col in Column)
                {
                    if (dtDataSource.Columns.Contains(col.Name))
                    {
                        sbData.Append("<td>" + HttpContext.Current.Server.HtmlEncode(col.Caption) + "</td>");
                    }
                }
            }
            sbData.Append("</tr>");

            for (int rItem = 0; rItem < dtDataSource.Rows.Count; rItem++)
            {
                sbData.Append("<tr>");
                foreach (ExportColumn col in Column)
                {
                    if (dtDataSource.Columns.Contains(col.Name))
                    {
                        // htmlAlign stays null for any other alignment, and concatenating null
                        // adds nothing to the tag.
                        string htmlAlign = null;
                        if (col.Align == "right")
                        {
                            htmlAlign = "align='right'";
                        }
                        else if (col.Align == "center")
                        {
                            htmlAlign = "align='center'";
                        }

                        var objData = dtDataSource.Rows[rItem][col.Name];
                        // This plain string form is kept for values that are not dates and have no
                        // FormatString or the "None" format.
                        string cellValue = Common.VarToStr(objData);
                        if (!(objData is bool))
                        {
                            if (col.IsDate)
                            {
                                // When the value's length differs from FormatString's, the value
                                // is first normalised to "yyyy-MM-dd HH:mm:ss" if it has a
                                // space-separated time part, or to "yyyy-MM-dd" if not. Take
                                // FormatString "yyyy-MM-dd HH:mm" (16 characters) and a date-only
                                // value (10 characters). The format is cut to its first 10
                                // characters, "yyyy-MM-dd", and the value is padded with "
                                // 00:00:00" from the template. So only the date is shown.
                                if (objData.ToString().Length != col.FormatString.Length)
                                {
                                    string tmpData = objData.ToString();
                                    string[] tmpStrArry = tmpData.Split(' ');
                                    // If the first space-separated token is empty, tmpData keeps
                                    // the raw string unchanged.
                                    if (!string.IsNullOrEmpty(tmpStrArry[0]))
                                    {
                                        if (tmpStrArry.Length > 1)
                                        {
                                            tmpData = string.Format("{0}", Common.FormatDate(Common.VarToDate(tmpData), "yyyy-MM-dd HH:mm:ss"));
                                        }
                                        else
                                        {
                                            tmpData = string.Format("{0}", Common.FormatDate(Common.VarToDate(tmpStrArry[0]), "yyyy-MM-dd"));
                                        }
                                    }
                                    int fLenth = tmpData.Length > col.FormatString.Length ? col.FormatString.Length : tmpData.Length;
                                    string format = col.FormatString.Substring(0, fLenth);
                                    if (tmpData.Length < col.FormatString.Length)
                                    {
                                        tmpData = string.Format("{0}{1}", tmpData, dateFormat.Substring(tmpData.Length));
                                    }
                                    cellValue = Common.FormatDate(Common.VarToDate(tmpData), format);
                                }
                                else
                                {
                                    // Equal lengths mean the value already matches the pattern, so
                                    // it is formatted directly.
                                    cellValue = Common.FormatDate(Common.VarToDate(objData), col.FormatString);
                                }
                            }
                            else if (!string.IsNullOrEmpty(col.FormatString) && col.FormatString != "None")
                            {
                                // Numeric formats go through a double. For example, FormatString
                                // "f2" turns 1234.5 into "1234.50".
                                double d = Common.VarToFloat(objData);
                                cellValue = d.ToString(col.FormatString);
                            }
                        }
                        else
                        {
                            // Booleans are written as the Chinese words for yes and no, whatever
                            // the column's format.
                            if (Convert.ToBoolean(objData))
                            {
                                cellValue = "是";
                            }
                            else
                            {
                                cellValue = "否";
                            }
                        }
                        if (col.IsNumber)
                        {
                            // The FormatString doubles as the CSS class, which links the cell to
                            // the f0 to f4 styles. A FormatString without a matching style gets no
                            // number format from the head.
                            sbData.Append("<td class='" + HttpContext.Current.Server.HtmlEncode(col.FormatString) + "'>" + HttpContext.Current.Server.HtmlEncode(cellValue) + GetCellEnd(col) + "</td>");
                        }
                        else
                        {
                            // The 'text' class applies Excel's "@" text format, so the value is
                            // kept as text rather than converted to a number.
                            sbData.Append("<td " + htmlAlign + " class='text'>" + HttpContext.Current.Server.HtmlEncode(cellValue) + GetCellEnd(col) + "</td>");
                        }
                    }
                }
                sbData.Append("</tr>");
            }
            // A totals row is added only when at least one column has an AggrMode.
            if (Column.Where(c => { return !string.IsNullOrEmpty(c.AggrMode); }).Count() > 0)
            {
                sbData.Append("<tr>");
                // i starts at -1, so the first present column always shows the label 合计 (total)
                // instead of its own aggregate.
                int i = -1;
                var frData = dataSource.TotalData;
                foreach (var col in Column)
                {
                    if (dtDataSource.Columns.Contains(col.Name))
                    {
                        if (i == -1)
                        {
                            sbData.Append("<td border='1'>合计</td>");
                            i++;
                        }
                        else
                        {
                            string htmlAlign = null;
                            if (col.Align == "right")
                            {
                                htmlAlign = "align='right'";
                            }
                            else if (col.Align == "center")
                            {
                                htmlAlign = "align='center'";
                            }
                            string foot = "";
                            if (!string.IsNullOrEmpty(col.AggrMode))
                            {
                                // Aggregates come from row 0 of TotalData, looked up by column
                                // name. Columns without AggrMode get an empty cell, which keeps
                                // the alignment.
                                foot = Common.VarToStr(frData.Rows[0][col.Name]);
                                if (!string.IsNullOrEmpty(col.FormatString) && col.FormatString != "None")
                                {
                                    foot = Common.VarToFloat(frData.Rows[0][col.Name]).ToString(col.FormatString);
                                }
                            }
                            sbData.Append("<td " + htmlAlign + " border='1'>" + HttpContext.Current.Server.HtmlEncode(foot) + GetCellEnd(col) + "</td>");
                            i++;
                        }
                    }
                }
                sbData.Append("</tr>");
            }
            // This closes the bordered data table and then the outer title table.
            sbData.Append("</table></table>");

            string filterStr = "";
            string tmpStr = sbData.ToString();
            // The query conditions become the filter text. When they are empty, the placeholder
            // row ends up blank.
            filterStr = GetEncodedCondis(QueryParam);
            if (!string.IsNullOrEmpty(filterStr))
            {
                // The label 【过滤条件】 means "filter conditions".
                filterStr = string.Format("【过滤条件】{0}", filterStr);
            }

            // The placeholder is replaced last because the filter text does not depend on the
            // table built above.
            return Common.VarToStr(tmpStr).Replace("#FILTER#", filterStr);
        }
    }
}
