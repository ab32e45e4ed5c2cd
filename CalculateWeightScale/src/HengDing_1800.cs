/*
 * Reads a scale that streams 16-byte binary frames over a serial port. ScaleInit fills the
 * inherited port settings and Open creates the SerialPort. Each GetScaleReturnParams call drains
 * the receive buffer and finds the newest frame that begins 0x01 0x02. GetWeight then copies that
 * frame's stable mark, status bits and ASCII weight into the inherited state fields, which persist
 * between polls and are reported whether or not a new frame arrived. SendZero and SendTare write
 * two-byte commands through SendDataToScale, which writes only after Open has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;

namespace CalculateWeightScale
{
    public class HengDing_1800 : CalulateWeight
    {
        public HengDing_1800()
        {
        }

        /// <summary>
        /// Display text and the class's own name, joined by '*'.
        /// </summary>
        public static string ScaleNameType = "衡顶_1800-PC秤*HengDing_1800";
        public static string ScaleTip = "1、端口默认为COM4，可根据情况自行选择\r\n2、波特率：9600\r\n3、数据位：8位\r\n4、停止位：1个\r\n5、奇偶校验：无\r\n6、打印请使用指令打印，端口默认值为LPT1";
        /// <summary>
        /// Defaults as strings. ScaleInit takes its values as a positional array rather than by
        /// these keys.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> defaultArguments = new Dictionary<string, string>()
            {
                {"WeighPort", "COM4"},
                {"BaudRate", "9600"},
                {"DataLength", "8"},
                {"StopLength", "1"},
                {"OddEven", "0"}

            };
            return defaultArguments;
        }

        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Add throws ArgumentException if the caller's dictionary already has any of these
            // keys.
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
                Log.WriteLog("衡顶PC秤_1800的ScaleInit：", "初始参数为空", null);
            }
            try
            {
                // Positions are [0] baud, [1] data bits, [2] port name, [3] stop code and [4]
                // parity code. A non-numeric baud such as "96k" throws in Convert.ToInt32 and is
                // only logged, so every setting from that point on stays unchanged.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                String strStopBits = Convert.ToString(comParams[3].ToString());
                String strParity = Convert.ToString(comParams[4].ToString());

                // "0" (None, which the port refuses) and any code outside "0" to "3" fall back to
                // StopBits.One.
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

                // Parity codes 0 to 4 map to None, Odd, Even, Mark and Space; any other text gives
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
                Log.WriteLog("衡顶PC秤_1800", "ScaleInit: " + ex.ToString(), null);
            }
        }

        /// <summary>
        /// Sends nothing, so polls only read what is already waiting on the port.
        /// </summary>
        public override void SendFirstCommandToScale()
        {

        }

        public override void SendDataToScale(byte[] buffer)
        {
            try
            {
                // While IsOpened is false, the buffer is dropped and nothing is logged.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                Log.WriteLog("衡顶PC秤_1800的发送命令状态：", "命令发送失败" + buffer, null);
            }
        }

        /// <summary>
        /// A new SerialPort is built only while IsOpened is false, so an open port is kept.
        /// </summary>
        public override void Open()
        {
            try
            {
                if (!IsOpened)
                {
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                // Logged with the settings on every call, including when the port was already
                // open.
                Log.WriteLog("衡顶PC秤_1800", "请求打开端口状态：" + IsOpened + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits, null);
            }
            catch (Exception ex)
            {
                Log.WriteLog("衡顶PC秤_1800", "Open打开异常：" + ex.Message, null);
            }
        }

        public override void Close()
        {
            try
            {
                if (IsOpened)
                {
                    // IsOpened copies the port's IsOpen after Close, so a later Open builds a new
                    // SerialPort.
                    SerialPortCurrentInstance.Close();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                    Log.WriteLog("衡顶PC秤_1800的关闭串口：", IsOpened.ToString(), null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("衡顶PC秤_1800：", "Close改变异常：" + ex.Message, null);
            }
        }

        /// <summary>
        /// Reads nothing while Open has not created and opened the port. If a read yields no whole
        /// 16-byte frame, the previous weight and state fields are reported unchanged.
        /// </summary>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            if (SerialPortCurrentInstance != null && SerialPortCurrentInstance.IsOpen)
            {
                // Drains everything buffered. If several frames have piled up, the newest
                // complete one is parsed.
                byte[] arrTemp = new byte[SerialPortCurrentInstance.BytesToRead];
                // Read can return fewer bytes than requested, so count, not the array length,
                // bounds the search below.
                int count = SerialPortCurrentInstance.Read(arrTemp, 0, arrTemp.Length);
                // Starting at count - 16 keeps i + 15 inside the data. With 40 bytes, for example,
                // the first candidate checked is index 24.
                for (int i = count - 16; i >= 0; i--)
                {
                    if (arrTemp[i] == 0x01 && arrTemp[i + 1] == 0x02)
                    {
                        // Skip and Take copy out the 16 bytes, so GetWeight sees the frame
                        // starting at index 0.
                        GetWeight(arrTemp.Skip(i).Take(16).ToArray());
                        break;
                    }
                }
            }
            dictParams = new Dictionary<string, string>();
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            // "f3" always gives three decimals, so 1.25 becomes "1.250".
            dictParams.Add("Weight", WeightOut.ToString("f3"));
            dictParams.Add("TareWeight", tareWeight.ToString("f3"));
            dictParams.Add("ErrorMessage", MessageOut);
        }

        private void GetWeight(byte[] arrTemp)
        {
            try
            {
                // The header is checked again, so a call with any other array changes nothing.
                if (arrTemp[0] == 0x01 && arrTemp[1] == 0x02)
                {
                    // The last byte of the frame holds the status. Bits 0x10, 0x20 and 0x40 drive
                    // IsZero, IsSuttle and IsOverLoad, so 0x30 sets IsZero and IsSuttle and clears
                    // IsOverLoad.
                    byte state = arrTemp.ElementAt(15);
                    IsZero = (state & 0x10) == 0x10;
                    IsSuttle = (state & 0x20) == 0x20;
                    IsOverLoad = (state & 0x40) == 0x40;
                    // Only the character 'S' at index 2 counts as stable.
                    IsStable = arrTemp[2] == 'S';
                    // The weight is seven ASCII characters from index 3, so "001.250" gives 1.250.
                    // The flags above are set first, so text that fails to parse leaves the new
                    // flags next to the previous WeightOut.
                    WeightOut = Convert.ToDecimal(Encoding.ASCII.GetString(arrTemp, 3, 7));
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("衡顶PC秤_1800", "GetScaleReturnParams: " + ex.ToString(), null);
            }
        }

        public override void SendZero()
        {
            try
            {                
                // IsZero is logged as it stood before the command. The flag changes only when a
                // later frame reports it.
                Log.WriteLog("衡顶PC秤_1800清零", "IsZero =>" + IsZero.ToString(), null);
                byte[] b = new byte[] { 0xFF, 0x0A };
                SendDataToScale(b);
            }
            catch (Exception ex)
            {
                Log.WriteLog("衡顶PC秤_1800清零", "SendZero ：" + ex.ToString(), null);
            }
        }

        public override void SendTare(string rbuf)
        {
            try
            {
                Log.WriteLog("衡顶PC秤_1800去皮", "IsSuttle =>" + IsSuttle.ToString(), null);
                // The rbuf argument is not used, and the same two fixed bytes go out every time.
                byte[] b = new byte[] { 0xFF, 0x0B };
                SendDataToScale(b);
            }
            catch (Exception ex)
            {
                Log.WriteLog("衡顶PC秤_1800去皮", "SendTare ：" + ex.ToString(), null);
            }
        }
    }
}
