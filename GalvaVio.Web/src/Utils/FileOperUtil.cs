/*
 * Turns a stored connection string into one SqlClient can use. It decrypts the first
 * brace-enclosed token, drops an OLE DB provider clause, optionally strips a "_test" suffix from
 * the database name, and adds MultipleActiveResultSets=true when that key is absent. Any exception
 * raised while parsing or checking falls back to the decrypted string without the provider clause.
 */
using System;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace GalvaVio.Web.Utils
{
    /// <summary>
    /// 文件Util
    /// </summary>
    public class FileOperUtil
    {
        /// <summary>
        /// 3DES秘钥
        /// </summary>
        private static byte[] Keys;

        /// <summary>
        /// 解密被加密的内容供web程序连接数据库使用
        /// 如果isChangeTsetDB为true，且数据库名以_test结尾，则去掉_test后缀
        /// adodb中不包含multipleactiveresultsets=true
        /// </summary>
        /// <param name="connectionString">“连接字符串”</param>
        public static string DecryConnString(string connectionString, bool isChangeTsetDB = true)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                // Only the first match is replaced (count 1): the braces are trimmed and the inner
                // text decrypted, so "Pwd={ABC}" becomes "Pwd=" followed by the decrypted form of
                // ABC. The match cannot contain whitespace and ends at the first closing brace.
                connectionString = new Regex(@"{[\S]*?}").Replace(connectionString, m => Quanerel.Core.Security.DecryptDES(m.Value.TrimStart('{').TrimEnd('}'), "YOUR_KEY"), 1);

                //增加是否有provider 临时解决方法
                int index = connectionString.ToLower().Replace(" ", "").IndexOf("provider=");
                // index2 is the semicolon that ends the provider clause, or -1. Text before the
                // clause becomes the first part and text after its semicolon becomes the second,
                // so "Provider=SQLOLEDB;Data Source=s" yields "" and "Data Source=s". A provider
                // clause with no trailing semicolon leaves the second part empty.
                int index2 = index < 0 ? -1 : connectionString.IndexOf(';', index);
                //连接串的adodb部分
                string adoConnectionString = index <= 0 ? "" : connectionString.Substring(0, index);
                //连接串的sqlserver部分
                string sqlConnectionString = index < 0 ? connectionString : (index2 == -1 ? "" : connectionString.Substring(index2 + 1));

                // SqlConnection parses the combined string. A malformed string, a missing password
                // key or a missing database key throws, and the catch below answers every such
                // exception by returning the combined string as is.
                try
                {
                    using (SqlConnection conn = new SqlConnection(adoConnectionString + sqlConnectionString))
                    {
                        int m = 4;
                        // m is the length of the matched key, 4 for "pwd=" or 9 for "password=",
                        // so i + m is where the value starts.
                        int i = conn.ConnectionString.ToLower().IndexOf("pwd=");
                        if (i < 0)
                        {
                            i = conn.ConnectionString.ToLower().IndexOf("password=");
                            m = 9;
                        }
                        if (i < 0)
                        {
                            throw new InvalidOperationException("配置字符串中未找到有效的密码配置项，关键字 pwd= 或 password= ");
                        }
                        int j = conn.ConnectionString.IndexOf(';', i);
                        if (j < 0) j = conn.ConnectionString.Length;
                        // If no semicolon follows the password, the value runs to the end of the
                        // string. The value s is computed but never
                        // read.
                        string s = conn.ConnectionString.Substring(i + m, j - i - m);

                        // When the database name ends in "_test", the first "_test" after the
                        // catalog keyword is cut out and the result is returned at once. For
                        // example, "Initial Catalog=Sales_test;..." becomes "Initial
                        // Catalog=Sales;...". This early return skips the MultipleActiveResultSets
                        // addition below.
                        if (isChangeTsetDB && conn.Database.ToLower().EndsWith("_test", StringComparison.CurrentCultureIgnoreCase))//去掉_test
                        {
                            int rx = conn.ConnectionString.ToLower().IndexOf("initial catalog");
                            int r = conn.ConnectionString.ToLower().IndexOf("database");
                            int tt = rx >= 0 ? rx : (r >= 0 ? r : -1);
                            if (tt < 0)
                            {
                                throw new InvalidOperationException("配置字符串中未找到有效的数据库配置项，关键字 initial catalog= 或 database= ");
                            }
                            int e = conn.ConnectionString.ToLower().IndexOf("_test", tt, StringComparison.CurrentCultureIgnoreCase);
                            if (e > 0)
                            {
                                string ss = conn.ConnectionString.Substring(0, e);
                                string tes = conn.ConnectionString.Substring(e + 5);
                                return ss + tes;
                            }
                        }
                        // A separating semicolon is added only when the string does not already
                        // end with one, so "Data Source=s" becomes "Data
                        // Source=s;MultipleActiveResultSets=true".
                        if (conn.ConnectionString.ToLower().IndexOf("multipleactiveresultsets") < 0)
                            conn.ConnectionString = conn.ConnectionString + (conn.ConnectionString.TrimEnd().EndsWith(";") ? "" : ";") + "MultipleActiveResultSets=true";
                        return conn.ConnectionString;
                    }
                }
                catch (Exception)
                {
                    return adoConnectionString + sqlConnectionString;
                }
            }
            // Null or empty input yields an empty string.
            return "";
        }
    }
}
