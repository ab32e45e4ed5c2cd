/*
 * Drives a scale over a serial port by polling. ScaleInit turns the string settings into port
 * fields, Open builds and opens the SerialPort from those fields, and each GetScaleReturnParams
 * call appends whatever the port has buffered to SaveData. Once at least 19 characters have
 * gathered, GetWeight decodes the leading digits and updates IsStable from the Arry history.
 * ScaleInit, Open, Close, SendDataToScale and GetWeight all reset the shared Messages and Returns
 * fields to empty and 1 on entry, so a caller must read them straight after the call it cares
 * about.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    /// <summary>
    /// 凯士ACSAB电子秤
    /// </summary>
    public class KaiShiAcsAB : CalulateWeight
    {
        //定义读取到的重量数据
        public string SaveData = "";
        /// <summary>
        /// History of weights used for the stability check; it is cleared once it grows past 1024
        /// entries to bound memory.
        /// </summary>
        private List<decimal> Arry = new List<decimal>();

        public static string ScaleNameType = "上海凯士-ACS-AB系列*KaiShiAcsAB";
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、数据位：8位\r\n4、停止位：1个\r\n5、奇偶校验：无";

        public KaiShiAcsAB() { }

        public static Dictionary<string, string> defaultArguments()
        {
            // OddEven "0" and StopLength "1" are the codes ScaleInit maps to Parity.None and
            // StopBits.One, matching the 9600 8N1 setting in ScaleTip.
            return new Dictionary<string, string> { { "WeighPort", "COM1" }, { "BaudRate", "9600" }, { "DataLength", "8" }, { "StopLength", "1" }, { "OddEven", "0" } };
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so the dictionary passed in must not already
        /// hold any of these names. Zero and net displays are hidden, and this class never sets
        /// IsZero or IsSuttle.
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
        /// The array order is baud rate, data bits, port name, stop-bit code, parity code. Any
        /// missing or non-numeric entry throws, and the catch block reports the failure.
        /// </summary>
        public override void ScaleInit(string[] comParams)
        {
            Messages = "";
            Returns = 1;
            // A null array sets the error here, but execution goes on: comParams[0] then throws,
            // and the catch block overwrites Messages with the exception text.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("KaiShiAcsAB的ScaleInit：", "初始参数为空");
                Messages = "KaiShiAcsAB的ScaleInit：初始参数为空";
                Returns = -1;
            }

            try
            {
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());

                string StopBitstr = Convert.ToString(comParams[3].ToString());
                string OddEvenstr = Convert.ToString(comParams[4].ToString());
                // Codes 1, 2 and 3 give One, Two and OnePointFive; "0" and any unknown code both
                // give None.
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

                // Codes 1 to 4 give Odd, Even, Mark and Space; "0" and any unknown code give None.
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
                Km_ScaleLog.WriteLog("KaiShiAcsAB", "ScaleInit: " + ex.ToString());
                Messages = "KaiShiAcsAB的ScaleInit异常：" + ex.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// 发送首次命令
        /// </summary>
        public override void SendFirstCommandToScale()
        {
            // GetScaleReturnParams in this class sends nothing, so this byte and any direct
            // SendDataToScale call are the only writes this class makes.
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
                // When the port is not open, the write is skipped and the call still reports
                // success.
                if (this.IsOpened == true)
                {
                    this.SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
                Messages = "";
                Returns = 1;
            }
            catch
            {
                Km_ScaleLog.WriteLog("KaiShiAcsAB的发送命令状态：", "命令发送失败" + buffer);
                Messages = "KaiShiAcsAB的ScaleInit发送命令状态：命令发送失败" + buffer;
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
                // A new SerialPort is built only while IsOpened is false, so settings changed by
                // ScaleInit take effect only after Close. IsOpened is then read back from the
                // port.
                if (this.IsOpened == false)
                {
                    this.SerialPortCurrentInstance = new System.IO.Ports.SerialPort(this.PortName, this.BaudRate, this.MyParity, this.DataBits, this.StopBits);
                    SerialPortCurrentInstance.Open();
                    this.IsOpened = this.SerialPortCurrentInstance.IsOpen;
                }
                if (IsOpened == false)
                {
                    Messages = "KaiShiAcsAB打开端口失败！" + IsOpened.ToString();
                    Returns = -1;
                }
                else
                {
                    Messages = "";
                    Returns = 1;
                }
                Km_ScaleLog.WriteLog("KaiShiAcsAB", "请求打开端口状态：" + IsOpened.ToString() + " " + this.PortName + " " + this.BaudRate + " " + this.MyParity + " " + this.DataBits + " " + this.StopBits);
            }
            catch (Exception e)
            {
                Km_ScaleLog.WriteLog("KaiShiAcsAB", "Open打开异常：" + e.Message.ToString());
                Messages = "KaiShiAcsAB的Open打开异常：" + e.Message.ToString();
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
                // The SerialPort instance is kept after closing. The next Open builds a fresh one
                // because IsOpened is false by then.
                if (this.IsOpened == true)
                {
                    this.SerialPortCurrentInstance.Close();
                    this.IsOpened = this.SerialPortCurrentInstance.IsOpen;
                }
                if (IsOpened == true)
                {
                    Messages = "KaiShiAcsAB的关闭串口失败！" + IsOpened.ToString();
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
                Km_ScaleLog.WriteLog("KaiShiAcsAB的关闭串口：", this.IsOpened.ToString());
                Messages = "KaiShiAcsAB的关闭串口异常:" + this.IsOpened.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// Called only from GetScaleReturnParams with at least 19 characters, so Substring(0, 7)
        /// always has enough input. Only those first 7 characters are decoded, and the rest of the
        /// frame is ignored.
        /// </summary>
        private decimal GetWeight(string resultByte)
        {
            Messages = "";
            Returns = 1;
            Km_ScaleLog.WriteLog("KaiShiAcsAB", "获取数据: " + resultByte);
            // Stays 0 unless the trimmed field is exactly 4 or 5 characters long, or if parsing
            // throws.
            decimal FactWeight = 0;
            //开始符
            string HeadKey = string.Empty;

            try
            {
                string strConvert = string.Empty;
                string re1 = string.Empty;
                // Takes the first 7 characters, trimmed, as the weight digits, with the decimal
                // point implied before the last three. For example, "1250" becomes 1.250 and
                // "12500" becomes 12.500; any other length leaves the weight at 0.
                string SunBitStr = resultByte.Substring(0, 7).Trim();

                // Trim also removes padding spaces, so a field such as "   1250" still has length
                // 4 and gives 1.250.
                if (SunBitStr.Length == 4)
                {
                    //小数点前
                    string re = SunBitStr.Substring(0, 1);
                    //小数点后
                    re1 = SunBitStr.Substring(1, 3);

                    FactWeight = Convert.ToDecimal(re + "." + re1);
                }

                if (SunBitStr.Length == 5)
                {
                    //小数点前
                    string re = SunBitStr.Substring(0, 2);
                    //小数点后
                    re1 = SunBitStr.Substring(2, 3);

                    FactWeight = Convert.ToDecimal(re + "." + re1);
                }
                if(Arry.Count>1024)
                {
                    Arry.Clear();
                }
                // Stability compares the reading from three samples back with the latest; a
                // difference of at most 0.002 counts as stable. With fewer than four samples,
                // IsStable keeps its old value.
                if(Arry.Count>=4)
                {
                    // Example: with Arry holding 1.250, 1.251, 1.250, 1.252, the oldest and newest
                    // differ by exactly 0.002, so IsStable becomes true.
                    decimal ab = Math.Abs(Arry[Arry.Count-4]-Arry[Arry.Count-1]);
                    if(ab<=0.002M)
                    {
                        IsStable = true;
                    }
                    else
                    {
                        IsStable = false;
                    }
                }
                // Adds the current WeightOut, which the caller sets only after this method
                // returns, so the history runs one poll behind FactWeight.
                Arry.Add(WeightOut);

                Km_ScaleLog.WriteLog("KaiShiAcsAB", "重量: " + FactWeight.ToString());

                Messages = "";
                Returns = 1;

            }
            catch (Exception ex)
            {
                // A non-numeric field makes Convert.ToDecimal throw here. FactWeight is returned
                // as 0, and IsStable and Arry keep their earlier state.
                Km_ScaleLog.WriteLog("KaiShiAcsAB", "1111: " + ex.ToString());
                Messages = "KaiShiAcsAB取重异常:" + ex.ToString();
                Returns = -1;
            }

            // On every path, the caller stores this value in WeightOut, so a frame of the wrong
            // length or a parse error shows as weight 0.
            return FactWeight;
        }

        public override void GetScaleReturnParams(out Dictionary<string,string> dictParams)
        {
            string msg = string.Empty;
            dictParams = new Dictionary<string, string>();
            try
            {
                // Text builds up across calls. For example, 12 characters on one poll waits 100
                // ms; 12 more on the next poll makes 24, which is parsed and cleared.
                SaveData += this.SerialPortCurrentInstance.ReadExisting();
                string result = SaveData;
                // Parsing is attempted only when at least 19 characters have arrived; otherwise
                // the weight is left as it was and the call waits 100 ms.
                if (!string.IsNullOrEmpty(result) && result.Length >= 19)
                {
                    // The whole buffer is cleared before parsing, so any characters after the
                    // first frame in this batch are dropped rather than kept for the next call.
                    SaveData = "";
                    WeightOut = GetWeight(result);//串口返回的数据
                }
                else
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("KaiShiAcsAB", "GetScaleReturnParams: " + ex.ToString());
                Messages = "KaiShiAcsAB的GetScaleReturnParams异常:" + ex.ToString();
                Returns = -1;
            }

            // These values come from the last successful parse, so a poll that waited for data
            // reports the previous weight and stability. ErrorMessage carries MessageOut, which
            // this class never assigns.
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", WeightOut.ToString());        //商品重量                
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }
    }
}
