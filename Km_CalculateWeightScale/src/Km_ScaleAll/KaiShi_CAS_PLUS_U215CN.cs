/*
 * Polls a price-computing scale over a serial port in request/response fashion. ScaleInit fills
 * the base-class port settings from a five-element string array, and Open creates and opens a
 * SerialPort from them. GetScaleReturnParams sends the one-byte poll 0x50, waits, reads the reply
 * synchronously and decodes it through GetWeight. No DataReceived handler is attached, so a
 * reading is taken only when GetScaleReturnParams runs. Failures are logged and reported through
 * Messages and Returns (-1) rather than thrown; GetWeight also leaves user-facing text in
 * MessageOut, which becomes the ErrorMessage entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    /// <summary>
    /// 凯士U215CN电子秤
    /// </summary>
    public class KaiShi_CAS_PLUS_U215CN : CalulateWeight
    {
        //定义读取到的重量数据
        public string SaveData = "";

        /// <summary>
        /// Display name and class name joined by '*'; the part after the asterisk matches this
        /// class's name.
        /// </summary>
        public static string ScaleNameType = "上海凯士-U215CN-计价秤*KaiShi_CAS_PLUS_U215CN";
        /// <summary>
        /// The tip tells the user to switch the scale to its response mode (code 3), which suits
        /// the poll-then-read flow in GetScaleReturnParams.
        /// </summary>
        public static string ScaleTip = "如果该电子秤出现取值不正确的现象，\r\n可尝试将该电子称在称上设置为应答模式，设置如下：\r\n  1.同时按下 “清除”+“0”键，进入通讯模式设置界面\r\n  2.输入模式代码（0、1、2、3）3为应答模式\r\n  3.按“去皮”保存设置";

        public KaiShi_CAS_PLUS_U215CN() { }

        public static Dictionary<string, string> defaultArguments()
        {
            return new Dictionary<string, string> { { "WeighPort", "COM1" }, { "BaudRate", "9600" }, { "DataLength", "8" }, { "StopLength", "1" }, { "OddEven", "0" } };
        }

        /// <summary>
        /// Adds visibility flags as "true"/"false" strings, plus an Interval of "200", to the
        /// caller's dictionary. The zero, net and tare displays and the refresh button are hidden.
        /// Dictionary.Add throws on a key already present, so the caller must pass a dictionary
        /// that holds none of these keys.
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

        public override void ScaleInit(string[] comParams)
        {
            Messages = "";
            Returns = 1;
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("KaiShi_CAS_PLUS_U215CN：", "初始参数为空");
                Messages = "KaiShi_CAS_PLUS_U215CN的ScaleInit:初始参数为空";
                Returns = -1;
            }

            try
            {

                // Expected order is [0] baud rate, [1] data bits, [2] port name, [3] stop-bit
                // code, [4] parity code. An array shorter than five, or a non-numeric rate or
                // data-bit value, throws into the catch with Returns -1; any settings assigned
                // before the failure are kept.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());

                string StopBitstr = Convert.ToString(comParams[3].ToString());
                string OddEvenstr = Convert.ToString(comParams[4].ToString());
                // Stop-bit codes: "1" is One, "2" is Two and "3" is OnePointFive; "0" and any
                // unknown code map to None.
                switch (StopBitstr)
                {
                    case "0":
                        this.StopBits = System.IO.Ports.StopBits.None;
                        break;
                    case "1":
                        this.StopBits = System.IO.Ports.StopBits.One;
                        break;
                    case "2":
                        this.StopBits = System.IO.Ports.StopBits.Two;
                        break;
                    case "3":
                        this.StopBits = System.IO.Ports.StopBits.OnePointFive;
                        break;
                    default:
                        this.StopBits = System.IO.Ports.StopBits.None;
                        break;
                }

                // Parity codes "0" to "4" map to None, Odd, Even, Mark and Space in that order;
                // anything else falls back to None.
                switch (OddEvenstr)
                {
                    case "0":
                        this.MyParity = System.IO.Ports.Parity.None;
                        break;
                    case "1":
                        this.MyParity = System.IO.Ports.Parity.Odd;
                        break;
                    case "2":
                        this.MyParity = System.IO.Ports.Parity.Even;
                        break;
                    case "3":
                        this.MyParity = System.IO.Ports.Parity.Mark;
                        break;
                    case "4":
                        this.MyParity = System.IO.Ports.Parity.Space;
                        break;
                    default:
                        this.MyParity = System.IO.Ports.Parity.None;
                        break;
                }
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("KaiShi_CAS_PLUS_U215CN", "ScaleInit: " + ex.ToString());
                Messages = "KaiShi_CAS_PLUS_U215CN的ScaleInit异常:" + ex.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// 发送首次命令
        /// </summary>
        public override void SendFirstCommandToScale()
        {
            // Sends the same single poll byte that GetScaleReturnParams uses; no reply is read
            // here.
            byte[] command = { 0x50 };
            this.SendDataToScale(command);
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="buffer">命令</param>
        public override void SendDataToScale(byte[] buffer)
        {
            Messages = "";
            Returns = 1;
            try
            {
                // Writes only while IsOpened is true; on a port that is not open the call does
                // nothing and still reports Returns 1.
                if (this.IsOpened == true)
                {
                    this.SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
                Messages = "";
                Returns = 1;
            }
            catch
            {
                Km_ScaleLog.WriteLog("KaiShi_CAS_PLUS_U215CN的发送命令状态：", "命令发送失败" + buffer);
                Messages = "KaiShi_CAS_PLUS_U215CN的发送命令状态：命令发送失败" + buffer;
                Returns = -1;
            }
        }

        /// <summary>
        /// 打开端口号COM1，波特率9600
        /// </summary>
        public override void Open()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // A new SerialPort is created only while IsOpened is false; an open port is kept.
                if (this.IsOpened == false)
                {
                    this.SerialPortCurrentInstance = new System.IO.Ports.SerialPort(this.PortName, this.BaudRate, this.MyParity, this.DataBits, this.StopBits);
                    SerialPortCurrentInstance.Open();
                    // IsOpened mirrors the port's real state. If Open throws, IsOpened stays false
                    // and the next call builds another SerialPort.
                    this.IsOpened = this.SerialPortCurrentInstance.IsOpen;
                }
                if (IsOpened == false)
                {
                    Messages = "KaiShi_CAS_PLUS_U215CN打开端口失败！" + IsOpened.ToString();
                    Returns = -1;
                }
                else
                {
                    Messages = "";
                    Returns = 1;
                }
                Km_ScaleLog.WriteLog("KaiShi_CAS_PLUS_U215CN", "请求打开端口状态：" + IsOpened.ToString() + " " + this.PortName + " " + this.BaudRate + " " + this.MyParity + " " + this.DataBits + " " + this.StopBits);
            }
            catch (Exception e)
            {
                Km_ScaleLog.WriteLog("KaiShi_CAS_PLUS_U215CN", "Open打开异常：" + e.Message.ToString());
                Messages = "KaiShi_CAS_PLUS_U215CN中Open打开异常！" + e.Message.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// 关闭端口号
        /// </summary>
        public override void Close()
        {
            Messages = "";
            Returns = 1;
            try
            {
                if (this.IsOpened == true)
                {
                    // Close keeps the SerialPort object but IsOpened drops to false, so the next
                    // Open replaces it with a new instance built from the current settings.
                    this.SerialPortCurrentInstance.Close();
                    this.IsOpened = this.SerialPortCurrentInstance.IsOpen;
                }
                if (IsOpened == true)
                {
                    Messages = "KaiShi_CAS_PLUS_U215CN的关闭串口失败！" + IsOpened.ToString();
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
                Km_ScaleLog.WriteLog("KaiShi_CAS_PLUS_U215CN的关闭串口：", this.IsOpened.ToString());
                Messages = "KaiShi_CAS_PLUS_U215CN的关闭串口："+this.IsOpened.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// Turns a raw reply into a decimal weight. The reply is converted by
        /// CharTranslateUtil.StringToHex, checked against two known reply patterns, and then cut
        /// into digits at fixed offsets. It returns 0 when the converted string is empty or when
        /// parsing throws.
        /// </summary>
        private decimal GetWeight(string resultByte)
        {
            Messages = "";
            Returns = 1;
            MessageOut = "";
            decimal FactWeight = 0;

            try
            {
                string weightString = CharTranslateUtil.StringToHex(resultByte);
                string.Format("返回电子秤称重数据：{0}，十六进制数据：{1}", resultByte, weightString);

                // For this ten-character pattern, the Substring(5, 10) call below throws, so the
                // catch runs and 0 is returned.
                if (weightString == "3F3F3F3F3F")
                {
                    MessageOut = "\n电子秤不稳定，获得称重商品的重量无效。";
                    Messages = "电子秤不稳定，获得称重商品的重量无效。";
                    Returns = -1;
                }

                // These two patterns and an empty string count as a zero reading. WeightOut is set
                // to -1, and MessageOut keeps the prompt for the ErrorMessage entry.
                if (weightString == "22020302E303030204B47" || weightString == "22020302E303030"
                    || string.IsNullOrEmpty(weightString))
                {
                    WeightOut = -1;
                    MessageOut = "\n电子秤称重为0，请检查电子秤是否已放商品。";
                    Messages = "电子秤称重为0，请检查电子秤是否已放商品。";
                    Returns = -1;
                }


                if (!string.IsNullOrEmpty(weightString))
                {
                    // Takes the ten characters starting at index 5; a converted string shorter
                    // than 15 characters throws here, and the method returns 0 via the catch.
                    string Weight = weightString.Substring(5, 10);
                    if (!string.IsNullOrEmpty(Weight))
                    {
                        // The first pair becomes the integer part, with one character dropped when
                        // it contains '3'. The characters at positions 5, 7 and 9 become three
                        // decimals. For example, Weight "3105070809" gives value1 "31", cut to
                        // "1", then '7', '8' and '9', so FactWeight is 1.789.
                        string value1 = Weight.Substring(0, 2);
                        if (value1.Contains("3"))
                            value1 = value1.Substring(1, 1);
                        string value2 = Weight.Substring(2, 2);
                        string value3 = Weight.Substring(5, 1);
                        string value4 = Weight.Substring(7, 1);
                        string value5 = Weight.Substring(9, 1);

                        FactWeight = Convert.ToDecimal(value1 + "." + value3 + value4 + value5);
                    }
                }

                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("KaiShi_CAS_PLUS_U215CN", "异常: " + ex.ToString());
                Messages = "KaiShi_CAS_PLUS_U215CN中GetWeight异常:" + ex.ToString();
                Returns = -1;
            }
            return FactWeight;
        }


        /// <summary>
        /// Runs one poll cycle per call and reports it. The Weight entry comes from the local
        /// result of GetWeight, not from WeightOut.
        /// </summary>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            decimal weight = 0;
            string msg = string.Empty;
            dictParams = new Dictionary<string, string>();
            try
            {
                byte[] command = { 0x50 };
                // The poll command goes out and the port is read after a 100 ms wait, so the
                // reply to this poll has time to arrive.
                this.SendDataToScale(command);
                System.Threading.Thread.Sleep(100);
                // ReadExisting returns only what is buffered at that moment; bytes arriving after
                // the wait stay in the buffer for the next call's read.
                string result = this.SerialPortCurrentInstance.ReadExisting();
                weight = GetWeight(result);
                if (!string.IsNullOrEmpty(result))
                {
                    // Stable is set when data came back and it is not the scale's unstable reply.
                    IsStable = CharTranslateUtil.StringToHex(result) != "3F3F3F3F3F";

                }
                else
                {
                    // With no reply the reading is marked unstable, and weight is whatever
                    // GetWeight returned for the empty string.
                    IsStable = false;
                    System.Threading.Thread.Sleep(1);
                }
            }
            catch (Exception ex)
            {
                // After a failure, such as reading from a port that was never created, the method
                // still falls through and fills the dictionary.
                Km_ScaleLog.WriteLog("KaiShi_CAS_PLUS_U215CN", "GetScaleReturnParams: " + ex.ToString());
                Messages = "KaiShi_CAS_PLUS_U215CN中GetScaleReturnParams异常:" + ex.ToString();
                Returns = -1;
            }


            Km_ScaleLog.WriteLog("KaiShi_CAS_PLUS_U215CN", "重量: " + weight.ToString());

            // IsZero, IsSuttle, IsOverLoad, IsBelowLoad and tareWeight are base-class values that
            // this class never assigns.
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", weight.ToString());        //商品重量                
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }
    }
}
