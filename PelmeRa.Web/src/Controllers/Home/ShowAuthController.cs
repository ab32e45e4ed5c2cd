/*
 * Reports software authorization details to the front end. ShowAuthInfo and GetCustName both read
 * the analysis object from AuthUtil.GetAuthListAnalysis and map the customer status to a display
 * label. ShowAuthInfo also formats the dates and counts into plain values, and on the city
 * platform it lowers the authorization count by the expired batch count. ReRetrieveAuthInfo
 * returns the result of AuthUtil.OnlineValidation(false) unchanged.
 */
using BelneFen;
using TellaVan.Model;
using PelmeRa.Web.Classes.Auth.GlobalAuthAsset;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using LanteTec.Model;
using System;
using System.Web;
using System.Net.Http;
using System.Web.Http;
using PelmeRa.Web.Auth;
using System.Net.Http.Headers;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using PelmeRa.Model;
using PelmeRa.Bll;
using MireLio.Hosting;
using MireLio.BLL;
using System.Drawing.Printing;

namespace PelmeRa.Web.Controllers.Home
{
    public class ShowAuthController : PelmeRa.Web.Controllers.Page.ListPageController<Entity>
    {
        protected override string GetFuncId()
        {
            return "1299";
        }

        /// <summary>
        /// 显示软件授权信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public object ShowAuthInfo()
        {
            // Status starts at 0 and becomes 1 only after all values have been read. Without a
            // logged-in user the method returns early with a failure message and skips the
            // authorization analysis.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            if (Sess.User == null || string.IsNullOrEmpty(Sess.User.ID))
            {
                return new { result, message = "获取授权失败" };
            }
            BelneFen.AuthListAnalysis analysis = PelmeRa.Web.Auth.AuthUtil.GetAuthListAnalysis(null);
            string authCount = analysis.GetAuthCount();

            TellaVan.Model.EnumUtil.GetDescription(analysis.GetAuthType());
            analysis.GetModuleIds();
            string derivativeAuth = analysis.GetDerivativeAuth();
            string guestCount = "0";
            CustStatus status = analysis.GetCustStatus();
            // guestCount stays "0" unless the derivative authorization string gives a non-empty
            // value for the "AI20" entry.
            string guestNumAuth = PelmeRa.Web.Auth.AuthUtil.GetDerivativeAuth(derivativeAuth, "AI20");
            if (!string.IsNullOrEmpty(guestNumAuth))
            {
                guestCount = guestNumAuth;
            }
            string state = "正式使用";
            // TempAuth and Trial share the trial label. A status not named in the switch keeps the
            // label assigned just above.
            switch (status)
            {
                case CustStatus.TempAuth:
                case CustStatus.Trial:
                    state = "试用";
                    break;
                case CustStatus.Formal:
                    state = "正式使用";
                    break;
                case CustStatus.Stoped:
                    state = "禁止使用";
                    break;
            }


            string custId = analysis.GetCustIdInSysSoftWareAuth();
            string custName = analysis.GetCustName();

            DateTime expireTime = BaseUtil.VarToDate(analysis.GetExpireDate());

            string resellerName = analysis.GetResellerName();
            string validationContaterName = analysis.GetValidationContaterName();
            string validationContaterMobileNum = analysis.GetValidationContaterMobileNum();
            DateTime firstDay = BaseUtil.VarToDate(analysis.GetInstallDate());


            // Both dates are returned as year-month-day strings.
            string expireDate = expireTime.ToString("yyyy-MM-dd");
            string installDate = ((DateTime)BaseUtil.VarToDate(firstDay)).ToString("yyyy-MM-dd");
            int numAuth = BaseUtil.VarToInt(analysis.GetNewAuthCountString());
            string ecadCountOnRent = "";
            // Only a formal customer on the city platform has expired batch authorizations
            // subtracted. For example, authCount "100" with ecadCountOnRent "20" is reported as
            // "80". In every other case ecadCountOnRent stays empty.
            if (CustomWebConfigRetriever.AppIsCityPaltForm() && status == CustStatus.Formal)
            {
                LocalBatchAuth batch = new LocalBatchAuth();
                ecadCountOnRent = batch.GetExpireBatchAuthCount();
                authCount = BaseUtil.VarToStr(BaseUtil.VarToInt(authCount) - BaseUtil.VarToInt(ecadCountOnRent));
            }
            result.Status = 1;
            return new { result, custName = custName, state = state, authCount = authCount, ecadCountOnRent = ecadCountOnRent, installDate = installDate, expireDate = expireDate, resellerName = resellerName, custId = custId, guestCount = guestCount, numAuth = numAuth };
        }

        [HttpGet]
        public object ReRetrieveAuthInfo()
        {
            return PelmeRa.Web.Auth.AuthUtil.OnlineValidation(false);
        }

        /// <summary>
        /// 获取客户名称+状态
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public string GetCustName()
        {
            // When AuthUtil.AppIsRuningOnQuaneRel is true, a fixed label is returned and the
            // authorization is not read. Otherwise the result is the customer name followed by its
            // status in brackets, such as "Name[试用]".
            string result = "";

            if (PelmeRa.Web.Auth.AuthUtil.AppIsRuningOnQuaneRel)
            {
                result = "官网使用";
            }
            else
            {
                string stateInterpretation = "";
                AuthListAnalysis analysis = PelmeRa.Web.Auth.AuthUtil.GetAuthListAnalysis(null);
                string custName = analysis.GetCustName();
                CustStatus status = analysis.GetCustStatus();
                // Any status other than TempAuth, Trial or Formal falls through to the disabled
                // label.
                if (status == CustStatus.TempAuth || status == CustStatus.Trial)
                {
                    stateInterpretation = "试用";
                }
                else if (status == CustStatus.Formal)
                {
                    stateInterpretation = "正式使用";
                }
                else
                {
                    stateInterpretation = "禁止使用";
                }
                result = custName + "[" + stateInterpretation + "]";
            }
            return result;
        }
    }
}
