using System.Data;
using PelmeRa.Bll.LocalAuth;
using TellaVan.Model;
using ZalvoRa.Core;

namespace PelmeRa.Web.Classes.Auth
{
    /// <summary>
    /// 本地授权记录（SysLocalSoftAuth）的读取：登录日期、最近联网验证日期、联网验证失败次数、上传服务器信息标志。
    /// The values are kept enciphered by the licence scheme (Value with EncryKey/EncryIndex) and
    /// are read only through TellaVan.Model.DecryUtil, which holds no cipher in this build.
    /// </summary>
    public class LocalAuthUtil
    {
        public string GetLoginDate()
        {
            return GetLocalAuthValue("Local_LoginDate");
        }

        public string GetLocalOnlineValidationDate()
        {
            return GetLocalAuthValue("Local_OnlineValidationDate");
        }

        public string GetLocalOnlineValidationNotSucceedNum()
        {
            return GetLocalAuthValue("Local_OnlineValidationFailNum");
        }

        public string GetUploadServiceInfoFlag()
        {
            return GetLocalAuthValue("Local_UploadServiceInfo");
        }

        /// <summary>
        /// 按名称取一项本地授权值；没有该项时为空
        /// </summary>
        private string GetLocalAuthValue(string name)
        {
            DataTable table = SysLocalSoftAuthBiz.Proxy.GetSysLocalAuth();
            foreach (DataRow row in table.Rows)
            {
                if (BaseUtil.VarToStr(row["Name"]).Trim() == name)
                {
                    return DecryUtil.DecryString(BaseUtil.VarToStr(row["Value"]), BaseUtil.VarToStr(row["EncryKey"]), BaseUtil.VarToInt(row["EncryIndex"]));
                }
            }
            return "";
        }
    }
}
