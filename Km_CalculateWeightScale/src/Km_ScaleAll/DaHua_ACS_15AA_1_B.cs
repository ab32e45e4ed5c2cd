/*
 * Reads a serial-port scale that answers a request. ScaleInit fills baud rate, data bits, port
 * name, stop bits and parity from a positional string array, and Open then creates and opens a
 * SerialPort with them. Each GetScaleReturnParams poll writes 0x50, pauses 100 ms, collects the
 * buffered text and lets GetWeight hex-encode it and cut the weight digits out at fixed offsets.
 * ScaleInit must run before Open, and Open before any poll, since each step uses what the previous
 * one set. Errors are logged and reported through the inherited Messages and Returns (-1 on
 * failure) rather than thrown, and user-facing notes travel in MessageOut.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    /// <summary>
    /// Holds no port state of its own: the SerialPort, its settings and all status flags are
    /// inherited from CalulateWeight.
    /// </summary>
    public class DaHua_ACS_15AA_1_B : CalulateWeight
    {
        public string SaveData = "";

        /// <summary>
        /// Display name and class name joined by '*'.
        /// </summary>
        public static string ScaleNameType = "大华ACS-15AA-1-B*DaHua_ACS_15AA_1_B";
        /// <summary>
        /// Keypad instructions, shown to the user, for putting the scale into answer mode, which
        /// the request-then-read poll below needs.
        /// </summary>
        public static string ScaleTip = "如果该电子秤出现取值不正确的现象:\r\n可尝试将该电子称在称上设置为应答模式，设置如下：\r\n 1.同时按下 “清除”+“6”键，进入通讯模式设置界面\r\n 2.输入模式代码（0、1、2、3）3为应答模式\r\n 3.按“累计”保存设置";

        public DaHua_ACS_15AA_1_B() : base() { }

        /// <summary>
        /// Defaults are keyed by name, while ScaleInit reads by position (baud, data bits, port,
        /// stop, parity), so the caller has to reorder these values.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> Arguments =
                new Dictionary<string, string>
            {
                {"WeighPort", "COM1"},
                {"BaudRate",  "9600"},
                {"DataLength", "8"},
                {"StopLength",  "1"},
                {"OddEven",  "0"}
            };
            return Arguments;
        }

        /// <summary>
        /// Sets which UI elements are shown, as "true" or "false" strings; Dictionary.Add throws
        /// ArgumentException if a key already exists in the passed dictionary.
        /// </summary>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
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
        /// Reads five positional entries: baud rate, data bits, port name, stop-bit code and parity
        /// code; too few entries or a non-numeric number field throw and end in the catch with
        /// Returns = -1.
        /// </summary>
        public override void ScaleInit(string[] comParams)
        {
            this.Messages = "";
            this.Returns = 1;
            // This branch does not leave the method: the try below then throws on comParams[0],
            // and the catch replaces this message with the exception text.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("DaHua_ACS_15AA_1_B：", "初始参数为空");
                Messages = "DaHua_ACS_15AA_1_B的ScaleInit:初始参数为空";
                this.Returns = -1;
            }
            try
            {
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string stopBit = Convert.ToString(comParams[3].ToString());
                string parity = Convert.ToString(comParams[4].ToString());
                // "1", "2" and "3" select One, Two and OnePointFive; "0" and unrecognised codes
                // both select StopBits.None.
                switch (stopBit)
                {
                    case "0":
                        StopBits = StopBits.None;
                        break;
                    case "1":
                        StopBits = StopBits.One;
                        break;
                    case "2":
                        StopBits = StopBits.Two;
                        break;
                    case "3":
                        StopBits = StopBits.OnePointFive;
                        break;
                    default:
                        StopBits = StopBits.None;
                        break;
                }
                // "0" through "4" select None, Odd, Even, Mark and Space; unrecognised codes
                // select None.
                switch (parity)
                {
                    case "0":
                        MyParity = Parity.None;
                        break;
                    case "1":
                        MyParity = Parity.Odd;
                        break;
                    case "2":
                        MyParity = Parity.Even;
                        break;
                    case "3":
                        MyParity = Parity.Mark;
                        break;
                    case "4":
                        MyParity = Parity.Space;
                        break;
                    default:
                        MyParity = Parity.None;
                        break;
                }
                this.Messages = "";
                this.Returns = 1;
            }
            catch (Exception e)
            {
                Km_ScaleLog.WriteLog("DaHua_ACS_15AA_1_B", "ScaleInit: " + e.ToString());
                Messages = "DaHua_ACS_15AA_1_B的ScaleInit异常:" + e.ToString();
                this.Returns = -1;
            }
        }
        /// <summary>
        /// 发送初始化命令
        /// </summary>
        public override void SendFirstCommandToScale()
        {
            //请求指令，主机随时发送该指令可以读取称重数据（可称为请求标记字节法）
            byte[] ScaleCommand = { 0x50 };
            // Sent through SendDataToScale, which writes nothing and still reports success when
            // the port is not marked open.
            SendDataToScale(ScaleCommand);
        }
        /// <summary>
        /// 向电子秤发送指令
        /// </summary>
        /// <param name="buffer"></param>
        public override void SendDataToScale(byte[] buffer)
        {
            Messages = "";
            Returns = 1;
            try
            {
                // The write only happens while IsOpened is true; otherwise Messages and Returns
                // remain at their success values.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
                this.Messages = "";
                this.Returns = 1;
            }
            catch
            {
                Km_ScaleLog.WriteLog("DaHua_ACS_15AA_1_B的发送命令状态：", "命令发送失败" + buffer);
                Messages = "DaHua_ACS_15AA_1_B的发送命令状态：命令发送失败" + buffer;
                this.Returns = -1;
            }
        }
        /// <summary>
        /// 连接穿口通信
        /// </summary>
        public override void Open()
        {
            Messages = "";
            Returns = 1;
            // The IsOpened checks below mean a new SerialPort is only built and opened when the
            // port is not already marked open; a second Open call on an open port leaves the
            // current instance untouched.
            try
            {
                //定义连接到电子秤的端口
                if (!IsOpened)
                    SerialPortCurrentInstance =
                        new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                if (!IsOpened)  //已打开不再打开
                {
                    SerialPortCurrentInstance.Open();
                    // Reads the state back from the port, so IsOpened is true only if
                    // SerialPort.Open actually opened it.
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                if (!IsOpened)
                {
                    Messages = "DaHua_ACS_15AA_1_B打开端口失败！" + IsOpened.ToString();
                    Returns = -1;
                }
                else
                {
                    Messages = "";
                    Returns = 1;
                }
                // The settings are logged with the result so a failed open can be matched to the
                // values ScaleInit produced.
                Km_ScaleLog.WriteLog("DaHua_ACS_15AA_1_B", "请求打开端口状态：" + IsOpened.ToString() + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits.ToString() + " " + StopBits.ToString());
            }
            catch (Exception e)
            {
                // The constructor or SerialPort.Open throwing, for example on an unknown or busy
                // port, ends here with Returns = -1.
                Km_ScaleLog.WriteLog("DaHua_ACS_15Aa_1_b", "Open打开异常：" + e.Message);
                Messages = "DaHua_ACS_15AA_1_B中Open打开异常！" + e.Message;
                Returns = -1;
            }
        }
        /// <summary>
        /// 关闭电子秤通讯端口
        /// </summary>
        public override void Close()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // Closing is skipped when the port is not marked open; afterwards IsOpened is read
                // back, so a port that stays open gives Returns = -1.
                if (IsOpened)
                {

                    SerialPortCurrentInstance.Close();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }

                if (IsOpened)
                {
                    Messages = "DaHua_ACS_15AA_1_B的关闭串口失败！" + IsOpened.ToString();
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
                Km_ScaleLog.WriteLog("DaHua_ACS_15AA_1_B的关闭串口：", IsOpened.ToString());
                Messages = "DaHua_ACS_15AA_1_B的关闭串口：" + IsOpened.ToString();
                Returns = -1;
            }
        }
        /// <summary>
        /// 解析返回值称取重量
        /// </summary>
        /// <param name="resultByte"></param>
        /// <returns></returns>
        private decimal GetWeight(string resultByte)
        {
            Messages = "";
            Returns = 1;
            // Unlike the ACSA variant, WeightOut is not cleared here, so it keeps its last value
            // unless the zero-reading branch sets -1.
            decimal returnWeight = 0;
            MessageOut = "";
            try
            {
                string hexString = CharTranslateUtil.StringToHex(resultByte);
                String scaleweight = String.Format(@"返回电子秤称重数据：{0}，十六进制数据：{1}", resultByte, hexString);
                // Matching this fixed hex string marks the reading unstable in MessageOut and
                // Messages; the fixed-offset parse below still runs.
                if (hexString == "3F3F3F3F3F")
                {
                    MessageOut = "\n电子秤不稳定，获得称重商品的重量无效。";
                    this.Messages = "电子秤不稳定，获得称重商品的重量无效。";
                    this.Returns = -1;
                }
                // These two fixed hex strings, or an empty reply, are treated as a zero reading:
                // WeightOut becomes -1 and, for an empty reply, the parse is skipped so 0 comes
                // back.
                if (hexString == "22020302E303030204B47" || hexString == "22020302E303030" || string.IsNullOrEmpty(hexString))
                {
                    WeightOut = -1;
                    MessageOut = "\n电子秤称重为0，请检查电子秤是否已放商品。";
                    this.Messages = "电子秤称重为0，请检查电子秤是否已放商品。";
                    this.Returns = -1;
                }
                if (!string.IsNullOrEmpty(hexString))
                {
                    // Takes hex characters 5 to 14; any hex string shorter than 15 characters
                    // throws here, which the catch turns into a returned 0 with Returns = -1.
                    string returnvalue = hexString.Substring(5, 10);
                    if (!string.IsNullOrEmpty(returnvalue))
                    {
                        string a = returnvalue.Substring(0, 2);
                        // If the first two characters contain '3', only the second one is kept,
                        // e.g. "31" gives "1"; a lead without '3' keeps both characters.
                        if (a.Contains("3"))
                        {
                            a = a.Substring(1, 1);
                        }
                        string b = returnvalue.Substring(2, 2);
                        string c = returnvalue.Substring(5, 1);
                        string d = returnvalue.Substring(7, 1);
                        string e = returnvalue.Substring(9, 1);
                        // Trace: returnvalue "3120303435" yields a = "1", c = '0' (offset 5), d =
                        // '4' (offset 7), e = '5' (offset 9), giving "1.045" and the weight 1.045.
                        returnWeight = Convert.ToDecimal(a + "." + c + d + e);
                    }

                }
                Messages = "";
                Returns = 1;
            }
            catch (Exception e)
            {
                Km_ScaleLog.WriteLog("DaHua_ACS_15AA_1_B", "异常: " + e.ToString());
                Messages = "DaHua_ACS_15AA_1_B中GetWeight异常:" + e.ToString();
                this.Returns = -1;
            }
            return returnWeight;

        }
        /// <summary>
        /// 称重数据返回
        /// </summary>
        /// <param name="dictParams"></param>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            decimal ScaleWeight = 0;
            string ResultByte = string.Empty;
            // A new dictionary per call, so the Add calls at the end never meet a duplicate key.
            dictParams = new Dictionary<string, string>();

            try
            {

                //应答模式，所以要先发指令给电子秤，叫 电子秤把重量送过来
                byte[] ScaleCommand = { 0x50 };
                SendDataToScale(ScaleCommand);
                // The fixed 100 ms pause is all the time the scale gets; a later reply stays
                // buffered and shows up at the front of the next poll's read.
                Thread.Sleep(100);
                // ReadExisting returns only what has already arrived. It does not wait for the
                // reply, so the pause above gives the scale time to answer.
                ResultByte = SerialPortCurrentInstance.ReadExisting();
                // The reported weight is this local value; it stays 0 if sending or reading throws
                // first.
                ScaleWeight = GetWeight(ResultByte);//截取返回值中的重量
                // Data counts as stable unless it is the unstable frame; no data counts as unstable.
                if (!string.IsNullOrEmpty(ResultByte))
                {
                    IsStable = CharTranslateUtil.StringToHex(ResultByte) != "3F3F3F3F3F";
                }
                else
                {
                    IsStable = false;
                    Thread.Sleep(1);
                }

            }
            catch (Exception e)
            {
                // IsStable is left at its previous value when an exception lands here, and the
                // result dictionary is still filled below.
                Km_ScaleLog.WriteLog("DaHua_ACS_15AA_1_B", "GetScaleReturnParams: " + e.ToString());
                Messages = "DaHua_ACS_15AA_1_B中GetScaleReturnParams异常:" + e.ToString();
                this.Returns = -1;
            }
            Km_ScaleLog.WriteLog("DaHua_ACS_15AA_1_B", "重量: " + ScaleWeight.ToString());
            dictParams.Add("IsStable", IsStable.ToString());
            // Zero, net, overload, underload and tare values are never changed in this class, so
            // these entries reflect the base class state; all values are stringified with
            // ToString.
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", ScaleWeight.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }

    }
}
