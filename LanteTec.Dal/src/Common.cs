/*
 * String helpers used while rewriting SQL text. They cut a word off at a separator character, join
 * non-empty pieces with a separator, and compare strings without regard to case.
 */
using System;
using System.Globalization;

namespace LanteTec.Dal
{
    internal class Common
    {
        #region 取字符串的第一个单词
        /// <summary>
        /// Trims first, then keeps the text before the first c; GetFirstWord(" name asc ", ' ')
        /// gives "name", and a string without c comes back whole.
        /// </summary>
        internal static string GetFirstWord(string s, char c) //s=sName=1,c=,
        {
            s = s.Trim();
            int i = s.IndexOf(c);
            if (i == -1)
                return s;
            else
                return s.Substring(0, i);
        }
        #endregion
        #region 取字符串的最后一个单词
        internal static string GetLastWord(string s, char c) //s=sName=1,c=,
        {
            s = s.Trim();
            int i = s.LastIndexOf(c);
            if (i == -1)
                return s;
            else
                return s.Substring(i + 1);
        }
        #endregion
        /// <summary>
        /// An empty s is replaced by avalue even when avalue is null; otherwise empty or null
        /// values are skipped, so LinkString("f0", ",", "f1 desc") gives "f0,f1 desc".
        /// </summary>
        internal static string LinkString(string s, string prefix, string avalue)
        {
            if (s == "")
                s = avalue;
            else if((avalue!=null)&&(avalue != ""))
                s = s + prefix + avalue;
            return s;
        }

        internal static bool SameText(string stringA, string stringB)
        {
            return string.Compare(stringA, stringB, true, CultureInfo.CurrentCulture) == 0;
        }
    }
}
