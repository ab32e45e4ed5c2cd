/*
 * Drives a price-computing scale through native functions exported by SensorDll_tsx4.dll, called
 * by platform invoke, and overrides the CalulateWeight members for init, open, read, tare, zero
 * and close. ScaleInit stores the baud rate and port name, and Open passes them to the library's
 * open function. isOpen guards Open and Close so that each makes its native call only in the
 * matching state. GetScaleReturnParams parses the comma-separated text the library returns into a
 * signed weight and a stability flag and returns them as strings in a dictionary. Results are
 * reported through the inherited Messages and Returns fields rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    /// <summary>
    /// 顶尖 AclasTsx4_CS
    /// </summary>
    public class AclasTsx4_CS : CalulateWeight
    {
        /// <summary>
        /// 顶尖-AclasTsx4_CS-计价秤
        /// </summary>
        public static string ScaleNameType = "顶尖-AclasTsx4_CS-计价秤*AclasTsx4_CS";

        /// <summary>
        /// Set directly from the native results: true after open_tsx4 returns true, false again
        /// after close_tsx4 returns true.
        /// </summary>
        public bool isOpen = false;

        #region SensorDll_tsx4.dll引用
        /// <summary>
        /// Each import uses stdcall, marshals strings as ANSI and binds by the export named in
        /// EntryPoint, so renaming the C# methods does not change the binding. A missing DLL or
        /// entry point makes the call throw, which the callers' catch blocks turn into Returns -1.
        /// </summary>
        [DllImport("SensorDll_tsx4.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "__Open")]
        public static extern bool open_tsx4(string pchar, int baudrate);

        [DllImport("SensorDll_tsx4.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "__Close")]
        public static extern bool close_tsx4();

        /// <summary>
        /// The native string result is marshalled into a managed string, which GetScaleReturnParams
        /// splits on commas.
        /// </summary>
        [DllImport("SensorDll_tsx4.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "__GetWeight")]
        public static extern string getweight_tsx4();
        //去皮
        [DllImport("SensorDll_tsx4.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "__Tare")]
        public static extern int tare_tsx4(string id);
        //置零
        [DllImport("SensorDll_tsx4.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "__Zero")]
        public static extern int zero_tsx4(string id);

        [DllImport("SensorDll_tsx4.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "__SetUnitValue")]
        public static extern int SetUnitValue_tsx4(int value, string id);
        #endregion

        /// <summary>
        /// 默认参数
        /// </summary>
        /// <returns></returns>
        new public static Dictionary<string, string> defaultArguments()
        {
            // A new dictionary is built on every call. Its key order differs from the positions
            // ScaleInit reads.
            return new Dictionary<string, string>
            {
                { "WeighPort", "COM1" },
                { "BaudRate", "9600" },
                { "DataLength", "8" },
                { "StopLength", "1" },
                { "OddEven", "0" }
            };
        }

        /// <summary>
        /// UI控件
        /// </summary>
        /// <param name="ControlParams"></param>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Dictionary.Add throws ArgumentException on an existing key, so the caller must pass
            // a dictionary that has none of these keys.
            ControlParams.Add("PanelWeightState", "false");//是否显示秤显示面板
            ControlParams.Add("PanelWeightData", "true");//是否解析秤重数据
            ControlParams.Add("PanelWeightButton", "true");//是否显示调零和去皮按钮面板
            ControlParams.Add("lblWeightState", "false");//是否显示秤重状态标签
            ControlParams.Add("plStable", "false");//是否显示称重稳定标志
            ControlParams.Add("lblStable", "false");//是否显示称重稳定标志文本
            ControlParams.Add("plZero", "false");//是否显示称重归零
            ControlParams.Add("lblZero", "false");//是否显示称重归零文本
            ControlParams.Add("plSuttle", "false");//是否显示净重标志
            ControlParams.Add("lblSuttle", "false");//是否显示净重文本
            ControlParams.Add("lblScaleWeight", "true");//是否显示秤重标签
            ControlParams.Add("lblNumScaleWeight", "true");//是否显示秤重数值
            ControlParams.Add("lblTareWeight", "false");//是否显示皮重标签
            ControlParams.Add("lblNumTareWeight", "false");//是否显示皮重数值
            ControlParams.Add("btnRefWeight", "false");//是否显示刷新按钮
            ControlParams.Add("SendZero", "false");//是否显示调零按钮
            ControlParams.Add("SendTare", "false");//是否显示去皮按钮
            ControlParams.Add("CleanTare", "false");//是否显示清除皮重按钮
            ControlParams.Add("Interval", "300");//刷新时间，单位：ms
        }

        /// <summary>
        /// 初始化方法
        /// </summary>
        /// <param name="comParams"></param>
        public override void ScaleInit(string[] comParams)
        {
            Messages = "";
            Returns = 1;
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("AclasTsx4_CS的ScaleInit：", "初始参数为空");
                Messages = "AclasTsx4_CS的ScaleInit：初始参数为空";
                Returns = -1;
            }
            try
            {
                // Fixed positions: 0 is the baud rate, 1 the data bits and 2 the port name. For
                // {"9600","8","COM1","1","0"}, a later Open calls open_tsx4("COM1", 9600).
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                // An array with fewer than five elements throws IndexOutOfRangeException here or
                // above, and the catch below turns it into Returns -1.
                Convert.ToString(comParams[3].ToString());
                Convert.ToString(comParams[4].ToString());
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("AclasTsx4_CS", "ScaleInit: " + ex.ToString());
                Messages = "AclasTsx4_CS的ScaleInit：" + ex.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// 打开串口方法
        /// </summary>
        public override void Open()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // When already open, no native call is made and the method returns success with an
                // empty Messages.
                if (!isOpen)
                {
                    // PortName and BaudRate are the values stored by ScaleInit, so ScaleInit must
                    // run first for the configured port to be used.
                    isOpen = open_tsx4(PortName, BaudRate);
                    Km_ScaleLog.WriteLog("AclasTsx4_CS", "请求打开端口状态：" + PortName + BaudRate);
                    if (!isOpen)
                    {
                        Messages = "AclasTsx4_CS请求打开端口失败：" + PortName + BaudRate;
                        Returns = -1;
                    }
                    else
                    {
                        Messages = "AclasTsx4_CS请求打开端口成功：" + PortName + BaudRate;
                        Returns = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("AclasTsx4_CS", "请求打开端口状态异常：" + isOpen + ex.Message);
                Messages = "AclasTsx4_CS请求打开端口状态异常：" + isOpen + ex.Message;
                Returns = -1;
            }
        }

        /// <summary>
        /// 关闭串口方法
        /// </summary>
        public override void Close()
        {
            Messages = "";
            Returns = 1;

            Km_ScaleLog.WriteLog("AclasTsx4_CS", "CloseBegin");
            try
            {
                // When the device is not open, only the begin and end log lines are written.
                if (isOpen)
                {
                    // isOpen is cleared when close_tsx4 reports success, so a later Open reopens
                    // the port.
                    isOpen = !close_tsx4();
                    Km_ScaleLog.WriteLog("AclasTsx4_CS", "Close关闭成功");
                    Messages = "AclasTsx4_CS请求关闭端口成功";
                    Returns = 1;
                }

            }
            catch (Exception ex)
            {
                // MessageOut accumulates with +=, while Messages is replaced.
                MessageOut += "\n请求关闭端口过程出错。\n错误原因：" + ex.Message;
                Km_ScaleLog.WriteLog("AclasTsx4_CS", "请求关闭端口异常" + ex.Message);
                Messages = "AclasTsx4_CS请求关闭端口异常：" + ex.Message;
                Returns = -1;
            }
            Km_ScaleLog.WriteLog("AclasTsx4_CS", "CloseEnd");
        }

        /// <summary>
        /// 取秤重默认方法
        /// </summary>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            Messages = "";
            Returns = 1;

            decimal TareWeight;
            TareWeight = 0;
            // Weight starts at -1 and changes only when a reading parses, which the check after
            // the try relies on. Only Weight and IsStable come from the reading, so TareWeight and
            // the other flags are always returned as 0 and False.
            decimal Weight = -1;
            Boolean IsStable = false;
            Boolean IsZero = false;
            Boolean IsSuttle = false;
            Boolean IsOverLoad = false;
            Boolean IsBelowLoad = false;
            string rs = string.Empty;
            string Message;

            dictParams = new Dictionary<string, string>();
            try
            {
                //秤重量
                rs = getweight_tsx4();
                // The text must hold at least three comma-separated fields: field 0 is the
                // stability mark, field 1 the sign and field 2 the number. For "S,-,0.350", Weight
                // becomes -0.350 and IsStable true.
                string[] rslist = rs.Split(',');
                if (rs.ToString() != "" && rs != null)
                {
                    // Only an exact "-" negates the value; any other sign field leaves it
                    // positive.
                    if (rslist[1] == "-")
                    {
                        Weight = 0 - Convert.ToDecimal(rslist[2]);
                    }
                    else
                    {
                        Weight = Convert.ToDecimal(rslist[2]);
                    }
                    // Any first field other than exactly "S" gives IsStable false.
                    IsStable = rslist[0] == "S" ? true : false;
                }
            }
            catch (Exception ex)
            {
                // Too few fields or a non-numeric number lands here. The raw text is logged, and
                // Weight stays -1.
                Km_ScaleLog.WriteLog("AclasTsx4_CS", "GetWeightFromScale的GetWeight方法，电子秤称重：" + rs + ex.Message);
            }

            //判断并取得重量 直接取值不好做判断，只有去读稳定状态和获得的值
            if (Weight != -1)
            {
                // A good reading clears MessageOut, so earlier error text does not reach
                // ErrorMessage.
                MessageOut = string.Empty;
            }
            else
            {
                Message = "\n请求获取称重商品重量过程出错，请检查串口连接是否正确或电子秤类型选择正确。";
                MessageOut += Message;
                Messages = "AclasTsx4_CS请求获取称重商品重量过程出错，请检查串口连接是否正确或电子秤类型选择正确。";
                Returns = -1;
            }

            // The same eight keys are always added. After a failed read, Weight shows "-1" and
            // ErrorMessage holds the accumulated MessageOut.
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", Weight.ToString());
            dictParams.Add("TareWeight", TareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
            Messages = "";
            Returns = 1;
        }

        /// <summary>
        /// 去皮函数
        /// </summary>
        public override void SendTare(string rbuf)
        {
            Messages = "";
            Returns = 1;
            try
            {
                // The int that tare_tsx4 returns does not affect Returns. Only an exception, such
                // as a missing DLL, sets -1.
                tare_tsx4("1234");
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Messages = "AclasTsx4_CS去皮异常:" + ex.Message.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// 清零函数
        /// </summary>
        public override void SendZero()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // As with tare, the int result is ignored and only an exception sets Returns to
                // -1. The same fixed id string is passed here.
                zero_tsx4("1234");
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Messages = "AclasTsx4_CS清零异常:" + ex.Message.ToString();
                Returns = -1;
            }
        }
    }
}
