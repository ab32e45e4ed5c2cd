/*
 * Logs a print of a sheet page, then passes the page id to an overridable hook that by default
 * reports status 1, and builds composite keys for one-to-many rows.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;

using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Web.Controllers;
using Newtonsoft.Json;
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;


namespace PelmeRa.Web.Controllers.Page
{
    public partial class SheetPageController<T> : ListPageController<T> where T : Entity
    {


        public ObjResult AddPrintCount(dynamic obj)
        {
            // Read outside the try, so a missing Id fails the whole call.
            string PageId = Convert.ToString(obj.Id.Value);

            // Any exception while building or writing the log entry is discarded, so the hook
            // still runs.
            try
            {
                string PageName = obj.PageName != null ? obj.PageName.Value : "";

                string descrip = string.Format("打印{0}{1}", PageName, PageId);
                Share.LogAction(PageName, descrip, "", "");
            }
            catch (Exception)
            {

            }
            return this.OnAddPrintCount(PageId);
        }


        /// <summary>
        /// Subclasses override this to record the count.
        /// </summary>
        protected virtual ObjResult OnAddPrintCount(string Id)
        {

            return new ObjResult()
            {
                Status = 1
            };

        }
        /// <summary>
        /// 获取一对多编辑时，唯一的关联id
        /// </summary>
        protected virtual string GetManyUnitKey(System.Data.DataRow item, string unionKey)
        {

            // Id 5 with union value 12 gives "5#12".
            return BaseUtil.VarToStr(item["Id"]) + "#" + BaseUtil.VarToStr(item[unionKey]);
        }


    }
}
