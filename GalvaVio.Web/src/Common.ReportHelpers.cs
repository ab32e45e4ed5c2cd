using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using GalvaVio.Web.Report;
using ZalvoRa.Core;

namespace GalvaVio.Web
{
    /// <summary>
    /// The report helpers PelmeRa.Web's ReportController calls as GalvaVio.Web.Common: value
    /// conversion, word and list helpers, the default dates of report conditions, group
    /// expressions and the report grid built from the report's column setup.
    /// (For these callers Common.cs declares Common public, and VarToStr, VarToFloat, GetFirstWord and
    /// GetLastWord public too.)
    /// </summary>
    public partial class Common
    {
        public static decimal VarToDecimal(object o) { return BaseUtil.VarToDecimal(o); }
        public static DateTime VarToDate(object o) { return BaseUtil.VarToDate(o); }
        public static string DecodeKeyAsStr(string keyStr) { return BaseUtil.DecodeKeyAsStr(keyStr); }
        public static string DecodeValueAsStr(string keyStr) { return BaseUtil.DecodeValueAsStr(keyStr); }

        /// <summary>Joins newEntry to oldStr with the separator; an empty side gives the other one.</summary>
        public static string Link(string oldStr, string separator, string newEntry) { return StrUtil.Link(oldStr, separator, newEntry); }

        /// <summary>The date in the given format (yyyy-MM-dd when none is given).</summary>
        public static string FormatDate(DateTime date, string format)
        {
            return date.ToString(string.IsNullOrEmpty(format) ? "yyyy-MM-dd" : format, CultureInfo.InvariantCulture);
        }

        /// <summary>Default "SysBegin": the day <paramref name="days"/> days before today.</summary>
        public static string GetBeginDate(int days, string format) { return FormatDate(DateTime.Today.AddDays(-days), format); }

        /// <summary>Default "SysEnd": today.</summary>
        public static string GetEndDate(string format) { return FormatDate(DateTime.Today, format); }

        /// <summary>Default "SysToday": today.</summary>
        public static string GetToday(string format) { return FormatDate(DateTime.Today, format); }

        /// <summary>Default "SysYestodayB": the first day of the last <paramref name="days"/> days up to
        /// yesterday (2 gives yesterday).</summary>
        public static string GetYestodayBeginDate(int days, string format) { return FormatDate(DateTime.Today.AddDays(1 - days), format); }

        /// <summary>Default "SysYestodayE": yesterday.</summary>
        public static string GetYestodayEndDate(string format) { return FormatDate(DateTime.Today.AddDays(-1), format); }

        /// <summary>
        /// SQL expression of a view group: "Col" or "Col=" group on the column itself, "Col=n" on its
        /// first n characters (dates as "yyyy-MM-dd HH:mm:ss" text).
        /// </summary>
        public static string GetGroupExpr(string groupItem, string groupCol, List<ReportSetup> setupList)
        {
            if (!groupItem.Contains("=") || groupItem.EndsWith("="))
            {
                return groupCol;
            }
            int len = int.Parse(GetLastWord(groupItem, '='));
            ReportSetup setup = setupList.Find(s => string.Equals(s.ColumnCode, groupCol, StringComparison.OrdinalIgnoreCase));
            string dbType = setup == null ? "" : VarToStr(setup.DbType).ToLower();
            if (dbType == "date" || dbType == "datetime")
            {
                return "left(convert(varchar(19)," + groupCol + ",120)," + len + ")";
            }
            return "left(" + groupCol + "," + len + ")";
        }

        /// <summary>A new column with the same name, type and caption (not attached to a table).</summary>
        public static DataColumn CopyColumn(DataColumn column)
        {
            DataColumn dc = new DataColumn(column.ColumnName, column.DataType);
            dc.Caption = column.Caption;
            return dc;
        }

        /// <summary>
        /// Grid columns of a report from its column setup (ReportDataUtil.GetReportSetupList, with
        /// the user's/view's column settings); all columns when allColumns, else the visible ones.
        /// </summary>
        public static List<CGridViewColumn> GenReportGrid(string reportId, bool allColumns, string userId, string searchType, string viewId)
        {
            int frozeCols;
            string scope = "";
            List<ReportSetup> setups = ReportDataUtil.GetReportSetupList(reportId, out frozeCols, ref scope,
                string.IsNullOrEmpty(userId) ? null : userId, string.IsNullOrEmpty(searchType) ? null : searchType, string.IsNullOrEmpty(viewId) ? "0" : viewId);
            CGridView grid = new CGridView();
            foreach (ReportSetup setup in setups)
            {
                int width = BaseUtil.VarToInt(VarToStr(setup.Width).Replace("px", ""));
                CGridViewColumn col;
                switch (VarToStr(setup.DbType).ToLower())
                {
                    case "date":
                        col = grid.AddDateColumn(setup.ColumnCode).SetWidth(width).SetColDataType("date");
                        break;
                    case "datetime":
                        col = grid.AddDateTimeColumn(setup.ColumnCode).SetWidth(width).SetColDataType("datetime");
                        break;
                    case "decimal":
                    case "int32":
                        col = grid.AddNumColumn(setup.ColumnCode, width, setup.Color).SetColDataType(VarToStr(setup.DbType).ToLower());
                        break;
                    case "bool":
                        col = grid.AddCheckBoxColumn(setup.ColumnCode, width).SetColDataType("bool");
                        break;
                    default:
                        col = grid.AddTextColumn(setup.ColumnCode, width).SetColDataType("string");
                        break;
                }
                col.Visible = setup.DisplayFlag;
                col.Printable = setup.PrintFlag;
                col.SetPrintWidth(width);
                if (!string.IsNullOrEmpty(setup.ColumnHeaderCap2))
                {
                    col.Cap2(setup.ColumnHeaderCap2);
                }
                col.Cap(setup.ColumnHeader);
                col.Index = setup.SortNo;
                if (setup.GroupcolumnFlag)
                {
                    col.GroupBy(false);
                }
                if (VarToStr(setup.AggregateFunc).ToLower() == "sum")
                {
                    col.AggrMode = "sum";
                }
                else if (VarToStr(setup.AggregateFunc).ToLower() == "custom" && VarToStr(setup.FooterText) != "")
                {
                    col.FooterText = setup.FooterText;
                }
                if (VarToStr(setup.FormatString) != "")
                {
                    col.Format(setup.FormatString);
                }
                col.IsFrozen = setup.IsFrozen;
            }
            grid.OpenFooter(false);
            return allColumns ? grid.Columns : grid.VisibleColumns;
        }
    }
}
