/*
 * Drives a scale through stdcall ANSI P/Invoke calls into ZQEBSDK.dll. Open connects with the
 * upper-cased PortName and BaudRate and stores the result in the inherited IsOpened flag; Open and
 * Close both check this flag, so connect and disconnect each run once per state change.
 * GetScaleReturnParams calls GetWeight with a 32-byte buffer, maps its return code to a status
 * message and, for codes 0 to 2, parses the buffer text as the weight. It then fills the string
 * dictionary and WeightOut. SendZero, SendTare and CleanTare call SetZero or SetNetWeight and log
 * a false return or an exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace ZenveVia
{
    /// <summary>
    /// 中崎 PC秤-U01
    /// </summary>
    public class ZhongQi_U01 : CalulateWeight
    {
        [DllImport("ZQEBSDK.dll", EntryPoint = "Connect",
            CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern Boolean Connect(string strPort, int baudrate);

        [DllImport("ZQEBSDK.dll", EntryPoint = "Disconnect",
             CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern Boolean Disconnect();

        [DllImport("ZQEBSDK.dll", EntryPoint = "SetNetWeight",
             CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern Boolean SetNetWeight();

        [DllImport("ZQEBSDK.dll", EntryPoint = "SetZero",
             CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern Boolean SetZero();

        //第一个变量：需要true或者false。在连接之前，必须将bIsAuto设置为true，如果为false，返回结果始终为失败。
        //第二个变量：取重数据。取重数据一律在“混合收计显示屏”上显示的重量，而不是从串口读取的重量
        [DllImport("ZQEBSDK.dll", EntryPoint = "GetWeight",
            CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetWeight(Boolean bIsAuto, byte[] pstrWeight);

        /// <summary>
        /// Holds the code from the most recent GetWeight call made by GetScaleReturnParams: 0
        /// success, -1 to -3 port, read or data errors, 1 unstable, 2 overflow.
        /// </summary>
        public int returnValues = 0;

        public static string ScaleTip = "1、端口默认为COM2，可根据情况自行选择\r\n" +
                                        "                                            2、波特率：9600\r\n" +
                                        "                                            3、数据位：8位\r\n" +
                                        "                                            4、停止位：1个\r\n" +
                                        "                                            5、奇偶校验：无\r\n" +
                                        "                                            6、打印选选择驱动打印。";

        /// <summary>
        /// The text after '*' is this class's name.
        /// </summary>
        public static string ScaleNameType = "中崎-PC秤-U01*ZhongQi_U01";

        public ZhongQi_U01()
        {

        }
        /// <summary>
        /// Defaults match ScaleTip: COM2, 9600 baud, 8 data bits, 1 stop bit, OddEven "0".
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> arguments = new Dictionary<string, string>();
            arguments.Add("WeighPort", "COM2");
            arguments.Add("BaudRate", "9600");
            arguments.Add("DataLength", "8");
            arguments.Add("StopLength", "1");
            arguments.Add("OddEven", "0");
            return arguments;
        }
        /// <summary>
        /// 控制放在panel里面的秤的控件的是否可见
        /// </summary>
        /// <param name="ControlParams"></param>
        public override void UIControl(Dictionary<string, string> ControlParams)         
        {
            // The stable, zero and net lights are all shown, though GetScaleReturnParams only ever
            // sets stable and zero; the tare labels stay hidden. Keys go in with Add, so a key
            // already present throws.
            ControlParams.Add("PanelWeightState", "true");     //秤数据的panel的状态
            ControlParams.Add("PanelWeightData", "true");      //秤数据的panel的状态
            ControlParams.Add("PanelWeightButton", "true");    //秤数据的panel的状态

            ControlParams.Add("lblWeightState", "true");        //秤的重量状态的总的label,
            ControlParams.Add("plStable", "true");             //秤重量状态的判断稳定的灯
            ControlParams.Add("lblStable", "true");             //秤重量状态的判断稳定的灯的label具体文字信息
            ControlParams.Add("plZero", "true");                //秤重量状态的判断 0 的灯
            ControlParams.Add("lblZero", "true");               //秤重量状态的判断 0 的灯的label具体文字信息
            ControlParams.Add("plSuttle", "true");              //秤的重量状态的判断 净重量 的灯
            ControlParams.Add("lblSuttle", "true");             //秤的重量状态的判断 净重量 的灯的label具体文字信息

            ControlParams.Add("lblScaleWeight", "true");       //重量label
            ControlParams.Add("lblNumScaleWeight", "true");    //秤的读数重量 的label
            ControlParams.Add("lblTareWeight", "false");        //秤的皮重 的label
            ControlParams.Add("lblNumTareWeight", "false");     //秤的皮重显示的label，需要在textboc里面加参数，用于显示皮重， 

            ControlParams.Add("btnRefWeight", "false");         //取重的button显示
            ControlParams.Add("SendZero", "true");              //清零的btn
            ControlParams.Add("SendTare", "true");              //去皮的btn
            ControlParams.Add("CleanTare", "false");            //清除皮重的btn

            ControlParams.Add("Interval", "100");               //定时的时间间隔
        }
        /// <summary>
        /// 端口打开 
        /// </summary>
        public override void Open()
        {
            try
            {
                if (IsOpened == false)
                {
                    // Upper-casing means "com2" reaches Connect as "COM2".
                    string port = this.PortName.ToUpper();
                    Boolean retB = Connect(port, this.BaudRate);
                    this.IsOpened = retB;
                    //返回true一定要返回true；不能用其他任何方法判断端口是否打开；
                    Log.WriteLog("\n请求打开端口：" + retB.ToString(), "");
                }
            }
            catch (Exception em)
            {
                Log.WriteLog("\n请求打开端口过程出错。\n错误原因：" + em.Message, "");
            }
        }
        /// <summary>
        /// 端口关闭 
        /// </summary>
        public override void Close()
        {
            try
            {
                if (IsOpened == true)
                {
                    // Disconnect's return value is ignored. IsOpened is cleared only if Disconnect
                    // does not throw.
                    Disconnect();
                    IsOpened = false;
                }
            }
            catch (Exception em)
            {
                Log.WriteLog("\n请求关闭端口过程出错。\n错误原因：" + em.Message, "");
            }
        }

        /// <summary>
        /// 清零功能函数
        /// </summary>
        public override void SendZero()
        {
            // A false return and an exception are both only logged; the caller gets no result
            // either way.
            Boolean ret = false;
            try
            {
                ret = SetZero();
                if (ret == false)
                {
                    Log.WriteLog("ZhongQi_U01", "SendZero 返回清零状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("ZhongQi_U01", "SendZero ：" + ex.ToString());
            }
        }

        /// <summary>
        /// 去皮功能函数
        /// </summary>
        /// <param name="rbuf"></param>
        public override void SendTare(string rbuf)
        {
            Boolean ret = false;
            try
            {
                ret = SetNetWeight();
                if (ret == false)
                {
                    Log.WriteLog("ZhongQi_U01", "SendTare 返回去皮状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("ZhongQi_U01", "SendTare ：" + ex.ToString());
            }
        }
        /// <summary>
        /// Calls the same SetNetWeight as SendTare; only the log text differs.
        /// </summary>
        public override void CleanTare(string rbuf)
        {
            Boolean ret = false;
            try
            {
                ret = SetNetWeight();
                if (ret == false)
                {
                    Log.WriteLog("ZhongQi_U01", "CleanTare 返回清皮状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("ZhongQi_U01", "CleanTare ：" + ex.ToString());
            }
        }

        /// <summary>
        /// 从秤上取的数据，返回到字典里面，键 值：
        /// 键 值：
        ///     IsStable            重量值稳定
        ///     IsZero              重量值为零 0:为零、1:开关称时:不为零
        ///     IsSuttle            重量值是否为净重
        ///     IsOverLoad          是否超载
        ///     IsBelowLoad         是否低于量程
        ///     Weight              重
        ///     TareWeight          皮重
        ///     ErrorMessage        异常信息
        /// </summary>
        /// <param name="dictParams"></param>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // These are locals, so each call starts at zero and false. IsSuttle, IsOverLoad,
            // IsBelowLoad and tareWeight are never changed, so TareWeight always reports "0.000".
            decimal tareWeight = 0;
            decimal weight = 0;
            Boolean IsStable = false;
            Boolean IsZero = false;
            Boolean IsSuttle = false;
            Boolean IsOverLoad = false;
            Boolean IsBelowLoad = false;
            string myerrorMessage = string.Empty;

            dictParams = new Dictionary<string, string>();
            // A new zeroed buffer on each call, which GetWeight fills through its second
            // parameter.
            byte[] result = new byte[32];
            string errorMessage = string.Empty;
            // 1.调用函数取重量。参数1：称的状态；参数2：取出的重量数据，参数2是个关键，传进函数里面，相当于返回值
            try
            {
                // 返回值 0：成功；-1：失败.端口错误；-2：失败.数据读取错误；-3：失败.数据错误；1：失败.重量不稳定；2：失败。重量溢出。
                returnValues = GetWeight(true, result);

                string res = string.Empty;
                if (result != null && result.Length > 9)
                {
                    // Codes -1 to -3 only set a message and leave weight at 0. Codes 0, 1 and 2
                    // all parse the buffer. Any other code gets the generic failure text.
                    switch (returnValues)
                    {
                        case -1:
                            errorMessage = "失败：端口错误";
                            break;
                        case -2:
                            errorMessage = "失败：数据读取错误";
                            break;
                        case -3:
                            errorMessage = "失败：数据错误";
                            break;
                        case 0:
                        case 1:
                        case 2:
                            res = Encoding.Default.GetString(result);
                            //3.解析返回结果。解析返回的数据中的内容，重点在去除杂质字符上面
                            if (!string.IsNullOrEmpty(res))
                            {
                                // "kg" is removed before conversion, which uses the current
                                // culture. For example, "1.250kg" gives 1.250 with IsZero false,
                                // and "0.000kg" gives 0 with IsZero true.
                                if (res.Contains("kg"))
                                {
                                    weight = Convert.ToDecimal(res.Replace("kg", "").Trim());
                                }
                                else
                                {
                                    weight = Convert.ToDecimal(res.Trim());
                                }
                                if (weight == 0m)
                                {
                                    IsZero = true;
                                }
                                else
                                {
                                    IsZero = false;
                                }
                            }
                            if (returnValues == 0)
                            {
                                IsStable = true;
                                errorMessage = "成功";
                            }

                            if (returnValues == 1)
                            {
                                // Code 1 means unstable, so IsStable is set to false here; callers
                                // that rely on IsStable get true only for 0.
                                IsStable = false;
                                errorMessage = "失败：重量不稳定";
                            }
                            // Overflow still reports the weight parsed above, with IsStable false.
                            if (returnValues == 2)
                            {
                                IsStable = false;
                                errorMessage = "失败：重量溢出";
                            }
                            break;
                        default:
                            errorMessage = "失败";
                            break;
                    }
                    // errorMessage reaches only this log line; the dictionary's ErrorMessage entry
                    // comes from MessageOut.
                    Log.WriteLog("ZhongQi_U01返回结果：" + errorMessage + ";" + res);
                }
            }
            catch (Exception ex)
            {
                // On an exception, weight stays 0 unless its conversion had already succeeded, and
                // the flags keep what was set before the throw. The log shows the buffer decoded
                // without its last byte.
                errorMessage = "异常:" + ex.Message.ToString();

                string str = "GetWeightFromScale 返回取重完整数据：" + errorMessage + Encoding.Default.GetString(result, 0, result.Length - 1);
                Log.WriteLog("ZhongQi_U01", str);
            }


            //--------------------------------------------------------------------------
            this.WeightOut = weight;

            // WeightOut was set just above to the same weight. Weight and TareWeight use "f3",
            // three decimals in the current culture, so 1.25 becomes "1.250".
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", weight.ToString("f3"));
            dictParams.Add("TareWeight", tareWeight.ToString("f3"));
            dictParams.Add("ErrorMessage", this.MessageOut);
        }

    }
}
