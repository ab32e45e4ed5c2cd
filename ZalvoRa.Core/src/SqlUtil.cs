namespace ZalvoRa.Core
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// 拼接SQL查询条件的工具类。Every value becomes a quoted SQL literal with its single quotes
    /// doubled, so a value can never end the literal. The And*/Or* helpers append
    /// " and &lt;condition&gt;" (" or ..." for Or*) to sql, whatever sql already holds, and add
    /// nothing when the value is empty. Field names are written as given: callers pass literals.
    /// </summary>
    public class SqlUtil
    {
        protected SqlUtil()
        {
        }

        /// <summary>
        /// SQL literal of value: 'text' with quotes doubled; numbers in invariant form, dates as
        /// 'yyyy-MM-dd HH:mm:ss.fff' and bools as '1'/'0', all quoted so that they also compare
        /// with character columns. null and DBNull give ''.
        /// </summary>
        public static string GetSQLValue(object value)
        {
            string valueText;
            if (value is DateTime)
            {
                valueText = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
            else if (value is bool)
            {
                valueText = (bool)value ? "1" : "0";
            }
            else
            {
                valueText = Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            return "'" + (valueText ?? "").Replace("'", "''") + "'";
        }

        /// <summary>把文本变为安全的SQL字符串常量：'...'，其中的单引号成对。</summary>
        public static string CheckSQLStr(string s)
        {
            return GetSQLValue(s);
        }

        /// <summary>" and field = 'value'".</summary>
        public static void AndQSame(ref string sql, string field, object value)
        {
            string v = BaseUtil.VarToStr(value);
            if (v == "") return;
            sql += " and " + field + " = " + GetSQLValue(v);
        }

        /// <summary>右模糊：" and field like 'value%'"，如分类编码取其下级。</summary>
        public static void AndQLike(ref string sql, string field, object value)
        {
            string v = BaseUtil.VarToStr(value);
            if (v == "") return;
            sql += " and " + field + " like " + GetSQLValue(v + "%");
        }

        /// <summary>双边模糊：" and field like '%value%'"。</summary>
        public static void AndQDoubleLike(ref string sql, string field, object value)
        {
            string v = BaseUtil.VarToStr(value);
            if (v == "") return;
            sql += " and " + field + " like " + GetSQLValue("%" + v + "%");
        }

        /// <summary>" or field like '%value%'", for a group the caller opens and closes.</summary>
        public static void OrQDoubleLike(ref string sql, string field, object value)
        {
            string v = BaseUtil.VarToStr(value);
            if (v == "") return;
            sql += " or " + field + " like " + GetSQLValue("%" + v + "%");
        }

        /// <summary>field between the two values as given (an empty bound is left open).</summary>
        public static void AndQDate(ref string sql, string field, string dateFrom, string dateTo)
        {
            if (BaseUtil.VarToStr(dateFrom) != "")
            {
                sql += " and " + field + " >= " + GetSQLValue(BaseUtil.VarToStr(dateFrom));
            }

            if (BaseUtil.VarToStr(dateTo) != "")
            {
                sql += " and " + field + " <= " + GetSQLValue(BaseUtil.VarToStr(dateTo));
            }
        }

        /// <summary>
        /// Day range, both days included: the field's date part (yyyy-MM-dd) is compared with the
        /// "yyyy-MM-dd" bounds. An empty bound is left open.
        /// </summary>
        public static void AndQSmallDate(ref string sql, string field, string dateFrom, string dateTo)
        {
            string filter = GetDayFilter(field, dateFrom, dateTo);
            if (filter != "")
            {
                sql += " and " + filter;
            }
        }

        /// <summary>The AndQSmallDate condition without the leading "and"; "1=1" when both bounds are empty.</summary>
        public static string GetDateFilter(string field, string dateFrom, string dateTo)
        {
            string filter = GetDayFilter(field, dateFrom, dateTo);
            return filter == "" ? " 1=1 " : filter;
        }

        private static string GetDayFilter(string field, string dateFrom, string dateTo)
        {
            string day = "convert(char(10), " + field + ", 120)";
            string filter = "";
            if (BaseUtil.VarToStr(dateFrom) != "")
            {
                filter = day + " >= " + GetSQLValue(BaseUtil.VarToStr(dateFrom));
            }

            if (BaseUtil.VarToStr(dateTo) != "")
            {
                filter = StrUtil.Link(filter, " and ", day + " <= " + GetSQLValue(BaseUtil.VarToStr(dateTo)));
            }

            return filter;
        }

        /// <summary>" and field in ('a','b')"; empty values are skipped, and no values add nothing.</summary>
        public static void AndIn(ref string sql, string field, object[] values)
        {
            List<string> items = new List<string>();
            if (values != null)
            {
                foreach (object each in values)
                {
                    string v = BaseUtil.VarToStr(each);
                    if (v != "")
                    {
                        items.Add(GetSQLValue(v));
                    }
                }
            }

            if (items.Count > 0)
            {
                sql += " and " + field + " in (" + string.Join(",", items) + ")";
            }
        }

        /// <summary>
        /// value holds one id or several separated by ';' (a multi-pick): one gives
        /// " and field = 'a'", several " and field in ('a','b')".
        /// </summary>
        public static void AndOneOrManySql(ref string sql, string field, string value)
        {
            string[] parts = BaseUtil.VarToStr(value).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1)
            {
                AndQSame(ref sql, field, parts[0]);
            }
            else
            {
                AndIn(ref sql, field, parts);
            }
        }
    }
}
