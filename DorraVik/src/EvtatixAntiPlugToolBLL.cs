/*
 * Checks two native payment files before payment work starts, and stops at the first step that
 * fails. First it hashes km_enc.dll and compares the result with a stored MD5 value. Then it
 * encrypts the minimum version string and passes it to EVTATIXPayControl.dll. It decrypts the
 * version that comes back and compares the two as System.Version values. AntiPlug reports only a
 * bool and puts a user-facing message in errmsg. GetDocmentDirectory returns the folder of the
 * running assembly.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using JalnoVo;
using MiraRen;
using Newtonsoft.Json;
using VelleVel;
using Newtonsoft.Json.Linq;
using System.ServiceModel.Configuration;
using Quanerel.Core;
using System.Runtime.Remoting.Lifetime;

namespace DorraVik
{
    /// <summary>
    /// Gate run before the payment service is used: km_enc.dll must match a fixed MD5 and
    /// EVTATIXPayControl.dll must report at least the minimum version.
    /// </summary>
    public class EvtatixAntiPlugToolBLL
    {
        /// <summary>
        /// Native export that reads an ANSI string and writes its reply into a buffer the caller
        /// owns, of nSize bytes. GetEvtatixCtrlVersion treats a return of 0 as success.
        /// </summary>
        [DllImport("EVTATIXPayControl.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetEvtatixCtrlVersion_e([In] string strIn, [In] Int32 nSize, [Out] IntPtr szOut);
           
        /// <summary>
        /// The comparison ignores case, so an upper-case hex hash from GetMD5HashFromFile still
        /// matches.
        /// </summary>
        private static readonly string km_endMd5 = "e1407c6ae215fefab80759a82ece77a9";
        /// <summary>
        /// Used twice: as the plaintext that is encrypted and sent to the native call, and as the
        /// floor for the version check. It must stay parseable by Version.Parse, which throws on
        /// bad text.
        /// </summary>
        private static readonly string evtatixMinVersion = "2.6.7.14";

        /// <summary>
        /// 校验km_enc.dll及XDDPayControl的版本
        /// </summary>
        /// <param name="km_encfile"></param>
        /// <param name="errmsg"></param>
        /// <returns></returns>
        public static bool AntiPlug(string km_encfile, ref string errmsg)
        {
            string md5_2 = CommonUtilBll.GetMD5HashFromFile(km_encfile);
            if (!md5_2.Equals(km_endMd5, StringComparison.CurrentCultureIgnoreCase))
            {
                errmsg = "km_enc.dll被修改，系统无法运行！！！";
                return false;
            }

            // An empty result means the encryption helper failed, so the native call is never
            // reached.
            string evtatixMinEncString = EvtatixPayBLL.GetEncString3(evtatixMinVersion);

            if (string.IsNullOrEmpty(evtatixMinEncString))
            {
                errmsg = "km_enc.dll加密错误，导致系统无法运行1！！！";
                return false;
            }

            // An empty result covers both a nonzero native code and an exception, and the message
            // reports either one as an outdated file.
            string encString = GetEvtatixCtrlVersion(evtatixMinEncString);

            if (string.IsNullOrEmpty(encString))
            {
                errmsg = string.Format("享钱文件XddPayControl版本过低，请更新到【{0}】以上的版本！", evtatixMinVersion);
                return false;
            }

            string version = EvtatixPayBLL.GetDecString2(encString);

            if (string.IsNullOrEmpty(version))
            {
                errmsg = "km_enc.dll无法解密XDDPayControl的版本号，导致系统无法运行！";
                return false;
            }

            var evtatixMinVersionValue = Version.Parse(evtatixMinVersion);

            var versionValue = Version.Parse(version);

            if (versionValue < evtatixMinVersionValue)
            {
                errmsg = string.Format("享钱文件XddPayControl版本【{0}】过低，请更新到【{1}】以上的版本！", version, evtatixMinVersion);
                return false;
            }

            return true;
        }

        private static string GetEvtatixCtrlVersion(string encstring)
        {
            try
            {
                // Reserves 128 unmanaged bytes. The same 128 is passed as the size so the native
                // side knows how much it may write.
                IntPtr version = Marshal.AllocHGlobal(128);
                long i = GetEvtatixCtrlVersion_e(encstring, 128, version);
                // Any nonzero code falls through to the empty-string return below.
                if (i == 0)
                {
                    // Reads ANSI text up to the first NUL byte in the buffer.
                    string temp = Marshal.PtrToStringAnsi(version);
                    return temp;
                }
            }
            catch (Exception e)
            {
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取程序所在目录
        /// </summary>
        /// <returns></returns>
        public static string GetDocmentDirectory()
        {
            string temp = Assembly.GetExecutingAssembly().CodeBase;     //declare string  
            temp = temp.Substring(8, temp.Length - 8);          //delete the front  
            return Path.GetDirectoryName(temp) + @"\";       //return with back \
        }
    }
}
