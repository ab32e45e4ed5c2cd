/*
 * Exposes a few system settings as static members. Each property reads its setting through
 * SysSettingBiz for the current session user's organization on every get, and falls back to 0 or
 * an empty string when no setting is returned.
 */
using System;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;

namespace PelmeRa.Web.App_Start
{
    public class _SysSetting
    {

        #region 密码过期时间，单位天
        public static int PwdExpirationDays
        {
            get
            {
                int result = 0;
                // Sess.User has to be available, since its OrganNo selects which organization's
                // setting is read.
                SysSetting config = SysSettingBiz.Proxy.LoadByKey(Consts.System_Password_ExpirationDays, Sess.User.OrganNo);
                if (config != null && !string.IsNullOrEmpty(config.Value))
                {
                    result = BaseUtil.VarToInt(config.Value);
                }
                return result;
            }
        }
        #endregion

        #region 验证码
        /// <summary>
        /// Static field, so one value is held for the whole application domain rather than per
        /// session or user.
        /// </summary>
        public static string VerifyCodeStr = "";
        #endregion


        #region 获取当前软件版本多版本识别码
        public static string System_MultiVersion_Ident
        {
            get
            {
                String result = string.Empty;
                SysSetting config = SysSettingBiz.Proxy.LoadByKey(Consts.System_MultiVersion_Ident, Sess.User.OrganNo);
                if (config != null)
                {
                    result = config.Value;
                }
                return result;
            }
        }
        #endregion


        #region 获取当前软件版本多版本类型
        public static string System_MultiVersion_Type
        {
            get
            {
                String result = string.Empty;
                SysSetting config = SysSettingBiz.Proxy.LoadByKey(Consts.System_MultiVersion_Type, Sess.User.OrganNo);
                if (config != null)
                {
                    result = config.Value;
                }
                return result;
            }
        }
        #endregion



    }
}
