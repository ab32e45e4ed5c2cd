/*
 * Builds the payment service address from two stored settings and caches it, and also holds a code
 * check and a generic response envelope.
 */
using Quanerel.Core;
using VelleVel;
using JalnoVo;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace DorraVik
{
    /// <summary>
    /// 有赞收款
    /// </summary>
    public static class YouZanPayBLL
    {
        #region 接口地址

        static string yzServiceUrl;

        public static string YouZanServiceUrl
        {
            get
            {
                if (string.IsNullOrEmpty(yzServiceUrl))
                {
                    SysSettingBLL sysSetting = new SysSettingBLL();
                    // 20241025修改需求，使用客显端ip+端口
                    var ip = sysSetting.Load("kmmicro_ip");
                    var port = sysSetting.Load("kmmicro_port");
                    yzServiceUrl = ip.Value + ":" + port.Value;
                }
                return yzServiceUrl;
            }
        }
        public static bool selffetchcode(string code)
        {
            return true;
        }
        #endregion
        /// <summary>
        /// Envelope holding a status code, a message and a typed payload.
        /// </summary>
        public class ApiResponse<T>
        {
            public int Code { get; set; }
            public string Message { get; set; }
            public T Data { get; set; }
        }
    }
}
