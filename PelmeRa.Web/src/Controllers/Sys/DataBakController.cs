/*
 * Backs up the configured SQL Server database on request. GetDataPath reports the target folder.
 * ExecBackUpDB reads the database name from the ConnectionString app setting, builds a T-SQL
 * BACKUP DATABASE command aimed at that folder, and runs it through
 * SysSettingBiz.Proxy.GetBackUpDB. GetPath derives the folder from the database file path by
 * dropping the file name.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System.Configuration;

namespace PelmeRa.Web.Controllers.Sys
{
    public class DataBakController : BasePageController
    {
        #region Controller密码
        protected override string GetFuncId()
        {
            return "1220";
        }
        #endregion
        [HttpGet]
        public ObjResult GetDataPath()
        {
            ObjResult Result = new ObjResult();
            Result.Data = GetPath();
            return Result;

        }

        /// <summary>
        /// 执行备份
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public ObjResult ExecBackUpDB()
        {
            ObjResult Result = new ObjResult();

            string ConnStr = ConfigurationManager.AppSettings["ConnectionString"];
            
            //改成兼容Initial Catalog 和 database大小写，和关键词出现在任何位置
            int i = ConnStr.ToLower().IndexOf("initial catalog");
            // The keywords are searched on a lower-cased copy, "initial catalog" first and then
            // "database".
            i = i < 0 ? ConnStr.ToLower().IndexOf("database") : i;
            
            // If neither keyword is found, no backup runs and Result is returned without Status
            // being set.
            if (i >= 0)
            {
                int f = ConnStr.IndexOf("=", i);
                // The name ends at the next ';' or at the end of the string, and it is bracketed
                // for the command.
                int s = ConnStr.IndexOf(";", f);
                if (s < 0)
                {
                    s = ConnStr.Length;
                }

                string DB = "[" + ConnStr.Substring(f + 1, s - f - 1) + "]";

                string db = DB.Replace("[", "");
                db = db.Replace("]", "");
                // The backup file is named from the database name and the current time, in the
                // GetPath folder.
                string Cmd = "BACKUP DATABASE " + DB + @" TO Disk='" + GetPath() + @"\"+db+"_"+System.DateTime.Now.ToString("yyyy-MM-dd_hh_mm_ss") + ".bak" + @" '";

                if (SysSettingBiz.Proxy.GetBackUpDB(Cmd))
                {
                    Result.Status = 1;
                }
                else
                {
                    Result.Status = 0;
                }
            }
            return Result;

        }

        /// <summary>
        /// 获取存储路径
        /// </summary>
        /// <returns></returns>
        private string GetPath()
        {
            string DataBasePath=SysSettingBiz.Proxy.GetDataBasePath();
            // Dropping the last backslash segment turns "D:\Data\Shop.mdf" into "D:\Data\". A path
            // with no backslash gives "".
            string[] Path = DataBasePath.Split(new char[] { '\\' });
            string BackUpPath = "";
            for(int i=0;i<Path.Length-1;i++)
            {
                BackUpPath = BackUpPath + Path[i] + @"\";
            }
            return BackUpPath;
        }
    }
}
