/*
 * Resets the upload-server-info flag in the local licence record to "0".
 */
using PelmeRa.Bll.LocalAuth;

namespace PelmeRa.Web.Classes.Auth.GlobalAuthAsset
{
    /// <summary>
    /// 授权代理
    /// </summary>
    public static class AuthAgent
    {
        /// <summary>
        /// 数据库服务器环境与授权相符时，上传服务器信息标志复位为"0"，以便环境再变时重新上传（AuthUtil.UpLoadCustSrvInfo）
        /// </summary>
        public static void UpdateUploadFlag()
        {
            // Sql.GetUpdateSysLocalAuthFormatString throws NotSupportedException, so
            // UpdateSysLocalAuth is never reached and the record stays unchanged.
            SysLocalSoftAuthBiz.Proxy.UpdateSysLocalAuth(Sql.GetUpdateSysLocalAuthFormatString("Local_UploadServiceInfo", "L_USI", "0"));
        }
    }
}
