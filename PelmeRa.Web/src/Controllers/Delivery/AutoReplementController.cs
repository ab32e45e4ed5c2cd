/*
 * Serves the web endpoints for automatic replenishment: reading a flag, loading and saving timed
 * replenishment settings for each branch, and running a replenishment that creates enquiry
 * requests. Requests arrive as dynamic parameter objects. Execute and ExecSave both pass them
 * through DoValidate first and stop with its Status 0 result on any failure. The beginDate and
 * endDate fields carry the date range into the business calls. Loading, creating and saving are
 * handed to EnquiryRequestBiz, and LoadTimingReplacement fills defaults when no active setting
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Delivery
{
    public class AutoReplementController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        /// <summary>
        /// Both fields start at today's date when the controller is built. Execute overwrites them
        /// only when BHMode is "1", and ExecSave only when the request carries a non-empty date;
        /// otherwise today's date is what gets passed or stored.
        /// </summary>
        private DateTime beginDate = DateTime.Today;
        private DateTime endDate = DateTime.Today;

        public AutoReplementController()
        {

        }

        protected override string GetFuncId()
        {
            return "0713";
        }


        [HttpGet]
        public ObjResult GetInfo()
        {
            var result = new ObjResult { Status = 1, Msg = "" };

            // The flag is true only when the system value is exactly "1". A missing value falls
            // back to "0", which gives false.
            bool a = 1 == ( MiscBiz.Proxy.GetSystemValue( "EnquiryRequest_AlterCores", "0" )==("1") ? 1 : 0 );
            result.Data = new
            {
                ret = a
            };
            return result;
        }

        /// <summary>
        /// 定时补货
        /// </summary>
        [HttpPost]
        public ObjResult LoadTimingReplacement(dynamic param)
        {
            string branchId = param.BranchId;
            ObjResult retobj = new ObjResult { Status = 0, Msg = "" };
            TimingReplacementForBranch time = new TimingReplacementForBranch();
            TimingReplacement timingReplacement = EnquiryRequestBiz.Proxy.LoadTimingReplacement(branchId);
            string beginDateStr = "";
            string endDateStr = "";
            string timeStr = "";
            // With no saved row, or one whose Flag is off, the defaults come from the
            // replenish-cycle setting. For a cycle of 7 on the 10th, the range runs from the 3rd
            // to the 9th, ending yesterday.
            if (timingReplacement == null || !timingReplacement.Flag)
            {
                var day = ZalvoRa.Core.BaseUtil.VarToInt( EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load( "AutoReplement_ReplenishCycle" ).Value)  ;
                timeStr = BaseUtil.VarToStr( day ); 
                beginDateStr = DateTime.Today.AddDays(-day).ToString("yyyy-MM-dd");
                endDateStr = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
                time.TimingReplacementCheck = false;
                time.TimingReplacementCycle = string.Empty;
            }
            else
            {
                // An active setting keeps its own query days. The begin and end strings stay empty
                // in this branch, so the dates below are only filled when DataMode is "1".
                timeStr = BaseUtil.VarToStr(timingReplacement.QueryDays);
            }
            // Each field below falls back to false, "0" or empty unless an active setting exists,
            // so the client gets a disabled, day-based form by default.
            time.TimingReplacementCheck = ((timingReplacement != null && timingReplacement.Flag) && timingReplacement.Flag);
            time.TimingReplacementCycle = timingReplacement == null || !timingReplacement.Flag
                ? string.Empty
                : BaseUtil.VarToStr(timingReplacement.Cycle);
            time.WeekDay = timingReplacement == null || !timingReplacement.Flag ? string.Empty : timingReplacement.WeekDay;
            time.Days = ZalvoRa.Core.BaseUtil.VarToInt(timeStr);
            time.AutoMode = timingReplacement == null || !timingReplacement.Flag ? "0" : timingReplacement.AutoMode;
            time.BHMode = timingReplacement == null || !timingReplacement.Flag ? "0" : timingReplacement.Mode;
            time.DataMode = timingReplacement == null || !timingReplacement.Flag ? "0" : timingReplacement.ModeEntry;
            // Saved dates are reported only for an active setting in date-range mode ("1").
            // Otherwise the computed or empty strings are used.
            time.BeginDate = timingReplacement == null || !timingReplacement.Flag || time.DataMode != "1"
                ? beginDateStr
                : timingReplacement.BeginDate.ToString();
            time.EndDate = timingReplacement == null || !timingReplacement.Flag || time.DataMode != "1"
                ? endDateStr
                : timingReplacement.EndDate.ToString();
            retobj.Data = time;
            retobj.Status = 1;
            return retobj;
        }


        /// <summary>
        /// 智能补货
        /// </summary>
        [HttpPost]
        public ObjResult Execute(dynamic param)
        {
            ObjResult retobj = new ObjResult { Status = 0, Msg = "" };
            ObjResult retobj1 = new ObjResult();
            // A failed validation result is returned unchanged, so the client sees its specific
            // message.
            retobj1 = DoValidate(param);
            if (retobj1.Status == 0)
            {
                return retobj1;
            }
            string bhMode = param.BHMode;
            string branchId = param.BranchId;
            string modeEntry = param.DataMode;
            string days = param.Days;
            string beginDate1 = param.BeginDate;
            string endDate1 = param.EndDate;
            string dcBranchId = param.DCBranchId;
            string keys;
            // Only BHMode "1" sets a range; for other modes the fields keep today's date. DataMode
            // "0" counts back from yesterday, so Days "3" on the 10th gives the 7th to the 9th.
            if (bhMode == "1")
            {
                if (modeEntry == "0")
                {
                    var day = ZalvoRa.Core.BaseUtil.VarToInt(days);
                    beginDate = DateTime.Today.AddDays(-day);
                    endDate = DateTime.Today.AddDays(-1);
                }
                else
                {
                    beginDate = ZalvoRa.Core.BaseUtil.VarToDate(beginDate1);
                    endDate = ZalvoRa.Core.BaseUtil.VarToDate(endDate1);
                }
            }
            // The business call returns the ids of the created requests joined by ';'. It returns
            // an empty string when no goods qualify, and that case is reported with Status 0.
            keys = EnquiryRequestBiz.Proxy.Create_AutoReplement(bhMode, beginDate, endDate,
                branchId, Sess.User.ID, dcBranchId);
            if (string.IsNullOrEmpty(keys.Trim()))
            {
                retobj.Msg = "无满足智能要货条件的商品。";
                return retobj;
            }
            var ids = keys.Split( ';' );
            // Each id is wrapped in quotes, with any single quotes doubled. Keys "A;B" therefore
            // become ('A','B') for the IN filter that reloads the full request records.
            string idlst =  "('" + string.Join( "','",  ids.Select(id => id.Replace("'", "''"))) + "')";
            var p = new EntityParams();
            p.SqlFilter = "a.Id in " + idlst;
            List<EnquiryRequest> enquiryRequests = EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.ListByParams(p);
            retobj.Status = 1;
            retobj.Msg = "智能要货成功。";
            retobj.Data = enquiryRequests;
            return retobj;
        }

        /// <summary>
        /// 保存定时补货设置
        /// </summary>
        [HttpPost]
        public ObjResult ExecSave(dynamic param)
        {
            ObjResult retobj = new ObjResult { Status = 0, Msg = "" };
            ObjResult retobj1 = new ObjResult();
            retobj1 = DoValidate(param);
            if (retobj1.Status == 0)
            {
                return retobj1;
            }
            // BranchId may list several branches separated by ';'. Blank entries, such as the one
            // after a trailing separator, are skipped, and every branch gets the same settings.
            string branchIdlst = param.BranchId;


            if (string.IsNullOrEmpty(branchIdlst))
            {
                return retobj;
            }
            var branches = branchIdlst.Split(';');
            var timingReplacements = new List<TimingReplacement>();
            foreach (var branchId in branches)
            {
                if (!string.IsNullOrEmpty(branchId))
                {
                    bool timingReplacementCheck = param.TimingReplacementCheck == true;
                    string timingReplacementCycle = param.TimingReplacementCycle;
                    string bHMode = param.BHMode;
                    string dataMode = param.DataMode;
                    string days = param.Days;
                    string autoMode = param.AutoMode;
                    string weekDay = param.WeekDay;//补货星期
                    // Dates are copied into the fields only when present, so an absent date keeps
                    // the previous value, which starts at today.
                    if (!BaseUtil.IsEmpty(BaseUtil.VarToStr(param.BeginDate)))
                    {
                        beginDate = param.BeginDate;
                    }
                    if (!BaseUtil.IsEmpty(BaseUtil.VarToStr(param.EndDate)))
                    {
                        endDate = param.EndDate;
                    }
             
                    // Only the values that belong to the chosen mode are kept: the cycle for
                    // AutoMode "0", the weekday for AutoMode "1", and the dates for DataMode "1".
                    // The rest are stored as 0, empty or today.
                    var time = new TimingReplacement
                    {
                        BranchId = branchId.TrimEnd(),
                        Flag = timingReplacementCheck,
                        Cycle = autoMode == "0" ? ZalvoRa.Core.BaseUtil.VarToInt(timingReplacementCycle) : 0,
                        Mode = bHMode,
                        ModeEntry = dataMode,
                        QueryDays = ZalvoRa.Core.BaseUtil.VarToInt(days),
                        AutoMode = autoMode,
                        WeekDay = autoMode == "1" ? weekDay : string.Empty,
                        BeginDate = dataMode == "1" ? beginDate : DateTime.Today,
                        EndDate = dataMode == "1" ? endDate : DateTime.Today
                    };
                    timingReplacements.Add(time);
                }
            }

            // The save happens before the service check, so the messages below that keep Status 0
            // still follow a completed save.
            EnquiryRequestBiz.Proxy.SaveTimingReplacement(timingReplacements);


            try {
            // If the service check gives an empty result or throws, the reply asks for the SQL
            // Server Agent service, which timed replenishment needs in order to run.
            if ((IntegralResetPlanBiz.Proxy.IsOpenService()).ToString().Length < 1)
            {
                retobj.Msg = "保存成功,请打开服务器数据库SQL Server代理服务,否则无法自动定时补货。"; 
                return retobj;
            }

            } catch {
            retobj.Msg = "保存成功,请打开服务器数据库SQL Server代理服务,否则无法自动定时补货。"; 
                return retobj;
            }
            retobj.Msg = "保存成功。";
            retobj.Status = 1;
            return retobj;
        }


        /// <summary>
        /// 数据校验
        /// </summary>
        private ObjResult DoValidate(dynamic param)
        {
            // Checks run in order, and the first failure returns Status 0 with its message. Status
            // 1 means every check that applies has passed.
            ObjResult retobj = new ObjResult { Status = 0, Msg = "" };
            if (ZalvoRa.Core.BaseUtil.VarToStr(param.BranchId) == "")
            {
                retobj.Msg = "请输入机构。";
                return retobj;
            }
            // The pattern matches only digit strings with at least one non-zero digit: "7" and
            // "007" pass, while "0", "" and "-3" fail.
            var reg = new Regex("^[0-9]*[1-9][0-9]*$");
            // A cycle or a weekday is required only when timed replenishment is switched on, and
            // AutoMode decides which one.
            if (param.TimingReplacementCheck == true)
            {
                string cycle = param.TimingReplacementCycle;

                if (param.AutoMode == "0" && string.IsNullOrEmpty(cycle))
                {
                    retobj.Msg = "请输入正确补货周期。";
                    return retobj;
                }
                if (ZalvoRa.Core.BaseUtil.VarToStr(param.AutoMode) == "1" && string.IsNullOrEmpty(ZalvoRa.Core.BaseUtil.VarToStr(param.WeekDay)))
                {
                    retobj.Msg = "请输入正确补货周期。";
                    return retobj;
                }
            }
            // The range checks apply only to BHMode "1", the same mode in which Execute builds a
            // date range.
            if (ZalvoRa.Core.BaseUtil.VarToStr(param.BHMode) == "1")
            {
                if (ZalvoRa.Core.BaseUtil.VarToStr(param.DataMode) == "0")
                {
                    string days = param.Days;
                    if (!reg.Match(days).Success)
                    {
                        retobj.Msg = "请输入正确天数。";
                        return retobj;
                    }
                }
                else if (ZalvoRa.Core.BaseUtil.VarToStr(param.DataMode) == "1")
                {
                    string beginDate = param.BeginDate;
                    string endDate = param.EndDate;
                    var begind = ZalvoRa.Core.BaseUtil.VarToDate(beginDate);
                    var endd = ZalvoRa.Core.BaseUtil.VarToDate(endDate);
                    // Equal dates are accepted; only a begin date after the end date is rejected.
                    if (begind > endd)
                    {
                        retobj.Msg = "结束日期不可以小于开始日期。";
                        return retobj;
                    }

                }
            }

            retobj.Status = 1;
            return retobj;
        }
        /// <summary>
        /// The shape LoadTimingReplacement returns to the client, with the cycle and the dates
        /// flattened to strings.
        /// </summary>
        public class TimingReplacementForBranch
        {

            /// <summary>
            /// 补货档期
            /// </summary>
            public bool TimingReplacementCheck { get; set; }

            /// <summary>
            /// 补货模式
            /// </summary>
            public string AutoMode { get; set; }

            /// <summary>
            /// 补货周期
            /// </summary>
            public string TimingReplacementCycle { get; set; }

            /// <summary>
            /// 补货星期
            /// </summary>
            public string WeekDay { get; set; }

            public string BHMode { get; set; }


            /// <summary>
            /// 开始结束
            /// </summary>
            public string DataMode { get; set; }

            /// <summary>
            /// 天数
            /// </summary>
            public int Days { get; set; }

            public string BeginDate { get; set; }

            public string EndDate { get; set; }

        }
    }
}
