/*
 * Polls a serial-port price scale and turns its replies into a weight plus status flags. ScaleInit
 * converts string parameters into port settings, and Open builds and opens the SerialPort from
 * them. Each poll of GetScaleReturnParams writes a one-byte request, reads whatever the port has
 * buffered, and has GetWeight slice a hex form of that text into a decimal. Results go back as a
 * string dictionary. ScaleInit must run before Open, and Open before polling, because
 * SendDataToScale writes nothing while IsOpened is false.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace CalculateWeightScale
{
    class DaHua_Acs15AB : CalulateWeight  //大华-ACS-15A/15B
    {
        /// <summary>
        /// The display name and the class name joined by '*'.
        /// </summary>
        public static string ScaleNameType = "大华-ASC-15AB-计价秤" + "*" + "DaHua_Acs15AB";
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择" + "\r\n"
           + "2、波特率：9600" + "\r\n"
           + "3、数据位：8位" + "\r\n"
           + "4、停止位：1个" + "\r\n"
           + "5、奇偶校验：无";

        /// <summary>
        /// IsStable is changed only by GetScaleReturnParams in this class; the other flags and
        /// tareWeight are reported as they stand.
        /// </summary>
        public bool IsStable = false;
        public decimal tareWeight = 0;
        public bool IsZero = false;
        public bool IsSuttle = false;
        public bool IsOverLoad = false;
        public bool IsBelowLoad = false;

        public string SaveData = "";  //用于存储未处理完成的称重数据

        /// <summary>
        /// The stop-bit and parity codes here use the same numbering that ScaleInit translates.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> un = new Dictionary<string, string>
            {
                { "WeighPort", "COM1" },  //电子秤串口号
                { "BaudRate", "9600" },  //波特率
                { "DataLength", "8" }, //数据位
                { "StopLength", "1" }, //停止位 0-None 1-One 2-Two 3-OnePointFive
                { "OddEven", "0" } 　//奇偶校验 　0-None 1-Odd 2-Even 3-Mark 4-Space
            };
            return un;
        }

        //主界面初始化
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Dictionary.Add throws if a key is already present, so the caller must pass a
            // dictionary without these keys.
            ControlParams.Add("PanelWeightState", "true");//控制重量状态
            ControlParams.Add("PanelWeightData", "true");//控制重量数据
            ControlParams.Add("PanelWeightButton", "true");//控制重量数据
            ControlParams.Add("lblWeightState", "true"); //重量状态文字

            ControlParams.Add("plStable", "true");//稳定
            ControlParams.Add("lblStable", "true");//稳定

            ControlParams.Add("plZero", "false");//零位
            ControlParams.Add("lblZero", "false");//零位

            ControlParams.Add("plSuttle", "false");//皮重
            ControlParams.Add("lblSuttle", "false");//皮重

            ControlParams.Add("lblScaleWeight", "true");//实际重量
            ControlParams.Add("lblNumScaleWeight", "true");//实际重量数据

            ControlParams.Add("lblTareWeight", "false");//去皮重量
            ControlParams.Add("lblNumTareWeight", "false");//去皮重量数据

            ControlParams.Add("btnRefWeight", "false");//获取重量按钮
            ControlParams.Add("SendZero", "true");//归零按钮
            ControlParams.Add("SendTare", "true");//去皮按钮
            ControlParams.Add("CleanTare", "false");//清零按钮

            // The poll interval is a string of milliseconds, like every other value here.
            ControlParams.Add("Interval", "200");//查询重量间隔时间
        }

        public override void ScaleInit(string[] comParams)
        {
            // A null array is only logged; the indexing below then throws into the catch, and the
            // port settings keep their previous values.
            if (comParams == null)
            {
                Log.WriteLog("大华-ASC-15AB的ScaleInit：", "初始参数为空");
            }
            try
            {
                // The expected order is baud rate, data bits, port name, stop code, parity code.
                // If a conversion fails partway, the fields set before it keep their new values.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string stopBit = Convert.ToString(comParams[3].ToString());
                string parityBit = Convert.ToString(comParams[4].ToString());
                switch (stopBit)
                {
                    case "0":
                        StopBits = System.IO.Ports.StopBits.One;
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
                    // Unknown codes fall back to One, as "0" does: the port refuses None.
                    default:
                        StopBits = System.IO.Ports.StopBits.One;
                        break;
                }
                // Codes 0–4 map in order to None, Odd, Even, Mark and Space; anything else means
                // None.
                switch (parityBit)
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
            }
            catch (Exception ex)
            {
                Log.WriteLog("大华-ASC-15AB", "ScaleInit: " + ex.ToString());
            }
        }


        public override void SendFirstCommandToScale()
        {
            // Sends the same single-byte request that each poll in GetScaleReturnParams sends.
            byte[] buffer = new byte[] { 80 };
            SendDataToScale(buffer);
        }

        public override void SendDataToScale(byte[] buffer)
        {
            try
            {
                // Nothing is written while the port is closed, and write failures are only logged,
                // so no exception reaches the caller.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                Log.WriteLog("大华-ASC-15AB的发送命令状态：", "命令发送失败" + buffer);
            }
        }

        public override void Open()
        {
            try
            {
                // A new SerialPort is created only when none is open, so repeated calls keep the
                // existing port. The settings are logged either way.
                if (!IsOpened)
                {
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);//关联串口
                    SerialPortCurrentInstance.Open();//开启串口
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                Log.WriteLog("大华-ASC-15AB", "请求打开端口状态：" + IsOpened + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits);
            }
            catch (Exception ex)
            {
                // If opening fails, IsOpened stays false and later writes are skipped.
                Log.WriteLog("大华-ASC-15AB", "Open打开异常：" + ex.Message);
            }
        }

        public override void Close()
        {
            try
            {
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    // IsOpened is read back from the port rather than forced to false.
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
            }
            catch
            {
                Log.WriteLog("大华-ASC-15AB的关闭串口：", IsOpened.ToString());
            }
        }

        private decimal GetWeight(string resultByte)
        {
            decimal weight = 0;
            try
            {
                // This pause adds 100 ms to every parse, and so to every poll.
                Thread.Sleep(100);
                // All checks and slices below work on this hex text, not on the raw reply.
                string writeString = CharTranslateUtil.StringToHex(resultByte);
                string messageLog = string.Format("返回电子秤称重数据：{0}，十六进制数据：{1}", resultByte, writeString);
                Log.WriteLog("Acs1SAB", messageLog);

                if (writeString == "3F3F3F3F3F")
                {
                    MessageOut = "\n" + "电子秤不稳定，获得称重商品的重量无效。";
                }

                // Neither message stops the parsing below, and an empty reply leaves the weight at
                // 0.
                if (writeString == "22020302E303030204B47" || writeString == "22020302E303030" || string.IsNullOrEmpty(writeString))
                {
                    WeightOut = -1;
                    MessageOut = "\n" + "电子秤称重为0，请检查电子秤是否已放商品。";
                }

                if (!string.IsNullOrEmpty(writeString))
                {
                    // A reply too short for these slices throws, and the caller reports the reading
                    // as unstable.
                    string writeString1 = writeString.Substring(5, 10);
                    if (!string.IsNullOrEmpty(writeString1))
                    {
                        // Worked example: for the slice "312E303235", weightOne is "31", which is
                        // cut to "1". Characters 5, 7 and 9 are "0", "2" and "5", giving "1.025",
                        // which becomes 1.025.
                        string weightOne = writeString1.Substring(0, 2);
                        // Keeps only the second hex character when the pair contains a '3';
                        // otherwise both characters stay, and the decimal conversion then likely
                        // fails.
                        if (weightOne.Contains("3"))
                        {
                            weightOne = weightOne.Substring(1, 1);
                        }

                        string weightTwo = writeString1.Substring(2, 2);

                        string weightThree = writeString1.Substring(5, 1);
                        string weightFour = writeString1.Substring(7, 1);
                        string weightFive = writeString1.Substring(9, 1);
                        string weightData = weightOne + "." + weightThree + weightFour + weightFive;
                        // A string that does not parse throws here and reaches the catch below.
                        weight = Convert.ToDecimal(weightData);
                    }
                }
                Log.WriteLog("大华-ASC-15AB", "重量: " + weight.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteLog("大华-ASC-15AB", "1111: " + ex.ToString());
                // The exception is rethrown so that GetScaleReturnParams can mark the reading
                // unstable.
                throw;
            }

            return weight;
        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            //重量
            decimal weight = 0;
            dictParams = new Dictionary<string, string>();

            try
            {
                byte[] buffer = new byte[] { 80 };  //以指令形式查询大华-ASC-15AB所请求的参数，获得命令
                SendDataToScale(buffer);
                // ReadExisting returns only what has already arrived, which can be the reply to an
                // earlier request.
                string readDate = this.SerialPortCurrentInstance.ReadExisting();  //读取当前串口中全部发来的数据

                weight = GetWeight(readDate);

                // Any non-empty reply that parses marks the weight stable; one that does not parse
                // clears it in the catch below.
                if (!string.IsNullOrEmpty(readDate))
                {
                    IsStable = true;
                }
                else
                {
                    // With an empty reply, IsStable keeps whatever value the last poll gave it.
                    Thread.Sleep(1);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("大华-ASC-15AB", "GetScaleReturnParams: " + ex.ToString());
                // The weight is assigned only after a successful parse, so any failure reports 0.
                IsStable = false;
            }

            // The keys are added to a dictionary that starts empty on every call, so no key
            // repeats.
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", weight.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            // GetWeight never clears MessageOut, so an earlier message stays here until it is
            // overwritten.
            dictParams.Add("ErrorMessage", MessageOut);
        }

    }
}
