/*
 * Static string helpers for comparing, joining, trimming, padding, measuring and XML-serializing
 * text, plus password and barcode checks. They share no state, and each works only on its
 * arguments; IsFilterPwd is the one helper that also reads a file. The case-insensitive lookups
 * build on SameText, so In follows the current culture's comparison rules. ConvertToPrinter sizes
 * its output through GetTextLen, which counts bytes in Encoding.Default rather than characters.
 * The XML helpers wrap XmlSerializer so objects can travel as strings and be read back with the
 * matching type.
 */
namespace ZalvoRa.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// 字符串类 String工具类（字符串、日期、）
    /// </summary>
    public class StrUtil
    {
        public static bool SameText(string stringA, string stringB)
        {
            // string.Compare treats two nulls as equal and null as less than any string, so a null
            // matches only another null.
            return ( string.Compare(stringA, stringB, true, CultureInfo.CurrentCulture) == 0 );
        }

        public static string Link(string oldStr, string prefix, string newEntry)
        {
            // Link("a", ",", "b") gives "a,b" while Link("", ",", "b") gives "b", so repeated
            // calls build a separated list with no leading separator.
            if (string.IsNullOrEmpty(oldStr))
            {
                oldStr = newEntry;
            }
            else
            {
                oldStr = string.Format("{0}{1}{2}", oldStr, prefix, newEntry);
            }

            return oldStr;
        }

        /// <summary>
        /// source是否在strs中
        /// </summary>
        public static bool In(string source, params string[] strs)
        {
            bool returnValue = false;
            // A null strs array yields false; matching goes through SameText, so In("ABC", "x",
            // "abc") is true.
            if (strs != null)
            {
                foreach (string s in strs)
                {
                    if (SameText(s, source))
                    {
                        returnValue = true;
                        break;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 与Equals的不同在于：如果是数据库的null则返回true
        /// </summary>
        public static bool IsEmpty(object o)
        {
            // Convert.ToString turns both null and DBNull.Value into an empty string, so both
            // count as empty along with "" itself; whitespace-only text does not.
            return Convert.ToString(o) == "";
        }

        #region  获取字符串中按splitChar分割的第一段的字符串

        public static string GetFirstWord(string str, char splitChar)
        {
            // Trimming comes first, so outer spaces never count: GetFirstWord(" a.b.c ", '.')
            // gives "a", and text without splitChar comes back trimmed and whole.
            str = str.Trim();
            int index = str.IndexOf(splitChar);
            if (index == -1)
            {
                return str;
            }
            else
            {
                return str.Substring(0, index);
            }
        }

        #endregion

        #region 获取字符串中按splitChar分割的最后一段的字符串

        public static string GetLastWord(string str, char splitChar)
        {
            str = str.Trim();
            // The last occurrence is used, so GetLastWord("a.b.c", '.') gives "c", and a trailing
            // splitChar yields an empty string.
            int index = str.LastIndexOf(splitChar);
            if (index == -1)
            {
                return str;
            }
            else
            {
                return str.Substring(index + 1);
            }
        }

        #endregion

        #region 去掉[]中的值
        /// <summary>
        /// 取出字段名
        /// </summary>
        /// <param name="strInput">带“[ ]”符号的字符串，如：[code]货品代码,[code2]助记代码</param>
        /// <returns>不带“[ ]”符号的字符串，如：code,code2</returns>
        public static string DelBracket(string strInput)
        {
            string _strName = strInput;
            try
            {
                // Only the first '[' and the first ']' are used, and only when '[' comes first:
                // "[code]货品代码" yields "code", while "x]y[" is returned unchanged.
                if ((_strName.IndexOf("[") >= 0) && (_strName.IndexOf("]") >= 0) &&
                    (_strName.IndexOf("[") < _strName.IndexOf("]")))
                {
                    _strName = _strName.Substring(_strName.IndexOf("[") + 1, _strName.IndexOf("]") - _strName.IndexOf("[") - 1);
                }
            }
            catch( Exception )
            {
                // A null input throws inside the try and ends here with an empty string.
                return "";
            }
            return _strName;
        }

        public static string DecodeName(string strInput)
        {
            string name = strInput;
            try
            {
                // Counterpart of DelBracket that keeps the text after the first ']': "[code]货品代码"
                // yields "货品代码". Input without a valid bracket pair is returned unchanged, and
                // null yields an empty string.
                if ((name.IndexOf("[") >= 0) && (name.IndexOf("]") >= 0) && (name.IndexOf("[") < name.IndexOf("]")))
                {
                    name = name.Substring(name.IndexOf("]") + 1);
                }
            }
            catch( Exception )
            {
                return string.Empty;
            }

            return name;
        }
        #endregion

        /// <summary>文本密码加密解码信息串</summary>
        public static string GetTextPWInfo(string info, bool isEncrypt)
        {
            // Each character is shifted by its 1-based position, added when encrypting and
            // subtracted when decoding, so the two modes undo each other: "abc" encrypts to "bdf".
            // In an unchecked context the char cast wraps modulo 65536, so the round trip stays
            // exact even near the top of the range.
            char[] ch = info.ToCharArray();
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i <= ch.Length; i++)
            {
                char j = ch[i - 1];
                if (isEncrypt)
                {
                    sb.Append( ((char)(j + i)).ToString());
                }
                else
                {
                    sb.Append( ((char)(j - i)).ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>获取传入的字符串的长度</summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static int GetTextLen(string text)
        {
            // Bytes in Encoding.Default are counted, not characters, so under a multi-byte code
            // page one CJK character can count as two; ConvertToPrinter's widths depend on this.
            return Encoding.Default.GetByteCount(text);
        }

        /// <summary>模拟小票，把传入的字符串转为指定长度指定对齐的字符串</summary>
        public static string ConvertToPrinter(string originalText, int returnLength, string textAligh, string outStr = "")
        {
            string result = "";

            // 1.根据传入的字符串获取其长度
            int len = GetTextLen(originalText);

            // 2.如果传入的字符串长度大于限定长度，取前面一半，如果字符长度还超出则用“ ”补白；
            if (len > returnLength)
            {
                bool strEnd = true;
                // The search starts at half the target width in characters and grows by one
                // character per pass until the byte length reaches returnLength. If the last
                // character overshoots, it is dropped and a space fills the gap. With returnLength
                // 5 and two-byte CJK characters, "中文测试" tries "中文" (4 bytes), then "中文测" (6), and
                // ends as "中文 " (5).
                int halfLength = returnLength / 2;
                do
                {
                    result = originalText.Substring(0, halfLength);

                    int resultLen = GetTextLen(result);

                    if (resultLen > returnLength)
                    {
                        result = originalText.Substring(0, halfLength - 1) + " ";
                        strEnd = false;
                    }
                    else if (resultLen == returnLength)
                    {
                        strEnd = false;
                    }
                    else
                    {
                        halfLength = halfLength + 1;
                    }
                }
                while (strEnd);
            }
            else if (len == returnLength)
            {
                result = originalText;
            }
            else
            {
                // Shorter text is padded up to returnLength bytes. A non-empty outStr switches
                // left alignment to '-' padding. Center puts the odd extra space on the right, so
                // 3 missing bytes become 1 before and 2 after. Any other alignment string returns
                // an empty result.
                switch (textAligh)
                {
                    case "left":
                        if (outStr == "")
                        {
                            result = originalText + new string(' ', returnLength - len);
                        }
                        else
                        {
                            result = originalText + new string('-', returnLength - len);
                        }
                        break;
                    case "center":
                        int startEmpty = ( returnLength - len ) / 2;
                        int endEmpty = returnLength - len - startEmpty;
                        result = new string(' ', startEmpty) + originalText + new string(' ', endEmpty);
                        break;
                    case "right":
                        result = new string(' ', returnLength - len) + originalText;
                        break;
                    default:
                        break;
                }
            }

            return result;
        }

        public static string EncodeArray(params string[] strs)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string each in strs)
            {
                // Every item, including the last, is followed by ';', so ("a", "b") gives "a;b;"
                // and no items give an empty string.
                sb.AppendFormat("{0};", each);
            }

            return sb.ToString();
        }

        /// <summary>字符串数组转为文本文件的text</summary>
        public static string GetText(ArrayList strings)
        {
            // Null and empty lists both return null rather than an empty string.
            if (strings == null)
            {
                return null;
            }
            if (strings.Count == 0)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            foreach (object each in strings)
            {
                // Each item ends with CRLF, so the text always ends in a line break; null items
                // become empty lines through Convert.ToString.
                sb.AppendFormat("{0}\r\n", Convert.ToString(each));
            }

            return sb.ToString();
        }

        /// <summary>字符串数组转为文本文件的text</summary>
        public static string GetText(List<string> strings)
        {
            if (strings == null)
            {
                return null;
            }
            if (strings.Count == 0)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            foreach (object each in strings)
            {
                // Unlike the ArrayList overload, items here end with a bare carriage return rather
                // than CRLF.
                sb.AppendFormat("{0}\r", Convert.ToString(each));
            }

            return sb.ToString();
        }

        /// <summary>字符串数组转为文本文件的text</summary>
        public static string GetTextNoRepeart(List<string> strings)
        {
            if (strings == null)
            {
                return null;
            }
            if (strings.Count == 0)
            {
                return null;
            }

            // Duplicates are removed by ordinal string equality, then the entries are joined with
            // "<br>" and one more "<br>" closes the last entry.
            return string.Join("<br>", strings.Distinct()) + "<br>";
        }

        /// <summary>判断subStr是否为mainStr的子串</summary>
        public static bool IsSub(string mainStr, string subStr)
        {
            // Both strings are lower-cased with the current culture before searching, so the test
            // ignores case; an empty subStr is always found.
            if (mainStr.ToLower().IndexOf(subStr.ToLower()) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>判断strEntry是否在strList数组中（数组元素用逗号隔开，前后都有单引号）</summary>
        public static bool IsIn(string strEntry, string strList)
        {
            // The first and last characters, the enclosing quotes, are dropped, then each
            // comma-separated piece is trimmed and compared exactly: IsIn("b", "'a, b'") strips to
            // "a, b" and matches " b" after trimming.
            strList = strList.Substring(1, strList.Length - 2);
            Boolean result = false;
            foreach (string s in strList.Split(','))
            {
                if (s.Trim() == strEntry)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>取得size（文件大小） 并转为字符串，大于1024则size/1024＋“K”</summary>
        public static string GetTextSize(int size)
        {
            string diskSize = "";
            int kSize = size;
            // Exactly 1024 stays "1024"; larger sizes use integer division, so 2047 gives "1K" and
            // 2048 gives "2K".
            if (size > 1024)
            {
                kSize = kSize / 1024;
                diskSize = kSize.ToString() + "K";
            }
            else
            {
                diskSize = kSize.ToString();
            }

            return diskSize;
        }

        public static string SubAnsi(string s, int length)
        {
            if (s == null)
            {
                return null;
            }

            // The loop walks UTF-16 little-endian bytes. Every low byte counts one unit and a
            // non-zero high byte counts one more, so characters above U+00FF count double. The
            // loop stops once length units have been counted.
            byte[] bytes = Encoding.Unicode.GetBytes(s);
            int charCount = 0;
            int i = 0;
            for (; i < bytes.GetLength(0) && charCount < length; i++)
            {
                if (i % 2 == 0)
                {
                    charCount++;
                }
                else
                {
                    if (bytes[i] > 0)
                    {
                        charCount++;
                    }
                }
            }

            //检查有没有半个字，若有，去掉这半个
            if (i % 2 == 1)
            {
                // Ending on an odd index means a low byte was counted but its high byte was not
                // yet checked. A non-zero high byte marks a double-width character that would
                // exceed length, so it is dropped; otherwise the character fits and is kept whole.
                // SubAnsi("a中", 2) returns "a" and SubAnsi("ab", 2) returns "ab".
                if (bytes[i] > 0)
                {
                    i = i - 1;
                }
                else
                {
                    i = i + 1;
                }
            }

            return Encoding.Unicode.GetString(bytes, 0, i);
        }

        public static string Encode(string[] ss)
        {
            StringBuilder sb = new StringBuilder();

            foreach (string s in ss)
            {
                // Produces the same format as EncodeArray, with each entry followed by ';'.
                sb.AppendFormat("{0};", s);
            }

            return sb.ToString();
        }

        public static string EncodeParams(object paramObject)
        {
            // The object's runtime type is serialized, so derived types keep their own root and
            // members; the output starts with an XML declaration.
            XmlSerializer serializer = new XmlSerializer(paramObject.GetType());

            StringBuilder sb = new StringBuilder();
            StringWriter writer = new StringWriter(sb);
            serializer.Serialize(writer, paramObject);

            return sb.ToString();
        }

        public static string EncodeParamsAddRoot(object paramObject, string Root)
        {
            XmlSerializer serializer = new XmlSerializer(paramObject.GetType(), new XmlRootAttribute(Root));

            StringBuilder sb = new StringBuilder();
            StringWriter writer = new StringWriter(sb);
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping an empty prefix to an empty namespace keeps the xsi and xsd declarations off
            // the root element.
            ns.Add("", "");
            serializer.Serialize(writer, paramObject, ns);
            // Cutting at the first "<Root>" drops the XML declaration, so the result starts at the
            // root element; this relies on the root tag being written exactly as "<Root>".
            int index = sb.ToString().IndexOf("<" + Root + ">");

            return sb.ToString().Substring(index);
        }

        public static object DecodeParams(string paramString, Type type)
        {
            // Reverses EncodeParams when given the same type; the caller must cast the returned
            // object.
            XmlSerializer serializer = new XmlSerializer(type);
            StringBuilder sb = new StringBuilder();
            StringReader reader = new StringReader(paramString);
            object paramObject = serializer.Deserialize(reader);

            return paramObject;
        }

        public static string UnionList(IEnumerable<string> list, string unionedChar = "")
        {
            StringBuilder sb = new StringBuilder();
            foreach (string each in list)
            {
                // The separator follows every item, including the last: ["a","b"] with "," gives
                // "a,b,".
                sb.AppendFormat("{0}{1}", each, unionedChar);
            }

            return sb.ToString();
        }

        public static string[] TranslateItemStrForQuickInputItem(string str_item)
        {
            string[] rs;

            // The text between the last '{' and the last '}' is split on '|': "x{a|b}" gives ["a",
            // "b"]. A missing brace, or "{}", returns null.
            int left = str_item.LastIndexOf("{");
            int right = str_item.LastIndexOf("}");

            string content = "";

            if (left != -1 && right != -1)
            {
                content = str_item.Substring(left+1, right - left - 1);
            }

            if (content != "")
            {
                rs = content.Split('|');
            }
            else
            {
                rs = null;
            }

            return rs;
        }

        /// <summary>从XML序列化后的字符串里面去除前后的单引号、双引号、空格、“/”和“.”，用来获取XML字段中的值。</summary>
        /// <param name="s">XML序列化后的字符串，即XML文档行</param>
        /// <returns>去除前后这些字符后的字符串</returns>
        public static string TrimStr(string s)
        {
            // Only the ends are stripped: 'abc'/ becomes abc, while quotes inside the text remain.
            return s.Trim(new char[] { '\'', '\"', ' ', '/', '.' });
        }

        /// <summary>判断是不是弱密码。简单不安全密码：1、6位以下；2、无字母；3、无数字。</summary>
        /// <param name="pwd">需要判断的密码</param>
        /// <returns>若是弱密码，则返回真，反之返回假。</returns>
        public static bool IsWeakPwd(string pwd)
        {
            // Six or fewer characters count as weak whatever their content. Longer passwords also
            // need at least one ASCII letter and one ASCII digit, so "abc1234" passes and
            // "abcdefg" is weak.
            if (pwd.Length <= 6)
            {
                return true;
            }
            else
            {
                Regex rStr = new Regex("[A-Za-z]");
                if (rStr.Matches(pwd).Count < 1)
                {
                    return true;
                }
                Regex rNum = new Regex("[0-9]");
                if (rNum.Matches(pwd).Count < 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>判断密码是否在指定文件的过滤密码列表中。</summary>
        /// <param name="pwd">需要判断的密码</param>
        /// <param name="path">过滤密码列表文件的路径</param>
        /// <returns>若在列表中，则返回真，反之返回假。</returns>
        public static bool IsFilterPwd(string pwd, string path)
        {
            // The list is read with Encoding.Default, and the password must equal an entry
            // exactly, case included.
            List<string> filteredPasswords = FileUtil.FileToStrList(path, Encoding.Default);
            if (filteredPasswords.Count > 0 && filteredPasswords.Contains(pwd))
            {
                return true;
            }
            return false;
        }

        /// <summary>前面自动补“0”，条码规则设置必须为可用，如果不是7位或8位或12位或13位或17位或18位验证不了，对原样返回</summary>
        /// <param name="as_plu"></param>
        /// <returns></returns>
        public static string ValidateBarcode(string as_plu)
        {
            int li_len, i;
            int li_s1 = 0;
            int li_even = 0;
            int li_sum;
            int ls_plu_len;
            int li_s2 = 0;
            int li_odd = 0;

            string s_plu = as_plu.Trim();
            li_len = s_plu.Length;
            // Only trimmed lengths of 7, 8, 12, 13, 17 and 18 are processed; any other length
            // comes back trimmed but otherwise unchanged.
            if (li_len != 7 && li_len != 8 && li_len != 12 && li_len != 13 && li_len != 17 && li_len != 18)
            {
                return s_plu;
            }

            // Each accepted length is cut back to its data digits (7, 12 or 17), which discards
            // any existing check digit so that it is recomputed.
            if (li_len > 13)
            {
                li_len = 17;
            }
            else if (li_len > 8)
            {
                li_len = 12;
            }
            else
            {
                li_len = 7;
            }
            s_plu = s_plu.Substring(0, li_len);

            // For 7-digit bodies, digits at even indexes weigh 3 and odd indexes weigh 1; 12-digit
            // bodies reverse this. The check digit is 10 minus the last digit of the sum, with 10
            // written as 0. For "1234567": 3×(1+3+5+7)=48 plus 2+4+6=12 gives 60, so the result is
            // "12345670". A non-digit character makes Convert.ToInt32 throw.
            if (li_len == 7)
            {
                li_s1 = li_s1 + 3 * Convert.ToInt32(s_plu.Substring(0, 1));
                for (i = 1; i <= 3; i++)
                {
                    li_s1 = li_s1 + 3 * Convert.ToInt32(s_plu.Substring(2 * i, 1));
                    li_even = li_even + Convert.ToInt32(s_plu.Substring(2 * i - 1, 1));
                }
            }
            else if (li_len == 12)
            {
                for (i = 1; i <= 6; i++)
                {
                    li_s1 = li_s1 + 3 * Convert.ToInt32(s_plu.Substring(2 * i - 1, 1));
                    li_even = li_even + Convert.ToInt32(s_plu.Substring(2 * i - 2, 1));
                }
            }
            else
            {
                for (i = 1; i <= 9; i++)
                {
                    if (i != 8)
                    {
                        li_s1 = li_s1 + (2 * i - 1 < s_plu.Length ? 3 * Convert.ToInt32(s_plu.Substring(2 * i - 1, 1)) : 0);
                        li_even = li_even + Convert.ToInt32(s_plu.Substring(2 * i - 2, 1));
                    }
                }
                for (i = 1; i <= 9; i++)
                {
                    li_s2 = li_s2 + 3 * Convert.ToInt32(s_plu.Substring(2 * i - 2, 1));
                    if (i != 8 && 2 * i - 1 < s_plu.Length)
                    {
                        li_odd = li_odd + Convert.ToInt32(s_plu.Substring(2 * i - 1, 1));
                    }
                }
            }

            li_sum = li_s1 + li_even;
            li_s1 = 10 - Convert.ToInt32(li_sum.ToString().Substring(li_sum.ToString().Length - 1, 1));
            if (li_s1 == 10)
            {
                s_plu = s_plu + "0";
            }
            else
            {
                s_plu = s_plu + li_s1.ToString();
            }

            if (li_len == 17)
            {
                ls_plu_len = li_s2 + li_odd;
                li_s2 = 10 - Convert.ToInt32(ls_plu_len.ToString().Substring(ls_plu_len.ToString().Length - 1, 1));
                if (li_s2 == 10)
                {
                    s_plu = s_plu + s_plu.Substring(0, li_len) + "0";
                }
                else
                {
                    s_plu = s_plu + s_plu.Substring(0, li_len) + li_s2.ToString();
                }
            }

            return s_plu;
        }
    }
}
