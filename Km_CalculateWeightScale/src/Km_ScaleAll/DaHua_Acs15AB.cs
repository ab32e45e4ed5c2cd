/*
 * Reads a scale over a serial port by request. Each GetScaleReturnParams call writes a one-byte
 * command, waits, reads the reply and turns it into a weight through GetWeight, which works on a
 * hexadecimal text form of that reply. ScaleInit stores the port settings in base-class fields,
 * Open builds a SerialPort from them, and Close releases it. ScaleInit, SendDataToScale, Open,
 * Close and GetWeight reset the shared Messages/Returns pair on entry and set -1 on failure, while
 * MessageOut carries a user-facing warning from the last parsed reply into the returned
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class DaHua_Acs15AB : CalulateWeight
    {
        /// <summary>
        /// A display label and the class name, joined by '*'.
        /// </summary>
        public static string ScaleNameType = "大华-ASC-15AB-计价秤*DaHua_Acs15AB";
        /// <summary>
        /// Help text listing the default port settings, the same values that defaultArguments
        /// returns.
        /// </summary>
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、数据位：8位\r\n4、停止位：1个\r\n5、奇偶校验：无";

        #region 地磅个性参数
        //连续发送模式（RS232-1）命令，不需要发送任何命令，秤会自动发送数据
        public string SaveData = "";

        #endregion

        #region MyRegion
        public DaHua_Acs15AB()
            : base()
        {
        }

        #endregion

        #region 业务方法
        /// <summary>
        /// A new dictionary is built on every call, and its codes match ScaleInit's switches:
        /// StopLength "1" becomes One and OddEven "0" becomes None.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            return new Dictionary<string, string>()
            {
                {"WeighPort","COM1"},
                {"BaudRate","9600"},
                {"DataLength","8"},
                {"StopLength","1"},
                {"OddEven","0"}//无奇偶校验
            };
        }

        //电子秤通用
        public override void UIControl(System.Collections.Generic.Dictionary<string, string> ControlParams)
        {
            // Each key is added with Add, which throws ArgumentException on a key that already
            // exists, so the dictionary passed in must not hold these names yet. Zero, Suttle and
            // tare elements are turned off.
            ControlParams.Add("PanelWeightState", "true");
            ControlParams.Add("PanelWeightData", "true");
            ControlParams.Add("PanelWeightButton", "true");
            ControlParams.Add("lblWeightState", "true");
            ControlParams.Add("plStable", "true");
            ControlParams.Add("lblStable", "true");
            ControlParams.Add("plZero", "false");
            ControlParams.Add("lblZero", "false");
            ControlParams.Add("plSuttle", "false");
            ControlParams.Add("lblSuttle", "false");
            ControlParams.Add("lblScaleWeight", "true");
            ControlParams.Add("lblNumScaleWeight", "true");
            ControlParams.Add("lblTareWeight", "false");
            ControlParams.Add("lblNumTareWeight", "false");
            ControlParams.Add("btnRefWeight", "false");
            ControlParams.Add("SendZero", "true");
            ControlParams.Add("SendTare", "true");
            ControlParams.Add("CleanTare", "false");
            ControlParams.Add("Interval", "200");
        }
        /// <summary>
        /// 电子秤初始化
        /// </summary>
        /// <param name="comParams">[BaudRate,DataBits,PortName,StopBits,Parity]</param>
        public override void ScaleInit(string[] comParams)
        {
            Messages = "";
            Returns = 1;
            // A null array is logged but the method carries on, and the first index access then
            // throws into the catch, which sets Returns to -1.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("大华-ASC-15AB的ScaleInit：", "初始参数为空");
                Messages = "大华-ASC-15AB的ScaleInit：初始参数为空";
                Returns = -1;
            }
            try
            {
                // The order is baud rate, data bits, port name, stop-bit code, parity code. A
                // short array or non-numeric text throws, and fields assigned before that point
                // keep their new values.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string StopBit = Convert.ToString(comParams[3].ToString());
                string Parity = Convert.ToString(comParams[4].ToString());
                // Stop-bit codes "0" to "3" select None, One, Two or OnePointFive, and anything
                // else selects None.
                switch (StopBit)
                {
                    case "0":
                        StopBits = System.IO.Ports.StopBits.None;
                        break;
                    case "1":
                        StopBits = System.IO.Ports.StopBits.One;
                        break;
                    case "2":
                        StopBits = System.IO.Ports.StopBits.Two;
                        break;
                    case "3":
                        StopBits = System.IO.Ports.StopBits.OnePointFive;
                        break;
                    default:
                        StopBits = System.IO.Ports.StopBits.None;
                        break;
                }
                // Parity codes "0" to "4" select None, Odd, Even, Mark or Space, and unknown codes
                // select None.
                switch (Parity)
                {
                    case "0":
                        MyParity = System.IO.Ports.Parity.None;
                        break;
                    case "1":
                        MyParity = System.IO.Ports.Parity.Odd;
                        break;
                    case "2":
                        MyParity = System.IO.Ports.Parity.Even;
                        break;
                    case "3":
                        MyParity = System.IO.Ports.Parity.Mark;
                        break;
                    case "4":
                        MyParity = System.IO.Ports.Parity.Space;
                        break;
                    default:
                        MyParity = System.IO.Ports.Parity.None;
                        break;
                }
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("大华-ASC-15AB", "ScaleInit: " + ex.ToString());
                Messages = "大华-ASC-15AB的ScaleInit：" + ex.ToString();
                Returns = -1;
            }

        }

        //发送首次命令
        public override void SendFirstCommandToScale()
        {
            // This is the same single byte that GetScaleReturnParams writes before every read.
            byte[] data = { 0x50 };
            SendDataToScale(data);
        }
        /// <summary>
        /// 向电子秤发送数据
        /// </summary>
        public override void SendDataToScale(byte[] buffer)
        {
            Messages = "";
            Returns = 1;
            try
            {
                // When the port is not open the write is skipped and the status still reports
                // success.
                if (IsOpened)
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                Messages = "";
                Returns = 1;
            }
            catch
            {
                Km_ScaleLog.WriteLog("大华-ASC-15AB的发送命令状态：", "命令发送失败" + buffer);
                Messages = "大华-ASC-15AB的发送命令状态：命令发送失败" + buffer;
                Returns = -1; ;
            }
        }
        /// <summary>
        /// 打开端口
        /// </summary>
        public override void Open()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // Uses the fields from ScaleInit, so ScaleInit must run first. Built only while
                // the port is closed.
                if (!IsOpened)
                {
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                // An already open port skips the block above and is reported as a success without
                // being reopened.
                if (IsOpened == false)
                {
                    Messages = "大华-ASC-15AB打开端口失败！" + IsOpened.ToString();
                    Returns = -1;
                }
                else
                {
                    Messages = "";
                    Returns = 1;

                }
                Km_ScaleLog.WriteLog("大华-ASC-15AB", "请求打开端口状态：" + IsOpened.ToString() + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits);

            }
            catch (Exception ee)
            {
                // IsOpened is not assigned when Open throws, so a later call builds a new
                // SerialPort and tries again.
                Km_ScaleLog.WriteLog("大华-ASC-15AB", "Open打开异常：" + ee.Message);
                Messages = "大华-ASC-15ABOpen打开异常：" + ee.Message;
                Returns = -1;
            }
        }
        /// <summary>
        /// 关闭端口
        /// </summary>
        public override void Close()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // Closing only happens when IsOpened is true, so repeated calls report success.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                if (IsOpened == true)
                {
                    Messages = "大华-ASC-15AB的关闭串口失败！" + IsOpened.ToString();
                    Returns = -1;
                }
                else
                {
                    Messages = "";
                    Returns = 1;

                }
            }
            catch
            {
                // The catch records only IsOpened, not the exception.
                Km_ScaleLog.WriteLog("大华-ASC-15AB的关闭串口：", IsOpened.ToString());
                Messages = "大华-ASC-15AB的关闭串口！" + IsOpened.ToString();
                Returns = -1;
            }
        }
        /// <summary>
        /// 读取电子秤的数据并生成数据对象
        /// </summary>
        private decimal GetWeight(string resultByte)
        {
            Messages = "";
            Returns = 1;
            Decimal ValueNetWeight = 0;
            // MessageOut is cleared on each parse, so a warning from an earlier reply does not
            // carry over.
            MessageOut = "";
            try
            {
                //十六进制
                string ScaleContext = CharTranslateUtil.StringToHex(resultByte);
                string Message = string.Format("返回电子秤称重数据：{0}，十六进制数据：{1}", resultByte, ScaleContext);
                Km_ScaleLog.WriteLog("Acs1SAB", Message);

                // A fixed pattern marks an unsteady reading. The warning is recorded, but parsing
                // still goes on below.
                if (ScaleContext == "3F3F3F3F3F")
                {
                    MessageOut = "\n电子秤不稳定，获得称重商品的重量无效。";
                    Messages = "电子秤不稳定，获得称重商品的重量无效。";
                    Returns = -1;
                }
                // Two fixed patterns and an empty conversion count as a zero reading: WeightOut is
                // set to -1 and a warning is recorded. In the empty case the slicing below is
                // skipped and 0 is returned.
                if (ScaleContext == "22020302E303030204B47" || ScaleContext == "22020302E303030" || string.IsNullOrEmpty(ScaleContext))
                {
                    WeightOut = -1;
                    MessageOut = "\n电子秤称重为0，请检查电子秤是否已放商品。";
                    Messages = "电子秤称重为0，请检查电子秤是否已放商品。";
                    Returns = -1;
                }
                if (!string.IsNullOrEmpty(ScaleContext))
                {
                    // Ten characters are taken from index 5, so the converted text must be at
                    // least 15 characters long; otherwise Substring throws, and the catch sets
                    // Returns to -1 and returns 0. Characters 0 and 1 of the slice give the
                    // integer part, and characters 5, 7 and 9 give three decimals.
                    string my = ScaleContext.Substring(5, 10);
                    if (!string.IsNullOrEmpty(my))
                    {
                        string M1 = my.Substring(0, 2);
                        // If the pair holds any '3', only its second character is kept. Example:
                        // slice "3130333435" gives M1 "31", which becomes "1", and the decimals
                        // '3', '4' and '5' then give 1.345. A pair without '3' is used whole, so
                        // "12" leads to 12.xxx.
                        if (M1.Contains("3"))
                        {
                            M1 = M1.Substring(1, 1);
                        }
                        string d1 = my.Substring(2, 2);
                        string d2 = my.Substring(5, 1);
                        string d3 = my.Substring(7, 1);
                        string d4 = my.Substring(9, 1);
                        // A non-hex-digit or non-numeric character here makes Convert.ToDecimal
                        // throw into the catch.
                        ValueNetWeight = Convert.ToDecimal(M1 + "." + d2 + d3 + d4);
                    }
                }
                // These lines run after every successful parse, so Messages and Returns end as
                // success even after the earlier checks set -1. MessageOut keeps this reply's
                // warning until the next parse.
                Messages = "";
                Returns = 1;
                Km_ScaleLog.WriteLog("大华-ASC-15AB", "重量: " + ValueNetWeight.ToString());
            }
            catch (Exception ee)
            {
                Km_ScaleLog.WriteLog("大华-ASC-15AB", "1111: " + ee.ToString());
                Messages = "大华-ASC-15AB取重异常: " + ee.ToString();
                Returns = -1;
            }
            return ValueNetWeight;
        }

        /// <summary>
        /// 获取电子秤读取的返回参数
        /// </summary>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // Weight is reported from this local, which holds GetWeight's return value (0 when the
            // converted text is empty or parsing fails). The WeightOut value that GetWeight sets
            // is not reported by this method.
            Decimal ValueNetWeight = 0;
            string strNetWeight = String.Empty;
            dictParams = new Dictionary<string, string>();
            try
            {
                //发送命令取数据
                byte[] data = { 0x50 };

                // If the port was never opened the write is skipped and ReadExisting below throws,
                // which ends in the catch.
                SendDataToScale(data);
                // The scale answers the request; the pause lets the reply arrive before reading.
                Thread.Sleep(100);
                // Only what arrived within the pause is read, and a slower reply stays buffered
                // until the next call's read.
                string resultByte = SerialPortCurrentInstance.ReadExisting();
                // GetWeight runs even on an empty read and treats it as a zero reading.
                ValueNetWeight = GetWeight(resultByte);
                if (!String.IsNullOrEmpty(resultByte))
                {
                    // The reading counts as stable unless it converts to the same unsteady pattern
                    // that GetWeight checks. An empty read counts as unstable.
                    IsStable = CharTranslateUtil.StringToHex(resultByte) != "3F3F3F3F3F";
                }
                else
                {
                    IsStable = false;
                    System.Threading.Thread.Sleep(1);
                }

            }
            catch (Exception ee)
            {
                Km_ScaleLog.WriteLog("大华-ASC-15AB", "GetScaleReturnParams: " + ee.ToString());
                Messages = "大华-ASC-15ABGetScaleReturnParams异常: " + ee.ToString();
                Returns = -1;
            }
            //通用电子秤入代码
            dictParams.Add("IsStable", IsStable.ToString());
            // All keys are added after the catch as well, so the caller always receives the full
            // set, even after a failure.
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", ValueNetWeight.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }
        #endregion
    }
}
