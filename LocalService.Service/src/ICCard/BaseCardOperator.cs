/*
 * Provides the shared base for card reader operators. The constructor loads a vendor library from
 * the folder of the executing assembly, and subclasses reach that library's exports through Invoke
 * until UnLoadDll releases it. Callers construct a subclass, fill in the public settings IsBeep,
 * Port, CardArea and CardPassword, and then call one of the abstract operations Read, Write,
 * Sendout or Clear. HexToStr and StrToHex convert between card text and hex digit strings using
 * the default code page.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using log4net;

namespace LocalService.Service.ICCard
{
    /// <summary>
    /// 基础卡操作类
    /// </summary>
    abstract public class BaseCardOperator
    {
        private ILog log = LogManager.GetLogger(typeof(BaseCardOperator));

        /// <summary>
        /// Holds the single loaded vendor library. It is loaded only in the constructor and
        /// released only through UnLoadDll.
        /// </summary>
        private DLD dl = new DLD();
        private string dllName = "";

        /// <summary>
        /// 是否蜂鸣
        /// </summary>
        public bool IsBeep { get; set; }

        /// <summary>
        /// 串口
        /// </summary>
        public string Port;

        /// <summary>
        /// 区域
        /// </summary>
        public int CardArea;

        /// <summary>
        /// 密码
        /// </summary>
        public string CardPassword;


        /// <summary>
        /// 初始化操作对象
        /// </summary>
        /// <param name="DLLName"></param>
        public BaseCardOperator(String DLLName)
        {
            // The library path is built from the assembly's own folder, not the working directory.
            // A missing file throws here, before anything is loaded.
            string libPath = Path.Combine(GetCurDirectory(), DLLName);

            if (File.Exists(libPath))
                dl.LoadDll(libPath);
            else
                throw new Exception("找不到文件："+ libPath);
        }

        /// <summary>
        /// 16进制转字符串
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        protected string HexToStr(string hexString)
        {
            String str = "";
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
            {
                // Each hex pair becomes one byte; the bytes are decoded together with the default code page.
                int ii = Convert.ToInt32(hexString.Substring(i*2, 2), 16);
                returnBytes[i] = (byte)ii;
            }
            str = Encoding.Default.GetString(returnBytes);
            // The decoded text is cut at the first NUL, so zero padding from the card is dropped.
            // For example, "4142003F" decodes to "AB".
            int _index = str.IndexOf('\0');
            if (_index >= 0)
            {
                str = str.Substring(0, str.IndexOf('\0'));
            }
            return str;

        }

        /// <summary>
        /// 字符串转16进编码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        protected string StrToHex(string str)
        {
            string hex = "";
            // An empty string yields 32 zero digits, which is 16 zero bytes.
            if (str == "")
                return "00000000000000000000000000000000";
            byte[] bytes = System.Text.Encoding.Default.GetBytes(str);
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each byte produces two digits, e.g. 0x05 becomes "05".
                hex += bytes[i].ToString("X2");
            }

            // Short results are right-padded with '0' up to 32 digits. For example, "AB" becomes
            // "4142" followed by 28 zeros. Longer input is not cut.
            for (int i = hex.Length; i < 32; i++)
                hex += "0";

            return hex;
        }

        /// <summary>
        /// Returns 1 if any character falls outside the character range '0' to 'f', otherwise 2 if
        /// the length is not 6, otherwise 0. For example, "a1b2c3" gives 0 and "a1b2" gives 2.
        /// </summary>
        protected int StringHex(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] < '0' || str[i] > 'f')
                {
                    return 1;
                }
            }
            if (str.Length != 6)
            {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Looks up the export named fun in the loaded library as a delegate of type t. Subclasses
        /// cast the result with as and treat null as a missing export.
        /// </summary>
        protected Delegate Invoke(string fun, Type t)
        {
            return dl.Invoke(fun, t);
        }

        /// <summary>
        /// Releases the library held by dl. The constructor is the only place that loads one.
        /// </summary>
        protected void UnLoadDll()
        {
            dl.UnLoadDll();
            log.Info($"关闭释放dll");
        }

        /// <summary>
        /// CodeBase is a file URI, so it is turned into a local path with Uri.LocalPath before the
        /// directory name is taken.
        /// </summary>
        public static string GetCurDirectory()
        {
            var codeBase = Assembly.GetExecutingAssembly().CodeBase;
            codeBase = new Uri(codeBase).LocalPath;
            return Path.GetDirectoryName(codeBase);//返回当前程序集的路径 
        }

        /// <summary>
        /// Read fills the three ref strings and reports success as a bool. Write and Sendout take
        /// the three strings to store.
        /// </summary>
        public abstract bool Read(ref string cardStr1, ref string cardStr2, ref string cardStr3);
        public abstract bool Write(string cardStr1, string cardStr2, string cardStr3);
        public abstract bool Sendout(string cardStr1, string cardStr2, string cardStr3);

        public abstract bool Clear();
    }
}
