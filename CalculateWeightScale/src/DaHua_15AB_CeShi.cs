/*
 * Drives a weighing scale over a serial port. ScaleInit turns a positional string array into port
 * settings held in inherited fields, and Open builds and opens a SerialPort from those settings.
 * Each GetScaleReturnParams call writes the single byte 0x50, reads whatever text is buffered and
 * parses it into WeightOut. The status fields of this instance carry over from one poll to the
 * next. Without a successful Open, a poll throws inside its try and reports IsStable as false.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO.Ports;

namespace CalculateWeightScale
{
    public class DaHua_15AB_CeShi : CalulateWeight
    {
        /// <summary>
        /// A parsed poll sets this to true and a poll that throws sets it to false. A poll that
        /// receives too little text leaves it unchanged.
        /// </summary>
        public bool IsStable = false;
        public string SaveData = "";
        /// <summary>
        /// Not assigned in this class, so TareWeight is always reported as 0.
        /// </summary>
        public decimal tareWeight;
        /// <summary>
        /// This class only reports IsZero, IsSuttle, IsOverLoad and IsBelowLoad and never changes
        /// them from false.
        /// </summary>
        public bool IsZero = false;
        public bool IsSuttle = false;
        public bool IsOverLoad = false;
        public bool IsBelowLoad = false;
        public DaHua_15AB_CeShi()
        {
        }
        /// <summary>
        /// Display text and the class's own name, joined by '*'.
        /// </summary>
        public static string ScaleNameType = "大华-ASC-15AB-试用版-计价秤*DaHua_15AB_CeShi";
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、数据位：8位\r\n4、停止位：1个\r\n5、奇偶校验：无";

        /// <summary>
        /// Keys name the settings and values hold their defaults as strings. OddEven "0" is the
        /// parity code that ScaleInit reads as Parity.None.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> defaultArguments = new Dictionary<string, string>()
            {
                {"WeighPort", "COM1"},
                {"BaudRate", "9600"},
                {"DataLength", "8"},
                {"StopLength", "1"},
                {"OddEven", "0"}
            };
            return defaultArguments;
        }

        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Add throws ArgumentException if the dictionary already holds any of these keys, so
            // the caller must pass one without them.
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
            if (comParams == null)
            {
                Log.WriteLog("大华-ASC-15AB-试用版的ScaleInit：", "初始参数为空", null);
            }
            try
            {
                // Expected order is [0] baud rate, [1] data bits, [2] port name, [3] stop-bit code
                // and [4] parity code. For example, {"9600","8","COM1","1","0"} gives 9600, 8,
                // COM1, One and None. On a bad number or a short array, fields assigned before the
                // failure keep their new values and the rest keep their old ones.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                String strStopBits = Convert.ToString(comParams[3].ToString());
                String strParity = Convert.ToString(comParams[4].ToString());

                // Code "3" selects OnePointFive, while "0" and any unknown code both give One.
                switch (strStopBits)
                {
                    case "0": StopBits = System.IO.Ports.StopBits.One;
                        break;
                    case "1": StopBits = System.IO.Ports.StopBits.One;
                        break;
                    case "2": StopBits = System.IO.Ports.StopBits.Two;
                        break;
                    case "3": StopBits = System.IO.Ports.StopBits.OnePointFive;
                        break;
                    default: StopBits = System.IO.Ports.StopBits.One;
                        break;
                }

                // Codes 0 to 4 follow the order None, Odd, Even, Mark, Space; any other text gives
                // None.
                switch (strParity)
                {
                    case "0": MyParity = System.IO.Ports.Parity.None;
                        break;
                    case "1": MyParity = System.IO.Ports.Parity.Odd;
                        break;
                    case "2": MyParity = System.IO.Ports.Parity.Even;
                        break;
                    case "3": MyParity = System.IO.Ports.Parity.Mark;
                        break;
                    case "4": MyParity = System.IO.Ports.Parity.Space;
                        break;
                    default: MyParity = System.IO.Ports.Parity.None;
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("大华-ASC-15AB-试用版", "ScaleInit: " + ex.ToString(), null);
            }

        }

        public override void SendFirstCommandToScale()
        {
            // The same single byte that every poll in GetScaleReturnParams sends.
            byte[] b = new byte[] { 0x50 };
            SendDataToScale(b);
        }

        public override void SendDataToScale(byte[] buffer)
        {
            try
            {
                // While IsOpened is false, the buffer is dropped and nothing is logged. Only a
                // write that throws is logged.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                Log.WriteLog("大华-ASC-15AB-试用版的发送命令状态：", "命令发送失败" + buffer, null);
            }
        }

        public override void Open()
        {
            try
            {
                // Created only when the port is not already open.
                if (!IsOpened)
                {
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                // Logged on every call with the settings in use, even when the port was already
                // open.
                Log.WriteLog("大华-ASC-15AB-试用版", "请求打开端口状态：" + IsOpened + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits, null);
            }
            catch (Exception ex)
            {
                Log.WriteLog("大华-ASC-15AB-试用版", "Open打开异常：" + ex.Message, null);
            }
        }

        public override void Close()
        {
            try
            {
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    // Read back from the port instead of set to false, so IsOpened reflects what
                    // Close actually did.
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
            }
            catch
            {
                Log.WriteLog("大华-ASC-15AB-试用版的关闭串口：", IsOpened.ToString(), null);
            }
        }

        /// <summary>
        /// Takes the first 7 characters, trims them, and inserts a decimal point three digits from
        /// the right. "1250" becomes 1.250 and "12500" becomes 12.500. Any other trimmed length
        /// returns 0. Input shorter than 7 characters is taken whole.
        /// </summary>
        private decimal GetWeight(string resultByte)
        {
            decimal wi = 0.0M;
            Log.WriteLog("DaHua_30AB", "获取数据:" + resultByte, null);
            string SZX = string.Empty;
            string SZS = string.Empty;
            string strA = string.Empty;
            string strData = string.Empty;
            try
            {
                strData = resultByte.Substring(0, Math.Min(7, resultByte.Length)).Trim();

                if (strData.Length == 4)
                {
                    SZS = strData.Substring(0, 1);
                    SZX = strData.Substring(1, 3);
                    strA = SZS + "." + SZX;
                    wi = Convert.ToDecimal(strA);
                }
                if (strData.Length == 5)
                {
                    SZS = strData.Substring(0, 2);
                    SZX = strData.Substring(2, 3);
                    strA = SZS + "." + SZX;
                    wi = Convert.ToDecimal(strA);
                }

                Log.WriteLog("DaHua_30AB", "重量: " + wi.ToString(), null);
            }
            catch (Exception ex)
            {
                Log.WriteLog("大华-ASC-15AB-试用版", "1111: " + ex.ToString(), null);
                // Rethrown so that GetScaleReturnParams catches it and clears IsStable. For
                // example, "1a250" trims to length 5, becomes "1a.250" and fails
                // Convert.ToDecimal.
                throw;
            }
            return wi;
        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            string strMsg = string.Empty;
            //读重
            dictParams = new Dictionary<string, string>();
            try
            {
                byte[] b = new byte[] { 0x50 };
                SendDataToScale(b);
                // ReadExisting returns only what has already arrived, without waiting. The parsed
                // text can therefore be a reply to an earlier poll or several replies run
                // together, and GetWeight looks only at the first seven characters.
                string sTmp = SerialPortCurrentInstance.ReadExisting();
                // A reply of four characters or fewer, such as an empty read, keeps WeightOut and
                // IsStable from the last poll and pauses for 50 ms.
                if (string.IsNullOrEmpty(sTmp) == false && sTmp.Length >= 5)
                {
                    WeightOut = GetWeight(sTmp);
                    // Set on any parsed reading; a reading that does not parse clears it in the
                    // catch below.
                    IsStable = true;
                }
                else
                {
                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("大华-ASC-15AB-试用版", "GetScaleReturnParams: " + ex.ToString(), null);
                IsStable = false;
            }

            // Values are written with plain ToString, so Weight keeps the scale of the parsed
            // decimal: "12.500" is reported as "12.500".
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", WeightOut.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }
    }
}
