/*
 * Reads a serial-port scale without sending a request on each poll. ScaleInit sets the port fields
 * from a positional array, and Open builds and opens the SerialPort from those fields, so both
 * must run before any poll. GetScaleReturnParams takes whatever text is buffered and, when at
 * least 19 characters are there, lets GetWeight turn the first seven into a decimal weight stored
 * in WeightOut. Each poll returns a fresh dictionary built from the inherited WeightOut, IsStable
 * and other status fields, while failures are logged and reported as Returns = -1 instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    public class DaHua_TCS_150AB : CalulateWeight
    {
        /// <summary>
        /// Port settings, the SerialPort and all status flags used below are inherited from
        /// CalulateWeight.
        /// </summary>
        public string SaveData = "";

        /// <summary>
        /// Display name and class name joined by '*'.
        /// </summary>
        public static string ScaleNameType = "大华-TCS-150AB-计价秤*DaHua_TCS_150AB";
        public static string ScaleTip = "";

        public DaHua_TCS_150AB() : base() { }

        /// <summary>
        /// Defaults are keyed by name, but ScaleInit reads its array by position, in the order
        /// baud, data bits, port, stop, parity.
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
        /// Writes UI visibility flags as "true" or "false" strings; Dictionary.Add throws
        /// ArgumentException if the caller's dictionary already has one of these keys.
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
        /// Needs five entries in the order baud rate, data bits, port name, stop-bit code, parity
        /// code; fewer entries or a non-numeric number field throw into the catch with Returns =
        /// -1.
        /// </summary>
        public override void ScaleInit(string[] comParams)
        {
            this.Messages = "";
            this.Returns = 1;
            // Execution carries on into the try after this branch; comParams[0] then throws, and
            // the catch overwrites this message.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("DaHua_TCS_150AB的ScaleInit：", "初始参数为空");
                Messages = "DaHua_TCS_150AB的ScaleInit:初始参数为空";
                this.Returns = -1;
            }
            try
            {
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string stopBit = Convert.ToString(comParams[3].ToString());
                string parity = Convert.ToString(comParams[4].ToString());
                // "1", "2" and "3" give One, Two and OnePointFive stop bits; "0" and any other
                // code give StopBits.None.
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
                // "0" to "4" give None, Odd, Even, Mark and Space parity; other codes give None.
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
                Km_ScaleLog.WriteLog("DaHua_TCS_150AB", "ScaleInit: " + e.ToString());
                Messages = "DaHua_TCS_150ABScaleInit:" + e.ToString();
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
            // Goes through SendDataToScale, which is a no-op reporting success while the port is
            // not marked open.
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
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
                this.Messages = "";
                this.Returns = 1;
            }
            catch
            {
                Km_ScaleLog.WriteLog("DaHua_TCS_150AB的发送命令状态：", "命令发送失败" + buffer);
                Messages = "DaHua_TCS_150AB的发送命令状态：命令发送失败" + buffer;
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
            try
            {
                //定义连接到电子秤的端口
                if (!IsOpened)
                    SerialPortCurrentInstance =
                        new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                // While IsOpened is true, both the construction above and this open are skipped,
                // so repeated Open calls keep the existing port.
                if (!IsOpened)  //已打开不再打开
                {
                    SerialPortCurrentInstance.Open();
                    // Taken from the port itself, so IsOpened only becomes true once
                    // SerialPort.Open has really opened it.
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                if (!IsOpened)
                {
                    Messages = "DaHua_TCS_150AB打开端口失败！" + IsOpened.ToString();
                    Returns = -1;
                }
                else
                {
                    Messages = "";
                    Returns = 1;
                }
                Km_ScaleLog.WriteLog("DaHua_TCS_150AB", "请求打开端口状态：" + IsOpened.ToString() + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits.ToString() + " " + StopBits.ToString());
            }
            catch (Exception e)
            {
                // Constructor or SerialPort.Open failures, such as an unknown or busy port, end
                // here with Returns = -1.
                Km_ScaleLog.WriteLog("DaHua_TCS_150AB", "Open打开异常：" + e.Message);
                Messages = "DaHua_TCS_150ABOpen打开异常：" + e.Message;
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
                // Only a port marked open is closed; IsOpened is read back afterwards, so a port
                // still open reports Returns = -1.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }

                if (IsOpened)
                {
                    Messages = "DaHua_TCS_150AB的关闭串口失败！" + IsOpened.ToString();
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
                Km_ScaleLog.WriteLog("DaHua_TCS_150AB的关闭串口：", IsOpened.ToString());
                Messages = "DaHua_TCS_150AB的关闭串口异常：" + IsOpened.ToString();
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

            // Logs the raw text before parsing, so a failed conversion can be traced to its exact
            // input.
            Km_ScaleLog.WriteLog("DaHua_TCS_150AB", "获取数据: " + resultByte);

            decimal returnWeight = 0;
            string weightString = string.Empty;
            string integerD = string.Empty;
            string irrep = string.Empty;


            try
            {
                // Only the first seven characters count, with surrounding spaces trimmed; the
                // caller passes at least 19 characters, so this Substring cannot run short.
                irrep = resultByte.Substring(0, 7).Trim();

                // Four characters mean one integer digit and three decimals: "   1234" trims to
                // "1234" and gives 1.234.
                if (irrep.Length == 4)
                {
                    string a = irrep.Substring(0, 1);
                    integerD = irrep.Substring(1, 3);
                    returnWeight = Convert.ToDecimal(a + "." + integerD);
                }
                // Five characters mean two integer digits and three decimals: "  12345" gives
                // 12.345. Any other trimmed length leaves 0. A field such as "1.234" builds
                // "1..234", which Convert.ToDecimal rejects, so the catch returns 0 with Returns =
                // -1.
                if (irrep.Length == 5)
                {
                    string a = irrep.Substring(0, 2);
                    integerD = irrep.Substring(2, 3);
                    returnWeight = Convert.ToDecimal(a + "." + integerD);
                }

                Km_ScaleLog.WriteLog("DaHua_TCS_150AB", "重量:" + returnWeight.ToString());
                this.Messages = "";
                this.Returns = 1;
            }
            catch (Exception e)
            {
                Km_ScaleLog.WriteLog("DaHua_TCS_150AB", "1111: " + e.ToString());
                Messages = "DaHua_TCS_150ABGetWeight取重异常:" + e.ToString();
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
            string ResultByte = string.Empty;
            dictParams = new Dictionary<string, string>();
            try
            {

                 // ReadExisting returns only what is already buffered and does not wait, so one
                 // read may hold a partial frame or several frames; only the first seven
                 // characters of it are parsed.
                 ResultByte = SerialPortCurrentInstance.ReadExisting();

                // Fewer than 19 characters counts as no reading: WeightOut and IsStable keep their
                // previous values, and the 100 ms sleep below runs before they are reported.
                if (!string.IsNullOrEmpty(ResultByte) && ResultByte.Length >= 19)
                {

                    WeightOut = GetWeight(ResultByte);//截取返回值中的重量
                    // IsStable is only ever set to true in this class, so after the first
                    // long-enough read it stays true.
                    IsStable = true;
                }
                else
                {
                    System.Threading.Thread.Sleep(100);
                }
               

            }
            catch (Exception e)
            {
                // If Open never created the port, the read throws and ends here; the dictionary
                // below is still filled from the previous values.
                Km_ScaleLog.WriteLog("DaHua_TCS_150AB", "GetScaleReturnParams: " + e.ToString());
                Messages = "DaHua_TCS_150ABGetScaleReturnParams:" + e.ToString();
                this.Returns = -1;
            }
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            // WeightOut is reported here rather than a local value, so a poll without usable data
            // repeats the last parsed weight.
            dictParams.Add("Weight", WeightOut.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }

    }
}
