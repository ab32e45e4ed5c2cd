/*
 * Static helpers for the business layer. They cover null- and DBNull-tolerant conversions,
 * bracketed key strings that EncodeKey builds and DecodeKeyAsStr reads back, simple text and date
 * formatting, and entity lookups. GetParameter turns an entity field value into a typed
 * SqlParameter named after its source column. KeyTable relies on this for its primary-key
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data.SqlClient;
using LanteTec.Model ;
using System.Data ;
using System.Globalization;
namespace LanteTec.Bll
{
    internal class Common
    {

        internal static bool SameText(string stringA, string stringB)
        {
            // Compares case-insensitively under the current culture.
            return string.Compare(stringA, stringB, true, CultureInfo.CurrentCulture) == 0;
        }


        internal static bool IsEmpty(object avalue)
        {
            if (avalue is string)
            {
                // A string is empty when it is blank after trimming, so "  " counts. Other values
                // are empty only when null or DBNull, so 0 is not empty here.
                return avalue.ToString().Trim() == "";
            }
            else
            {
                return (avalue == null || avalue == DBNull.Value);
            }
        }

        internal static bool IsStrongEmpty(object avalue)
        {
            if (avalue is int)
            {
                // Also treats the int 0 and doubles that convert to 0 as empty. Convert.ToInt32
                // rounds to the nearest integer with ties to even, so 0.4 and 0.5 count as empty
                // while 0.6 becomes 1 and does not.
                return 0.Equals(avalue);
            }
            else if (avalue is double)
            {
                return 0 == Common.VarToInt(avalue);
            }
            else
            {
                return IsEmpty(avalue);
            }
        }


        internal static int VarToInt(object o)
        {
            // Empty inputs, as IsEmpty defines them, map to defaults (0, 0.0, "", false,
            // DateTime.MinValue). Any other value goes through Convert and can throw on
            // unconvertible input.
            if (Common.IsEmpty(o)) return 0;
            return Convert.ToInt32(o);
        }
        internal static double VarToFloat(object o)
        {
            if (Common.IsEmpty(o)) return 0;
            return Convert.ToDouble(o);
        }
        internal static string VarToStr(object o)
        {
            if (Common.IsEmpty(o)) return "";
            return Convert.ToString(o).Trim();
        }
        internal static bool VarToBool(object o)
        {
            if (Common.IsEmpty(o)) return false;
            return Convert.ToBoolean(o);
        }
        internal static DateTime VarToDate(object o)
        {
            if (Common.IsEmpty(o)) return DateTime.MinValue;
            return Convert.ToDateTime(o);
        }

        internal static string GetText(List<string> strings)
        {
            if (strings == null) return null;
            if (strings.Count == 0) return null;
            // Each item is followed by a CRLF, the last one included: ["a","b"] gives
            // "a\r\nb\r\n". A null or empty list gives null, not "".
            string result = "";
            foreach (object avalue in strings)
            {
                result = result + Convert.ToString(avalue) + "\r\n";
            }
            return result;
        }


        internal static bool AttrExists(MemberInfo e, Type attrtype)
        {
            return Attribute.GetCustomAttribute(e, attrtype) != null;
        }


        internal static string EncodeKey(object keyValue, string addiMess)
        {
            // For example, (5, " note ") becomes "[5] note". DecodeKeyAsStr recovers "5" from it.
            return "[" + VarToStr(keyValue).Trim() + "] " + VarToStr(addiMess).Trim();
        }
        internal static bool IsEmptyStr(object o)
        {
            // Convert.ToString(null) yields "", so null counts as empty, but whitespace does not.
            return Convert.ToString(o) == "";
        }

        internal static string GetFirstWord(string s, char c)
        {
            s = s.Trim();
            // With '.', "a.b.c" gives "a" here and "c" from GetLastWord. Without the separator,
            // the trimmed whole string is returned.
            int lindex = s.IndexOf(c);
            if (lindex == -1)
                return s;
            else
                return s.Substring(0, lindex);

        }

        internal static string GetLastWord(string s, char c)
        {
            s = s.Trim();
            int lindex = s.LastIndexOf(c);
            if (lindex == -1)
                return s;
            else
                return s.Substring(lindex + 1);

        }

        internal static string DecodeKeyAsStr(string keyStr)
        {
            // "[5] note" is cut at the first ']' to "[5", and the leading character is dropped,
            // giving "5". Input without ']' or starting with ']' is returned unchanged.
            if (keyStr.IndexOf("]") < 0) return keyStr;
            string firstStr = GetFirstWord(keyStr, ']');
            if (Common.IsEmptyStr(firstStr)) return keyStr;
            return firstStr.Substring(1);
        }


        internal static int DecodeKeyAsInt(string keyStr)
        {
            return VarToInt(DecodeKeyAsStr(keyStr));
        }

        internal static string[] DecodeKeys(string keys)
        {
            // Empty entries are kept, so "a;;b" yields three items.
            return keys.Split(';');
        }



        internal static string Link(string s, string prefix, string avalue)
        {
            // ("", ",", "x") gives "x", while ("a", ",", "x") gives "a,x", so no separator leads
            // the result.
            if (string.IsNullOrEmpty(s))
            {
                s = avalue;
            }
            else
            {
                s = s + prefix + avalue;
            }
            return s;
        }

        internal static string Format(DateTime dt)
        {
            // Year-month-day with the month and day padded to two digits. The year is not padded.
            // FormatCn below pads nothing.
            return dt.Year.ToString() + "-" + dt.Month.ToString().PadLeft(2, '0').ToString() + "-" + dt.Day.ToString().PadLeft(2, '0');
        }


        internal static bool InStrs(string source, params string[] strs)
        {
            bool re = false;
            foreach (string s in strs)
            {
                if (Common.SameText(s, source))
                {
                    re = true;
                    break;
                }
            }
            return re;
        }

        internal static string FormatCn(DateTime dt)
        {
            return dt.Year.ToString() + "年" + dt.Month.ToString() + "月" + dt.Day.ToString() + "日";
        }


        internal static bool IsSub(string s, string sub)
        {
            // Case-insensitive containment through lower-casing both strings. An empty sub always
            // matches.
            return s.ToLower().IndexOf(sub.ToLower()) >= 0;
        }


        internal static bool ValueEquals(object v1, object v2)
        {
            // null equals only null. Otherwise v1's Equals decides, so differently typed boxed
            // numbers do not match.
            if (v1 == null)
            {
                return v2 == null;
            }
            return v1.Equals(v2);
        }


        internal static Entity FindEntity(System.Collections.IList list, EntityInfo info, object pkValue)
        {
            Entity findEntity = null;
            // Every list item is cast to Entity. Keys are compared by string form, so an int 5
            // matches "5". The first match is returned, or null.
            foreach (Entity item in list)
            {
                if (info.PKField.GetDbValue(item).ToString().Equals(pkValue.ToString()))
                {
                    findEntity = item;
                    break;
                }
            }
            return findEntity;
        }


        internal static SqlParameter GetParameter(EntityFieldInfo info, object value)
        {
            // DBNull is kept as is. Any other value is first converted through the field's
            // GetDbValue.
            if (value != DBNull.Value)
            {
                value = info.GetDbValue(value);
            }
            Type fType = info.InternalInfo.PropertyType;
            SqlParameter p = null;
            // The SQL type follows the property type: Int32 to Int, String to NVarChar, Boolean to
            // Bit or NVarChar when IsCharBool, and DateTime to DateTime. Double and
            // Nullable<Double> map to Float. Any other type throws. The name "@" plus SourceColumn
            // matches the placeholders KeyTable writes.
            if (fType == typeof(Int32))
            {
                p = new SqlParameter(string.Format("@{0}", info.SourceColumn), System.Data.SqlDbType.Int);
                if (value != DBNull.Value)
                {
                    p.Value = value;
                }
                else
                {
                    p.Value = DBNull.Value;
                }
            }
            else if (fType == typeof(String))
            {
                p = new SqlParameter(string.Format("@{0}", info.SourceColumn), System.Data.SqlDbType.NVarChar);
                if (value != DBNull.Value)
                {
                    p.Value = value;
                }
                else
                {
                    p.Value = DBNull.Value;
                }
            }
            else if (fType == typeof(Boolean))
            {
                if (!info.IsCharBool)
                {
                    p = new SqlParameter(string.Format("@{0}", info.SourceColumn), System.Data.SqlDbType.Bit);
                    p.Value = value;
                }
                else
                {
                    p = new SqlParameter(string.Format("@{0}", info.SourceColumn), System.Data.SqlDbType.NVarChar);
                    if (value != DBNull.Value)
                    {
                        p.Value = value;
                    }
                    else
                    {
                        p.Value = DBNull.Value;
                    }
                }
            }
            else if (fType == typeof(DateTime))
            {
                p = new SqlParameter(string.Format("@{0}", info.SourceColumn), System.Data.SqlDbType.DateTime);
                if (value != DBNull.Value)
                {
                    p.Value = value;
                }
                else
                {
                    p.Value = DBNull.Value;
                }
            }
            else if (fType == typeof(double))
            {
                p = new SqlParameter(string.Format("@{0}", info.SourceColumn), System.Data.SqlDbType.Float);
                if (value != DBNull.Value)
                {
                    p.Value = value;
                }
                else
                {
                    p.Value = DBNull.Value;
                }
            }
            else if (fType.IsGenericType && fType.GetGenericTypeDefinition() == typeof(System.Nullable<>) && fType.GetGenericArguments()[0].Name == "Double")
            {
                p = new SqlParameter(string.Format("@{0}", info.SourceColumn), System.Data.SqlDbType.Float);
                if (value != DBNull.Value)
                {
                    p.Value = value;
                }
                else
                {
                    p.Value = DBNull.Value;
                }
            }
            else
            {
                throw new Exception("SqlMap don't support value type " + fType.FullName);
            }
            return p;
        }

        internal static int GetFieldIndex(IDataReader reader, string fieldName)
        {
            int re = -1;
            // Matches case-insensitively and takes the first column found. A missing column throws
            // rather than returning -1.
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (fieldName.ToLower().Equals(reader.GetName(i).ToLower()))
                {

                    re = i;
                    break;
                }
            }
            if (re == -1)
            {
                throw new Exception("DbRecordReader have't find fieldname " + fieldName);
            }
            return re;
        }
    }
}
