/*
 * Clears a user's saved report column settings for one page, so the page falls back to whatever
 * layout applies without them, and reports success or the error message through an ObjResult.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.NewReport;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using log4net;




using Models = PelmeRa.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web;
using System.Web.Mvc;
using System.Transactions;
using Aspose.Cells;
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using MireLio.Hosting;


namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : BasePageController
    {

        public Models.ObjResult RecoverColSetting(dynamic obj)
        {
            Models.ObjResult result = new Models.ObjResult();
            string branchID = user.OperBranchId;
            // These reads and the parse below run outside the try block, so a failure here
            // propagates instead of returning Status 0.
            string pageName = obj.pageName.Value;
            string viewIdText = (obj.ViewId ?? "").ToString();
            // A missing or empty ViewId becomes 0; non-numeric text throws FormatException.
            int viewId = int.Parse(viewIdText == "" ? "0" : viewIdText);
            string searchType = obj.searchType.Value.ToString();
            string currScope = obj.currScope.Value.ToString();
            try
            {
                // The delete is keyed by page, branch, view, search type, current user and scope
                // together.
                SysReportColSettingBiz.Proxy.DeleteColSettingOfPage(pageName, branchID, viewId, searchType, user.ID, currScope);
                result.Status = 1;
            }
            catch (Exception ex)
            {
                // Any delete failure becomes Status 0 with the exception text in Msg.
                result.Status = 0;
                result.Msg = ex.Message;
            }
            return result;
        }

    }
}
