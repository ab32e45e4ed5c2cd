/*
 * Exposes account operations as a WCF web service whose methods accept any HTTP verb and hand each
 * request to the static AccountServ methods. CheckUser, UpdateUserPwd and GetServerTime return the
 * business-layer string unchanged; when that call throws, they start an asynchronous error log and
 * then rethrow, so the caller still sees the failure. GetUsersInfo differs: it builds a delimited
 * string from a DataTable and suppresses every exception.
 */
using Quanerel.Core;
using MireLio.BLL.Account;
using MireLio.Contract.IAccountService;
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
namespace MireLio.Realize.AccountService
{
    /// <summary>
    /// 会员账户方法实现
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class AccountWCFService : IAccountWCFService
    {
        #region 会员登录验证
        /// <summary>
        ///会员登录验证
        /// </summary>
        /// <returns>用户信息</returns>
        [WebInvoke(Method = "*", UriTemplate = "CheckUser")]
        public string CheckUser(string Id, string Password, string SerialId)
        {
            string retStr = "";
            try
            {
                // Id, password and serial id are passed as received; any validation happens inside
                // AccountServ.
                retStr = AccountServ.ListByUserId(Id, Password, SerialId);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex, 0d);
                throw ex;
            }
            return retStr;
        }

        #endregion

        #region 会员修改登录密码
        /// <summary>
        /// 会员修改登录密码
        /// </summary>
        /// <returns>返回结果(成功返回1，失败0)</returns>
        [WebInvoke(Method = "*", UriTemplate = "UpdateUserPwd")]
        public string UpdateUserPwd(string Id, string Password)
        {
            string retStr = "";
            try
            {
                // No check is made here on the new password; an empty or null value goes straight
                // to the business layer.
                retStr = AccountServ.UpdateUserPwd(Id, Password);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex, 0d);
                throw ex;
            }
            return retStr;
        }
        #endregion

        #region 获取服务器时间
        /// <summary>
        /// 获取服务器时间
        /// </summary>
        /// <returns>服务器时间</returns>
        [WebInvoke(Method = "*", UriTemplate = "GetServerTime")]
        public string GetServerTime()
        {
            string retStr = "";
            try
            {
                retStr = AccountServ.GetServerTime();
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex, 0d);
                throw ex;
            }
            return retStr;
        }
        #endregion

        #region 获取昵称 等级 有效期
        /// <summary>
        /// 获取昵称 等级 有效期
        /// </summary>
        /// <returns>用户信息</returns>
        [WebInvoke(Method = "*", UriTemplate = "GetUsersInfo")]
        public string GetUsersInfo(string Id)
        {
            string retStr = "";
            try
            {
                // An exception at any point is swallowed, so the caller gets whatever text was
                // built before the failure, possibly an empty string.
                System.Data.DataTable dt = AccountServ.GetUsersInfo(Id);
                // A null table leaves retStr empty, so "no data" and "error" look the same to the
                // caller.
                if (dt != null && dt.Rows != null)
                {
                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        // Each row becomes "Name,Title,ValidDate;". For example, two rows (A,B,X)
                        // and (C,D,Y) give "A,B,X;C,D,Y;".
                        retStr += BaseUtil.VarToStr(dr["Name"]) + "," + BaseUtil.VarToStr(dr["Title"])
                            + "," + BaseUtil.VarToStr(dr["ValidDate"]) + ";";
                    }
                }
            }
            catch
            {
            }
            return retStr;
        }
        #endregion
    }
}
