using System;
using MiraRen;
using JalnoVo;
using Quanerel.Core;

namespace DorraVik
{
    /// <summary>
    /// 享钱类
    /// </summary>
    public  class MD5BLL
    {

        /// <summary>
        /// 享钱MD5加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static  string MD5_Encrypt(string str)
        {

            // An empty string is returned when the native MD5 call throws, and callers must treat
            // it as a failure.
            string Md5ResultStr = "";
            try
            {
                Md5ResultStr = MD5API.MD5_Encrypt(str);
            }
            catch (Exception ex)
            {
                // The exception message is written to the log; the input text is not.
                InterfaceLog.AddEventRec("初始化[assistant]", "MD5加密："+ex.Message, false, "享钱支付");

            }
            return Md5ResultStr;

        }
    }
}
