/*
 * Drives a scale through the native ScalesSDK.dll, whose exported functions are declared here as
 * stdcall with ANSI strings. ScaleInit stores the baud rate, data bits and port name in inherited
 * members. Open then passes only the port name to OPO_Open, and the isOpen flag ensures that Open
 * and Close each act only when the state changes. GetScaleReturnParams asks the library for one
 * comma-separated text line and reads the weight, tare, stable and zero values from fixed field
 * positions. ScaleInit, Open, Close, GetScaleReturnParams, SendTare and SendZero catch their own
 * exceptions and report through the inherited Messages and Returns, with 1 for success and -1 for
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Timers;
using System.Text;
using System.Runtime.InteropServices;
using Km_CalculateWeightScale;


namespace Km_CalculateWeightScale.Km_ScaleAll
{
     /// <summary>
    /// 壹佳一C-P1
    /// </summary>
    public class OnePlusOne_CP1 : CalulateWeight
    {
        /// <summary>
        /// 电子秤名称(唯一值)
        /// </summary>
        public static string ScaleNameType = "壹佳一C-P1*OnePlusOne_CP1";

        /// <summary>
        /// Every import below loads this library by name when it is first called, so the DLL must
        /// be on the process's native search path by then.
        /// </summary>
        private const string dllname = "ScalesSDK.dll";
        public static OnCallBack OnOPOModule = null;


        /// <summary>
        /// Registers an OnCallBack delegate with the library as a stdcall function pointer. The
        /// delegate must stay referenced from managed code, for example in OnOPOModule, for as long
        /// as the library may call it.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "OPO_SetModuleCallBack", CallingConvention = CallingConvention.StdCall)]
        public static extern int OPO_SetModuleCallBack(OnCallBack OnOPOMoudle);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "OPO_SetAutoMode", CallingConvention = CallingConvention.StdCall)]
        public static extern int OPO_SetAutoMode();


        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "OPO_Open", CallingConvention = CallingConvention.StdCall)]
        public static extern int OPO_Open(string sConnect);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "OPO_Close", CallingConvention = CallingConvention.StdCall)]
        public static extern int OPO_Close();
        /// <summary>
        /// The library writes the reading into the caller's StringBuilder, and the builder's
        /// capacity sets the size of the buffer the native side sees.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "OPO_GetResult", CallingConvention = CallingConvention.StdCall)]
        public static extern int OPO_GetResult(StringBuilder sWeight);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "OPO_AngleGetResult", CallingConvention = CallingConvention.StdCall)]
        public static extern int OPO_AngleGetResult(StringBuilder sWeight);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "OPO_SendFre", CallingConvention = CallingConvention.StdCall)]
        public static extern int OPO_SendFre(int Value);


        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "OPO_Zero", CallingConvention = CallingConvention.StdCall)]
        public static extern int OPO_Zero();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "OPO_Tare", CallingConvention = CallingConvention.StdCall)]
        public static extern int OPO_Tare();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "OPO_PreTare", CallingConvention = CallingConvention.StdCall)]
        public static extern int OPO_PreTare(int Value);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "OPO_SetUnit", CallingConvention = CallingConvention.StdCall)]
        public static extern int OPO_SetUnit(int Value);
        /// <summary>
        /// User-facing setup hint; the port and baud rate it names match defaultArguments.
        /// </summary>
        public static string ScaleTip = "1、端口默认为COM2，可根据情况自行选择\r\n2、波特率：115200\r\n3、其他设置无要求";




        /// <summary>
        /// Records whether OPO_Open succeeded on this instance. Open and Close check only this flag
        /// and never the device, so it has to stay in step with the library calls.
        /// </summary>
        public bool isOpen = false;

        /// <summary>
        /// 默认参数   
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> defaultArguments()
        {
            // A new dictionary is built on each call, so a caller can change it without affecting
            // later calls; all values are strings.
            return new Dictionary<string, string>
            {
                {"WeighPort","COM2"},{"BaudRate","115200"},{"DataLength", "7"},{"StopLength","0"},{"OddEven","0" }
            };
        }


        /// <summary>
        /// Signature the native callback has to match: the result text and its length as an int.
        /// </summary>
        public delegate void OnCallBack(string sResult, int sResultLength);


        /// <summary>
        /// 计价秤页面UI控制
        /// </summary>
        /// <param name="ControlParams"></param>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Each screen element gets a "true" or "false" string. Dictionary.Add throws
            // ArgumentException if a key is already present, so the caller must pass a dictionary
            // without these keys. Here the state panel and status lights are hidden, while the
            // weight, zero and tare controls are shown.
            ControlParams.Add("PanelWeightState", "false");
            ControlParams.Add("PanelWeightData", "true");
            ControlParams.Add("PanelWeightButton", "true");
            ControlParams.Add("lblWeightState", "false");
            ControlParams.Add("plStable", "false");
            ControlParams.Add("lblStable", "false");
            ControlParams.Add("plZero", "false");
            ControlParams.Add("lblZero", "false");
            ControlParams.Add("plSuttle", "false");
            ControlParams.Add("lblSuttle", "false");
            ControlParams.Add("lblScaleWeight", "true");
            ControlParams.Add("lblNumScaleWeight", "true");
            ControlParams.Add("lblTareWeight", "false");
            ControlParams.Add("lblNumTareWeight", "false");
            ControlParams.Add("btnRefWeight", "false");//可以有返零功能
            ControlParams.Add("SendZero", "true");
            ControlParams.Add("SendTare", "true");
            ControlParams.Add("CleanTare", "false");
            ControlParams.Add("Interval", "300");
        }



        /// <summary>
        /// 初始化配置信息
        /// </summary>
        /// <param name="comParams">配置信息【以*分割：波特率，数据位，串口编号，数据位，停止位，奇偶校验】</param>
        public override void ScaleInit(string[] comParams)
        {
            // The expected order is [0] baud rate, [1] data bits, [2] port name, [3] stop-bit
            // code, [4] parity code. An array with fewer than five entries throws on indexing, and
            // the catch reports that.
            Messages = "";
            Returns = 1;
            // A null array only records the error here. Execution still enters the try, where
            // comParams[0] throws, so the catch replaces Messages with the exception text and
            // Returns ends at -1.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("OnePlusOne_CP1的ScaleInit：", "初始参数为空");
                Messages = "OnePlusOne_CP1的ScaleInit：初始参数为空";
                Returns = -1;
            }

            try
            {
                // A non-numeric baud rate or data-bit string makes Convert.ToInt32 throw
                // FormatException, and fields assigned before that line keep their new values.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string strStopBit = Convert.ToString(comParams[3].ToString());
                string strParity = Convert.ToString(comParams[4].ToString());
                Messages = "";
                Returns = 1;
            }
            catch (System.Exception ex)
            {
                Km_ScaleLog.WriteLog("OnePlusOne_CP1", "ScaleInit: " + ex.ToString());
                Messages = "OnePlusOne_CP1的ScaleInit：" + ex.ToString();
                Returns = -1;
            }

        }





        /// <summary>
        /// 打开
        /// </summary>
        public override void Open()
        {
            // If isOpen is already true, nothing is called and the result is Returns 1 with an
            // empty Messages.
            Messages = "";
            Returns = 1;
            try
            {
                if (!isOpen)
                {
                    // Only a return value of exactly 1 counts as success; any other code leaves
                    // isOpen false. The baud rate is not passed to the library and appears only in
                    // the log and message text.
                    if (OPO_Open(PortName) == 1)
                    {
                        isOpen = true;
                    }
                    else
                    {

                        isOpen = false;
                    }
                    Km_ScaleLog.WriteLog("OnePlusOne_CP1", "请求打开端口状态：" + PortName + BaudRate);
                    if (!isOpen)
                    {
                        Messages = "OnePlusOne_CP1请求打开端口失败：" + PortName + BaudRate;
                        Returns = -1;
                    }
                    else
                    {
                        Messages = "OnePlusOne_CP1请求打开端口成功：" + PortName + BaudRate;
                        Returns = 1;
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception, for example when the DLL cannot be loaded, leaves isOpen false,
                // because the flag is only set after OPO_Open returns.
                Km_ScaleLog.WriteLog("OnePlusOne_CP1", "请求打开端口状态异常：" + isOpen.ToString() + ex.Message);
                Messages = "OnePlusOne_CP1请求打开端口状态异常：" + isOpen.ToString() + ex.Message;
                Returns = -1;
            }



        }
        /// <summary>
        /// 关闭
        /// </summary>
        public override void Close()
        {
            Messages = "";
            Returns = 1;
            Km_ScaleLog.WriteLog("OnePlusOne_CP1", "CloseBegin");
            try
            {
                // The return code of OPO_Close is not read, so isOpen is cleared and success is
                // reported whenever the call returns without throwing. When the port is not open,
                // Close only writes the two log lines.
                if (isOpen)
                {
                    OPO_Close();
                    isOpen = false;
                    Km_ScaleLog.WriteLog("OnePlusOne_CP1", "Close关闭成功");
                    Messages = "OnePlusOne_CP1请求关闭端口成功";
                    Returns = 1;
                }

            }
            catch (Exception ex)
            {
                // MessageOut is appended to rather than replaced, so these errors build up and
                // later appear as ErrorMessage in GetScaleReturnParams.
                MessageOut += "\n请求关闭端口过程出错。\n错误原因：" + ex.Message;
                Km_ScaleLog.WriteLog("OnePlusOne_CP1", "请求打开端口异常" + ex.Message);
                Messages = "OnePlusOne_CP1请求打开端口异常：" + ex.Message;
                Returns = -1;
            }
            Km_ScaleLog.WriteLog("OnePlusOne_CP1", "CloseEnd");
        }






        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // Weight starts at -1, so a caller sees -1 whenever no reading was parsed. IsSuttle,
            // IsOverLoad and IsBelowLoad are locals that this method leaves false.
            Messages = "";
            Returns = 1;
            decimal TareWeight = 0;
            decimal Weight = -1;
            bool IsStable = false;
            bool IsZero = false;
            bool IsSuttle = false;
            bool IsOverLoad = false;
            bool IsBelowLoad = false;
            string strStable = string.Empty; //稳定标志



            dictParams = new Dictionary<string, string>();

            try
            {

                int i = 0;


                StringBuilder strResult = new StringBuilder(100);
                // A return of 0 means no data: every value keeps its starting default and Returns
                // stays 1.
                if (OPO_GetResult(strResult) != 0)//串口数据
                {
                    // Field positions are fixed: 1 holds S when stable, 2 holds ->0<- at zero, 4
                    // is the net weight (N=), 5 the tare (P=). The text up to '=' is cut off
                    // before the number is converted.
                    string[] strResult2 = strResult.ToString().Split(',');//例如返回：<01>,T,   -> <-, g,N=1,P=      0.000, G=       0.015
                    // Traced on the sample line: index 1 is "T", not "S", so IsStable stays false.
                    // Index 2 keeps its spaces and does not equal "->0<-", so IsZero stays false.
                    // Index 4, "N=1", gives Weight 1, and index 5, "P=      0.000", gives
                    // TareWeight 0.000. The comparisons are exact, so any padding around S or
                    // ->0<- prevents a match.
                    for (i = 0; i < strResult2.Length; i++)
                    {
                        if (i == 1 && strResult2[i] == "S")
                        {
                            IsStable = true;
                        }

                        if (i == 2 && strResult2[i] == "->0<-")
                        {
                            IsZero = true;
                        }

                        if (i == 4)
                        {
                            // For a field with no '=', IndexOf returns -1, Substring(0) keeps the
                            // whole text and Convert.ToDecimal throws. Flags set before the
                            // failure are kept, while Weight may still be -1. The conversion
                            // follows the current culture's decimal separator.
                            Weight = Convert.ToDecimal(strResult2[i].Substring(strResult2[i].IndexOf('=') + 1).Trim());
                        }

                        if (i == 5)
                        {
                            TareWeight = Convert.ToDecimal(strResult2[i].Substring(strResult2[i].IndexOf('=') + 1).Trim());
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Even after an exception, the dictionary below is still filled, so the caller
                // always receives all eight keys.
                Km_ScaleLog.WriteLog("OnePlusOne_CP1", "GetScaleReturnParams方法电子秤称重：" + strStable + ex.Message);
                Messages = "OnePlusOne_CP1GetScaleReturnParams方法，电子秤称重：" + strStable + ex.Message;
                Returns = -1;
            }

            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            // decimal.ToString() uses the current culture, so the decimal separator in the
            // returned text depends on the machine settings.
            dictParams.Add("Weight", Weight.ToString());
            dictParams.Add("TareWeight", TareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);

        }

        /// <summary>
        /// 向电子秤发送去皮命令
        /// </summary>
        public override void SendTare(string rbuf)
        {
            // The rbuf argument is not used. The return code of OPO_Tare is not read, so Returns
            // is 1 unless the call throws.
            Messages = "";
            Returns = 1;
            try
            {
                OPO_Tare();
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("OnePlusOne_CP1", "OnePlusOne_CP1去皮异常：" + ex.Message);
                Messages = "OnePlusOne_CP1去皮异常:" + ex.Message.ToString();
                Returns = -1;
            }
        }
        /// <summary>
        /// 向电子秤发送清零命令
        /// </summary>
        public override void SendZero()
        {
            // The result of OPO_Zero is not read either; only an exception sets Returns to -1.
            Messages = "";
            Returns = 1;
            try
            {
                OPO_Zero();
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("OnePlusOne_CP1", "OnePlusOne_CP1清零异常：" + ex.Message);
                Messages = "OnePlusOne_CP1清零异常:" + ex.Message.ToString();
                Returns = -1;
            }
        }
    }
}
