/*
 * Internal helpers of GalvaVio.Web. Empty-tolerant conversions built on IsEmpty, case-insensitive
 * text tests, splitting on a separator, and rewriting computed-column expressions. The report
 * helpers depend on two of them: VarToStr normalises setup values before they are compared, and
 * GetLastWord supplies the length that GetGroupExpr parses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace GalvaVio.Web
{
    /// <summary>
    /// GalvaVio.Web 内部的通用函数（取值转换、取词、比较、计算列表达式）
    /// </summary>
    public partial class Common
    {
        /// <summary>
        /// A string counts as empty when it is blank after trimming; any other value only when it
        /// is null or DBNull.
        /// </summary>
        internal static bool IsEmpty(object avalue)
        {
            // Strings are tested before the null check, so "   " counts as empty while a 0 or
            // false value does not.
            if (avalue is string)
            {
                return avalue.ToString().Trim() == "";
            }
            else
            {
                return (avalue == null || avalue == DBNull.Value);
            }
        }

        /// <summary>
        /// The VarTo helpers return a default for empty input (0, "", false) instead of throwing.
        /// </summary>
        internal static int VarToInt(object o)
        {
            // A non-empty value goes through Convert, so text such as "abc" throws FormatException
            // instead of giving 0.
            if (Common.IsEmpty(o)) return 0;
            return Convert.ToInt32(o);
        }
        public static double VarToFloat(object o)
        {
            if (Common.IsEmpty(o)) return 0;
            return Convert.ToDouble(o);
        }
        public static string VarToStr(object o)
        {
            if (Common.IsEmpty(o)) return "";
            // The result is trimmed, so " A01 " and "A01" compare equal after conversion.
            return Convert.ToString(o).Trim();
        }
        internal static bool VarToBool(object o)
        {
            if (Common.IsEmpty(o)) return false;
            // Convert.ToBoolean accepts "true"/"false" text and any number (nonzero is true), but
            // throws on text like "1".
            return Convert.ToBoolean(o);
        }

        internal static bool SameText(string stringA, string stringB)
        {
            // Ignores case under the current culture, and two nulls compare equal.
            return string.Compare(stringA, stringB, true, CultureInfo.CurrentCulture) == 0;
        }

        /// <summary>
        /// Membership test that ignores case.
        /// </summary>
        internal static bool InStrs(string source, params string[] strs)
        {
            // An empty strs list gives false.
            foreach (string s in strs)
            {
                if (Common.SameText(s, source))
                {
                    return true;
                }
            }
            return false;
        }

        #region 取字符串的第一个单词
        public static string GetFirstWord(string s, char c)
        {
            // s must not be null, since Trim is called on it first.
            s = s.Trim();
            // Splits at the first separator, so GetFirstWord("Col=10", '=') gives "Col"; with no
            // separator the whole trimmed string comes back.
            int i = s.IndexOf(c);
            if (i == -1)
                return s;
            else
                return s.Substring(0, i);
        }
        #endregion

        #region 取字符串的最后一个单词
        public static string GetLastWord(string s, char c)
        {
            s = s.Trim();
            // Splits at the last separator, so "Col=10" gives "10" and "Col=" gives "".
            int i = s.LastIndexOf(c);
            if (i == -1)
                return s;
            else
                return s.Substring(i + 1);
        }
        #endregion

        /// <summary>
        /// 转化计算公式：为计算列表达式中的每个除数加上为0时取0的保护，
        /// 如 "A/(B+C)" 得 "IIF((((B+C)) = 0),0,A/(B+C))"；没有除法时原样返回
        /// </summary>
        internal static string ConvertExpression(string expr)
        {
            List<string> cols = new List<string>();

            // Uses .NET balancing groups to match "/(" through its own closing bracket, so nested
            // brackets stay inside one divisor; the final conditional rejects a match whose
            // brackets do not pair up.
            Regex r = new Regex(@"/\(((?<Open>\()|(?<-Open>\))|[^()])*(?(Open)(?!))\)");
            foreach (Match m in r.Matches(expr))
            {
                // Drops the leading "/" and wraps the rest again, so "/(B+C)" becomes "((B+C))".
                cols.Add("(" + m.Groups[0].Value.Substring(1) + ")");
            }

            // Catches plain-name divisors such as "/B"; "/(" is skipped here because "(" is not a
            // word character.
            Regex nameR = new Regex(@"/(\w+)");
            foreach (Match m in nameR.Matches(expr))
            {
                cols.Add("(" + m.Groups[1].Value + ")");
            }

            if (cols.Count == 0)
            {
                return expr;
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < cols.Count; i++)
            {
                // Joins one "= 0" test per divisor, so "A/B" gives the condition "(B) = 0".
                sb.Append(i == 0 ? cols[i] + " = 0" : "or " + cols[i] + " = 0");
            }
            // When any divisor is zero the expression yields 0; otherwise the original expression
            // is evaluated unchanged.
            return string.Format("IIF(({0}),0,{1})", sb.ToString(), expr);
        }
    }
}
