/*
 * Turns a stored connection string into one for SqlConnection. DecryConnString decrypts the first
 * {...} group with StreamUtil.Decrypt, drops a provider=...; segment, and lets SqlConnection parse
 * what remains. A pwd= or password= keyword is then required. When asked, a _test suffix is cut
 * from the database name; otherwise MultipleActiveResultSets=true is appended if that keyword is
 * absent. An exception inside the try returns the text without the provider segment, and null or
 * empty input gives "".
 */
namespace ZalvoRa.Core
{
    using System;
    using System.Data.SqlClient;
    using System.Text.RegularExpressions;

    /// <summary>
    /// 文件Util (the same rules as GalvaVio.Web.Utils.FileOperUtil; the {...} part goes to
    /// StreamUtil.Decrypt).
    /// </summary>
    public class FileOperUtil
    {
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
                // Only the first {…} group is decrypted; its braces are stripped first.
                connectionString = new Regex(@"{[\S]*?}").Replace(connectionString, m => StreamUtil.Decrypt(m.Value.TrimStart('{').TrimEnd('}'), "YOUR_KEY"), 1);

                //增加是否有provider 临时解决方法
                int index = connectionString.ToLower().Replace(" ", "").IndexOf("provider=");
                // index2 is the semicolon that ends the provider segment. Only the text before
                // provider= and after that semicolon is kept, so "Provider=SQLOLEDB;Data Source=x"
                // leaves "Data Source=x".
                int index2 = index < 0 ? -1 : connectionString.IndexOf(';', index);
                //连接串的adodb部分
                string adoConnectionString = index <= 0 ? "" : connectionString.Substring(0, index);
                //连接串的sqlserver部分
                string sqlConnectionString = index < 0 ? connectionString : (index2 == -1 ? "" : connectionString.Substring(index2 + 1));

                try
                {
                    // The connection is never opened; it only parses the string, and a keyword
                    // SqlConnection rejects throws into the catch.
                    using (SqlConnection conn = new SqlConnection(adoConnectionString + sqlConnectionString))
                    {
                        // m is the length of the keyword found, so i + m is where the password
                        // value starts.
                        int m = 4;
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
                        // No semicolon after the password makes Substring throw: the string is
                        // then returned as given by the catch below.
                        string s = conn.ConnectionString.Substring(i + m, j - i - m);

                        // Example: "Data Source=x;Initial Catalog=shop_test;pwd=p;" has Database
                        // "shop_test" and becomes "Data Source=x;Initial Catalog=shop;pwd=p;".
                        // This path returns before the MultipleActiveResultSets step.
                        if (isChangeTsetDB && conn.Database.ToLower().EndsWith("_test", StringComparison.CurrentCultureIgnoreCase))//去掉_test
                        {
                            int rx = conn.ConnectionString.ToLower().IndexOf("initial catalog");
                            int r = conn.ConnectionString.ToLower().IndexOf("database");
                            int tt = rx >= 0 ? rx : (r >= 0 ? r : -1);
                            if (tt < 0)
                            {
                                throw new InvalidOperationException("配置字符串中未找到有效的数据库配置项，关键字 initial catalog= 或 database= ");
                            }
                            // Searching from the database keyword skips a "_test" that appears
                            // earlier, for instance in the server name.
                            int e = conn.ConnectionString.ToLower().IndexOf("_test", tt, StringComparison.CurrentCultureIgnoreCase);
                            if (e > 0)
                            {
                                string ss = conn.ConnectionString.Substring(0, e);
                                string tes = conn.ConnectionString.Substring(e + 5);
                                return ss + tes;
                            }
                        }
                        // The test ignores case, so an existing MultipleActiveResultSets setting,
                        // true or false, is left as it is.
                        if (conn.ConnectionString.ToLower().IndexOf("multipleactiveresultsets") < 0)
                            conn.ConnectionString = conn.ConnectionString + "MultipleActiveResultSets=true";
                        return conn.ConnectionString;
                    }
                }
                catch (Exception)
                {
                    // Reached on any exception inside the try. The text comes back without the
                    // _test or MultipleActiveResultSets changes.
                    return adoConnectionString + sqlConnectionString;
                }
            }
            return "";
        }
    }
}
