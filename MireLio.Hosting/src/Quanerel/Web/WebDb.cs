/*
 * Supplies DbOpr objects and connection strings to web code. WebDbProvider returns the DbOpr
 * stored under "DbOpr" in the current request's Items, or OperationDb's when there is no
 * HttpContext. InitApp installs that provider as BaseServ.DbProvider. BeginReq and EndReq create
 * and clear the per-request DbOpr. GetConnString and GetCityPlatFormWCFConnString build a
 * connection string for the session's database or for a given customer.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Quanerel.Core;
using System.Configuration;

using FileOperUtil = ZalvoRa.Core.FileOperUtil;

namespace Quanerel.Web
{
    // DbProvider主要用于WinForm和WebDesigner中，当通过BeginReq和EendReq分别
    // 开始和结束数据库连接的时候可以同时关闭支持库中的DbOpr对象，如果WinForm或
    // WebDesigner中数据库操作较多而孤立，则需要在相应地位置调用BeginReq和EndReq以便
    // 正确的关闭数据库连接
    public class WebDbProvider : IDbProvider
    {
        #region IDbProvider 成员

        public Quanerel.Core.DbOpr GetDb()
        {
            // Mono's System.ServiceModel runs a service operation outside the ASP.NET request (it
            // has no ASP.NET compatibility mode), so there is no HttpContext there: the operation
            // gets a helper of its own (OperationDb).
            if (System.Web.HttpContext.Current == null)
                return OperationDb.Get();
            // Gives null when nothing was stored under "DbOpr" for this request, because "as"
            // yields null for a missing entry.
            return System.Web.HttpContext.Current.Items["DbOpr"] as Quanerel.Core.DbOpr;
        }

        #endregion
    }

    public class WebDb
    {
        /// <summary>
        /// Maps a customer id to the connection string read from the CustomerDb table. It is
        /// created on first use, and it is read and written only while holding custConnLock.
        /// Entries are never removed, so each customer is queried at most once per application
        /// domain.
        /// </summary>
        private static Dictionary<string, string> custAndWCFDBConnString;
        private static readonly object custConnLock = new object();
        /// <summary>
        /// 获取数据库连接字符串
        /// </summary>
        public static string GetConnString(bool isChangeTsetDB = true)
        {
            string connString = ConfigurationManager.AppSettings["ConnectionString"];
            // A missing or empty setting returns "" rather than null.
            if (StrUtil.IsEmpty(connString))
            {
                return "";
            }

            HttpContext context = HttpContext.Current;
            // Outside a request, or when there is no session state, no database name from the
            // session is passed on.
            string t = BaseUtil.VarToStr((context == null ||
                context.Session == null) ? "" :
                context.Session["CUST_DB_NAME"]);

            // The session's database name is put into the configured string first, and the result
            // is then decrypted according to isChangeTsetDB.
            return FileOperUtil.DecryConnString(
                BaseUtil.ReplaceDbNameInConnStr(
                    connString, t), isChangeTsetDB);
        }
        public static string GetCityPlatFormWCFConnString(string custId)
        {
            string connString = ConfigurationManager.AppSettings["ConnectionString"];
            bool isCityPlatForm = BaseUtil.VarToStr(ConfigurationManager.AppSettings["CityPlatForm"]).ToLower() == "true";
            // Returns "" unless the ConnectionString setting is present and CityPlatForm reads
            // "true" in any letter case.
            if (StrUtil.IsEmpty(connString) || !isCityPlatForm)
            {
                return "";
            }

            string decString = ZalvoRa.Core.FileOperUtil.DecryConnString(connString, true);
            // The lock covers the lookup, the query and the Add together. Without it, two requests
            // for the same new custId could both miss the cache, and the second Add would throw on
            // the duplicate key.
            lock (custConnLock)
            {
                if (custAndWCFDBConnString == null)
                {
                    custAndWCFDBConnString = new Dictionary<string, string>();
                }
                if (custAndWCFDBConnString.ContainsKey(custId))
                {
                    return custAndWCFDBConnString[custId];
                }
                else
                {
                    // On a cache miss, the database reached through the decrypted main string is
                    // asked for the customer's ServerLinkStr, which is then cached.
                    System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(decString);
                    string sql = "select ServerLinkStr from CustomerDb where custId=@custId";
                    conn.Open();
                    System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.Parameters.AddWithValue("@custId", custId);
                    string val = BaseUtil.VarToStr(cmd.ExecuteScalar());
                    // SqlConnection rejects a Provider keyword, so the OLE DB prefix is removed.
                    // For example, "Provider=SQLOLEDB.1;Data Source=s" becomes "Data Source=s".
                    val = val.Replace("Provider=SQLOLEDB.1;", "");
                    conn.Close();
                    custAndWCFDBConnString.Add(custId, val);
                    return val;
                }
            }
        }
        /// <summary>
        /// 启动支持库和WEB应用程序
        /// </summary>
        public static string InitApp()
        {
            // Needs to run before BaseServ code asks for a database, so that requests resolve to
            // their own DbOpr. The method always returns null.
            BaseServ.DbProvider = new WebDbProvider();
            
            return null;
        }

        public static void BeginReq(string connString = "")
        {
            // Without an explicit string, the configured one is built with isChangeTsetDB false.
            string constr = connString == "" ? GetConnString(false) : connString;

            string kind = ConfigurationManager.AppSettings["Kind"];
            try
            {
                // The database name is replaced with an empty one before the DbOpr is built. Any
                // exception here, such as one from a missing HttpContext, is caught, which leaves
                // no DbOpr stored.
                string testDbOpr = BaseUtil.ReplaceDbNameInConnStr(constr, "");
                HttpContext.Current.Items["DbOpr"] =
                    new Quanerel.Core.DbOpr(testDbOpr, kind);
            }
            catch
            {

            }
        }

        public static void EndReq()
        {
            try
            {
                Quanerel.Core.DbOpr Db =
                    HttpContext.Current.Items["DbOpr"] as
                    Quanerel.Core.DbOpr;

                // Clears the DbOpr left by BeginReq or Application_BeginRequest. The catch-all
                // means EndReq does not throw even when no DbOpr or context exists.
                Db.Clear();
            }
            catch
            {
            }
        }
    }
}
