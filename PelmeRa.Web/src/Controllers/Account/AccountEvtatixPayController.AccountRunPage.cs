/*
 * Serves the pages and endpoints of an account-run workflow, in which a branch and a date range
 * are passed to EvtatixAccoutBiz.Proxy.Account. IndexAsync opens the page only once the month is
 * balanced. EntryPageFrom and Verify render views from the values they are given. Run parses a
 * JSON request, adds the current user as operator and returns the business result or an error
 * object. Log and AccoutLog return log text for a run.
 */
using System;
using System.Collections.Generic;
using GalvaVio.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.Retail;
using PelmeRa.Model;
using PelmeRa.Web.Models;

using System.Threading.Tasks;

namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
    /// 生鲜点账
    /// </summary>
    public partial class AccountEvtatixPayController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        public async Task<ActionResult> IndexAsync()
        {
            
            // The page is shown only when MonthBalancedAsync reports true. Otherwise the user is
            // sent to Home/Index with monthBalanceNotice=true in the route values.
            if ((await BalanceBiz.Proxy.MonthBalancedAsync()) == true)
            {
                return PageResult();
            }
            else
            {
                return RedirectToAction("Index", "Home", new { monthBalanceNotice = true });
            }

        }
        public ActionResult EntryPageFrom(string startTime, string endTime, string branchId)
        {
            ViewData.Add("StartTime", startTime);
            ViewData.Add("EndTime", endTime);
            ViewData.Add("BranchId", branchId);
            return Content(PageView("input"));
        }
        /// <summary>
        /// 点账接口
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public JsonResult Run(string json)
        {
                // The request body must be a JSON object. The parsing and the key lookups below
                // sit outside the try, so their exceptions are not turned into the Success=false
                // reply.
                JObject jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(json) as JObject;
                Dictionary<string, string> param = new Dictionary<string, string>();
                foreach (var item in jsonObj)
                {
                    // Every value is flattened to a string, and null values become "".
                    param.Add(item.Key, item.Value == null ? "" : item.Value.ToString());
                }
                // Key lookups are case-sensitive and need exactly branchId, starttime, endtime and
                // source. A missing key throws KeyNotFoundException.
                string sbranchid = param["branchId"];
                string stime = param["starttime"];
                string etime = param["endtime"];
                string source = param["source"];   //请求来源 1web  2wcf
                Dictionary<string, string> operinfo = new Dictionary<string, string>()
                {
                    { "operId", user.ID }, { "operName", user.Name }
                };

                string log;
                try
                {
                    JsonResult obj = new JsonResult();
                    // The log text from the out parameter is discarded here; the Log action is the
                    // one that returns it.
                    obj.Data = EvtatixAccoutBiz.Proxy.Account(sbranchid, stime, etime, operinfo, out log, source);
                    return obj;
                }
                catch (Exception ex)
                {
                    // Any exception from Account reaches the client as Success=false with the
                    // exception's message.
                    JsonResult obj = new JsonResult();
                    obj.Data = new
                    {
                        Success = false,
                        Message = ex.Message
                    };
                    return obj;
                }
        }
        /// <summary>
        /// 日志
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="starttime"></param>
        /// <param name="endtime"></param>
        /// <returns></returns>
        public string Log(string branchId, string starttime, string endtime)
        {
            string log;
            // Runs Account with null operator info and without a source argument. Only the log
            // text is returned, and the result object is dropped.
            EvtatixAccoutBiz.Proxy.Account(branchId, starttime, endtime, null, out log);
            return log;
        }
        public string AccoutLog(string branchId, string taskName)
        {
            return EvtatixAccoutBiz.Proxy.GetMyLog(branchId, taskName);
        }
        public ActionResult Verify(string reportId)
        {
            ViewData["reportId"] = reportId;
            return Content(PageView("Verify"));
        }
    }
}
