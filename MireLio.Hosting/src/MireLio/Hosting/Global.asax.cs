/*
 * Ties the web application's lifetime to the database helper. At start it registers the web
 * provider and loads Config. For each request it stores a new DbOpr, built from Config, in
 * Context.Items under "DbOpr", where WebDbProvider.GetDb finds it. Application_EndRequest clears
 * that DbOpr when the request ends.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Quanerel.Core;
using Quanerel.Web;

namespace MireLio.Hosting
{
    /// <summary>
    /// Global 的摘要说明。
    /// </summary>
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(Object sender, EventArgs e)
        {
            WebDb.InitApp();
            // This must run before the DbOpr below is built, because that DbOpr reads
            // Config.ConnectionString and Config.Kind.
            Config.Init();

            DbOpr Db = new DbOpr(Config.ConnectionString, Config.Kind);
            Context.Items["DbOpr"] = Db;
        }        
       
       
        protected void Session_Start(Object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
            DbOpr Db = new DbOpr(Config.ConnectionString, Config.Kind);
            Context.Items["DbOpr"] = Db;
        }

        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {
            
        }

        protected void Application_EndRequest(Object sender, EventArgs e)
        {
            // Context.Items holds values for one request only, so this is the DbOpr stored in
            // Application_BeginRequest.
            DbOpr Db = Context.Items["DbOpr"] as DbOpr;
            Db.Clear();
        }

        protected void Application_Error(Object sender, EventArgs e)
        {

        }

        protected void Session_End(Object sender, EventArgs e)
        {

        }

        protected void Application_End(Object sender, EventArgs e)
        {

        }       
    }
}
