/*
 * Clears business data after checking a password, and backs up the database first. CheckPassword
 * accepts either a fixed password (validType "0") or a reseller account checked by a remote auth
 * service. ExecClear does not call it itself. ExecClear runs ExecBackUpDB and stops with Status 2
 * if the backup fails. It then deletes the delivery draft folder, turns the ExecClearEntity flags
 * into "1"/"0" strings for SysSettingBiz.Proxy.ClearData, and logs the choices. GetPath derives
 * the backup folder from the database file path, and both ExecBackUpDB and GetBackUpPath use it.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System.Web;
using System.Configuration;
using PelmeRa.Web.Classes.Auth.Evtatix.Model;
using TellaVan.HttpCleint;
using System.IO;
using System.Web.Hosting;
namespace PelmeRa.Web.Controllers.Sys
{
    public class ClearSheetDataController : BasePageController
    {


        /// <summary>
        /// IsAll is passed through as a string, while the boolean flags are turned into "1"/"0" by
        /// ExecClear.
        /// </summary>
        public class ExecClearEntity
        {

            public string IsAll { get; set; }
            public bool integral { get; set; }
            public bool SysSn { get; set; }
            public bool Saving { get; set; }//清除储值
            public bool OperateMac { get; set; }//清除单据
            public bool Stock { get; set; }
            public bool Promotion { get; set; }

            public bool RegularDinner { get; set; }

            public bool savingChecked { get; set; }

            public bool RegularDinnerPlan { get; set; }//清空看定计划

        }
        #region Controller密码

        protected override string GetFuncId()
        {
            return "1209";
        }

        #endregion

        /// <summary>
        /// 校验密码是否正确
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        [HttpGet]
        public string CheckPassword(string password, string account,string validType)
        {
            // Only validType "0" compares the fixed string; any other value, null included, takes
            // the reseller-account path.
            if (validType=="0")
            {
                if (password!="<CLEAR_DATA_PASSWORD>")
                {
                    return "密码错误。";
                }

                // An empty string means the check passed; any other return is the error text for
                // the user.
                return "";
            }
            else
            {
                if (string.IsNullOrEmpty(account))
                {
                    return "请输入经销商账号。";
                }

                if (string.IsNullOrEmpty(password))
                {
                    return "请输入经销商密码。";
                }

                string errorMsg = "";
                if (!ValidateResellerAccount(account, password, ref errorMsg))
                {
                    return "校验失败："+ errorMsg;
                }

                return "";

            }

            
        }


        /// <summary>
        /// 校验经销商账号
        /// </summary>
        /// <param name="account"></param>
        /// <param name="pwd"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public bool ValidateResellerAccount(string account, string pwd, ref string errorMsg)
        {
            // errorMsg is cleared first, so it is empty on every false return except one where the
            // server sent a message.
            errorMsg = "";

            string url = Auth.Evtatix.EvtatixAuthPlat.ulr + "/auth/validateResellerAccount";

            try
            {
                #region 构造请求对象

                var reqData = new PelmeRa.Web.Auth.Evtatix.Model.BaseRequest();
                reqData.custId = "";
                // GetSign is called before the account payload is attached, so it sees the request
                // with reqData still unset.
                reqData.timestamp = Auth.AuthUtil.GetTimeStamp();
             
                reqData.sign = Auth.AuthUtil.GetSign(reqData);//签名

                ResellerAccount resellerModel = new ResellerAccount();
                resellerModel.account = account;
                resellerModel.password = pwd;
                reqData.reqData = resellerModel;

                #endregion
                HttpResult<string> result = HttpClientUtil.Post<HttpResult<string>>(url, reqData, 10);

                // A code of 0 in the response means the account was accepted; any other code
                // copies the server's msg into errorMsg.
                if (result.code == 0)
                {
                    return true;
                }
                else
                {
                    errorMsg = result.msg;
                    return false;
                }
                
            }
            catch (Exception ex)
            {
                // On an exception the error is logged, and the caller gets false with an empty
                // errorMsg.
                Share.Log("清空数据校验经销商账号异常", ex.Message);
                return false;
            }
        }



        /// <summary>
        /// 备份数据库
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public bool ExecBackUpDB()
        {
            // Stays false when neither catalog keyword appears in the connection string, so
            // ExecClear then stops with Status 2.
            bool result = false;

            string ConnStr = ConfigurationManager.AppSettings["ConnectionString"];

            //改成兼容Initial Catalog 和 database大小写，和关键词出现在任何位置
            int i = ConnStr.ToLower().IndexOf("initial catalog");
            // The search is on a lower-cased copy, so any letter case matches; "initial catalog"
            // is tried before "database".
            i = i < 0 ? ConnStr.ToLower().IndexOf("database") : i;

            if (i >= 0)
            {
                // The name is the text between the first '=' after the keyword and the next ';',
                // or the end of the string. "Server=x;Initial Catalog=Shop;User Id=u" gives Shop,
                // wrapped as [Shop].
                int f = ConnStr.IndexOf("=", i);
                int s = ConnStr.IndexOf(";", f);
                if (s < 0)
                {
                    s = ConnStr.Length;
                }

                string DB = "[" + ConnStr.Substring(f + 1, s - f - 1) + "]";

                string db = DB.Replace("[", "");
                db = db.Replace("]", "");
                // The file goes into the GetPath folder and is named from the name and the current
                // time, such as Shop_<yyyy-MM-dd_hh_mm_ss>.bak.
                string Cmd = "BACKUP DATABASE " + DB + @" TO Disk='" + GetPath() + @"\" + db + "_" + System.DateTime.Now.ToString("yyyy-MM-dd_hh_mm_ss") + ".bak" + @" '";

                if (SysSettingBiz.Proxy.GetBackUpDB(Cmd))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取备份路径
        /// </summary>
        /// <returns></returns>
        private string GetPath()
        {
            string DataBasePath = SysSettingBiz.Proxy.GetDataBasePath();
            // The path is split on backslashes and the last segment is dropped: "D:\Data\Shop.mdf"
            // gives "D:\Data\", trailing backslash included. A path with no backslash gives "".
            string[] Path = DataBasePath.Split(new char[] { '\\' });
            string BackUpPath = "";
            for (int i = 0; i < Path.Length - 1; i++)
            {
                BackUpPath = BackUpPath + Path[i] + @"\";   
            }
            return BackUpPath;
        }
        /// <summary>
        /// 获取备份路径
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ObjResult GetBackUpPath()
        {
            ObjResult Result = new ObjResult();
            Result.Data = GetPath();
            return Result;
        }
        /// <summary>
        /// 执行清空
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public ObjResult ExecClear(ExecClearEntity obj)
        {
            ObjResult result = new ObjResult();

            // The backup must succeed before anything is deleted. Status 2 marks a backup failure,
            // separate from 0 for a failed clear.
            if (!ExecBackUpDB())
            {
                result.Status = 2;
                return result;
            }

            try
            {

                #region 先删除配送草稿汇总,删除配送草稿xml文件
                string deliverySummaryDrafts = HostingEnvironment.MapPath("~/Delivery/DeliveryXml");
                if (Directory.Exists(deliverySummaryDrafts))
                {
                    // The folder is removed recursively before ClearData runs, so it is already
                    // gone if ClearData later throws.
                    Directory.Delete(deliverySummaryDrafts, true);
                    Share.Log("清空数据", "删除配送汇总草稿文件夹");
                }
                #endregion

                string ispreserveBasicFiles = obj.IsAll;
                string Integral = obj.integral ? "1" : "0";
                string ispreserveBasicSaving = obj.Saving ? "1" : "0";
                string ispreserveBasicStock = obj.Stock ? "1" : "0";
                string ispreserveBasicPromotion = obj.Promotion ? "1" : "0";
                string ispreserveRegularDinnerPlan = obj.RegularDinnerPlan ? "1" : "0";
                // The local names do not match the entity names: SysSn feeds
                // ispreserveRegularDinner and RegularDinner feeds ispreserveVipRegularDinner.
                // ClearData receives the values in the argument order shown.
                string ispreserveRegularDinner = obj.SysSn ? "1" : "0";//注册信息

                string ispreserveVipRegularDinner = obj.RegularDinner ? "1" : "0";//保留充值 

                SysSettingBiz.Proxy.ClearData(ispreserveBasicFiles, Integral, ispreserveBasicSaving, ispreserveBasicStock,
                                                ispreserveRegularDinner, ispreserveBasicPromotion, ispreserveRegularDinnerPlan,ispreserveVipRegularDinner
                                                 , Sess.User.ID, Sess.User.OperBranchId);
                
                result.Status = 1;

                // Only IsAll "1" is logged as clearing everything; any other value is logged as
                // keeping basic files. The flags are printed as True or False.
                string type = ispreserveBasicFiles == "1" ? "清空全部数据" :"保留基础档案";

                type += string.Format(":保留会员积分-{0},保留注册信息-{1},保留会员储值-{2},保留库存-{3},保留促销-{4},保留充值套餐-{5},保留充值计划-{6}", obj.integral, obj.SysSn, obj.Saving, obj.Stock, obj.Promotion, obj.RegularDinner, obj.RegularDinnerPlan);

                Share.Log("清空数据", type);
            }
            catch (Exception)
            {
                // Any exception from the draft deletion, ClearData or logging gives Status 0 with
                // no message.
                result.Status = 0;
            }
            return result;
        }


       
    }
}
