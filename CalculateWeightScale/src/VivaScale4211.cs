/*
 * Talks to a price-computing scale over a serial port and keeps its latest weight and status
 * flags. ScaleInit turns a string array into port settings, and Open must come after it, because
 * Open builds a new SerialPort from those fields and attaches the receive handler. Query, zero,
 * tare and price commands are written as short byte frames through SendDataToScale, which does
 * nothing while the port is not open. Replies arrive through the DataReceived handler on a thread
 * other than the caller's, and it parses a 26-byte frame into WeightOut and the flags.
 * GetScaleReturnParams then copies that shared state into a new string dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace CalculateWeightScale
{
    // <summary>
    // 此类读取托利多“Viva”系列秤的重量
    // </summary>

    public class VivaScale4211 : CalulateWeight
    {
        //托利多-VIVA4211定制版-计价秤
        public static string ScaleNameType = "托利多-VIVA4211定制版-计价秤*VivaScale4211";

        /// <summary>
        /// Setup text for users; its values match defaultArguments: COM1, 9600 baud, 7 data bits, 1
        /// stop bit, odd parity.
        /// </summary>
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、数据位：7位\r\n4、停止位：1个\r\n5、奇偶校验：奇\r\n注意：打印使用指令打印，可根据情况自行选择";

        public byte[] SaveData = new byte[1];

        /// <summary>
        /// Reported as TareWeight by GetScaleReturnParams.
        /// </summary>
        public decimal tareWeight;

        /// <summary>
        /// 稳定
        /// </summary>
        public bool IsStable = false;

        /// <summary>
        /// 零位
        /// </summary>
        public bool IsZero = false;

        /// <summary>
        /// 净重
        /// </summary>
        public bool IsSuttle = false;


        /// <summary>
        /// 过载
        /// </summary>
        public bool IsOverLoad = false;

        /// <summary>
        /// 欠载
        /// </summary>
        public bool IsBelowLoad = false;

        /// <summary>
        /// Does no setup of its own; the port fields used by Open are filled by ScaleInit.
        /// </summary>
        public VivaScale4211()
        {
        }

        /// <summary>
        /// 返回秤配置参数的默认值
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> defaultArguments()
        {
            // A new dictionary is built on each call, so changes made by one caller do not reach
            // the next.
            Dictionary<string, string> dictArguments = new Dictionary<string, string>();

            dictArguments.Add("WeighPort", "COM1");
            dictArguments.Add("BaudRate", "9600");
            // These values match the codes ScaleInit accepts for data bits and stop bits.
            dictArguments.Add("DataLength", "7");
            dictArguments.Add("StopLength", "1");
            // Under the codes in ScaleInit, "1" maps to Parity.Odd.
            dictArguments.Add("OddEven", "1");
            return dictArguments;
        }

        /// <summary>
        /// 绘制界面个元素是否可见
        /// </summary>
        /// <param name="ControlParams">返回默认的显示值，在特定秤界面上控制元素是否可见</param>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Dictionary.Add throws ArgumentException on a key already present, so the caller must
            // pass a dictionary that holds none of these keys; a throw partway leaves the earlier
            // keys added.
            ControlParams.Add("PanelWeightState", "true");
            ControlParams.Add("PanelWeightData", "true");
            ControlParams.Add("PanelWeightButton", "true");

            ControlParams.Add("lblWeightState", "true");
            ControlParams.Add("plStable", "true");
            ControlParams.Add("lblStable", "true");

            ControlParams.Add("plZero", "true");
            ControlParams.Add("lblZero", "true");
            ControlParams.Add("plSuttle", "true");
            ControlParams.Add("lblSuttle", "true");

            ControlParams.Add("lblScaleWeight", "true");
            ControlParams.Add("lblNumScaleWeight", "true");

            // Tare labels and the tare buttons are hidden while SendZero stays visible, so of the
            // command buttons listed only zeroing is offered.
            ControlParams.Add("lblTareWeight", "false");
            ControlParams.Add("lblNumTareWeight", "false");

            ControlParams.Add("btnRefWeight", "false");
            ControlParams.Add("SendZero", "true");
            ControlParams.Add("SendTare", "false");
            ControlParams.Add("CleanTare", "false");
            // Unlike the other entries this value is a number string, not a true/false flag.
            ControlParams.Add("Interval", "150");
        }

        /// <summary>
        /// 打开端口
        /// </summary>
        public override void Open()
        {
            try
            {
                // A new port object is built on every call; a port that is still open is closed
                // first, and the new one is opened only when IsOpened is false.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                // Port settings are read from the fields at this point, so later ScaleInit changes
                // take effect only on the next Open. With ReceivedBytesThreshold at 18, the
                // handler fires once 18 bytes are buffered, fewer than the 26-byte reply it
                // expects.
                SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                //设置buffer阀值
                SerialPortCurrentInstance.ReceivedBytesThreshold = 18;
                //为串口绑定事件处理函数
                SerialPortCurrentInstance.DataReceived += new SerialDataReceivedEventHandler(SerialPortCurrentInstance_DataReceived);

                // The previous port has been closed above, so the new instance is opened here and
                // later writes and closes go through it.
                if (!IsOpened)
                {
                    SerialPortCurrentInstance.Open();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                Log.WriteLog("VivaScale", "请求打开端口状态：" + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits +
                    "状态：" + SerialPortCurrentInstance.IsOpen.ToString());
            }
            catch (Exception ex)
            {
                // When the inner Open throws, for example on a port already in use, IsOpened keeps
                // the false it had, so SendDataToScale then writes nothing.
                Log.WriteLog("VivaScale的打开串口：", IsOpened.ToString() + " 错误:" + ex.ToString());
            }
        }

        /// <summary>
        /// 关闭端口
        /// </summary>
        public override void Close()
        {
            try
            {
                // IsOpened is refreshed from the port itself, so a later Open does not try to
                // close it again.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
            }
            catch
            {
                // Only the IsOpened value at the time of failure is logged, not the exception
                // text.
                Log.WriteLog("VivaScale的关闭串口：", IsOpened.ToString());
            }
        }

        /// <summary>
        /// 初始化电子秤参数
        /// </summary>
        /// <param name="comParams"></param>
        public override void ScaleInit(string[] comParams)
        {

            // A null array is only logged; the code goes on, comParams[0] throws
            // NullReferenceException, and the catch below logs it with no field changed.
            if (comParams == null)
            {
                Log.WriteLog("VivaScale的ScaleInit：", "初始参数为空");
            }
            // Fields are set one by one, so a short or bad array leaves a partial update: with
            // three elements, baud rate, data bits and port name change, then index 3 throws and
            // stop bits and parity keep their old values.
            try
            {
                // Indexes are 0 baud rate, 1 data bits, 2 port name, 3 stop-bit code, 4 parity
                // code; a non-numeric baud rate or data-bit string throws FormatException.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string stopBitsXX = Convert.ToString(comParams[3].ToString());
                string parityX = Convert.ToString(comParams[4].ToString());
                // Codes are "1" One, "2" Two, "3" OnePointFive. "0" (None, which the port refuses)
                // and unknown codes map to One.
                switch (stopBitsXX)
                {
                    case "0":
                        StopBits = StopBits.One;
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
                        StopBits = StopBits.One;
                        break;
                }


                // Parity codes are 0 None, 1 Odd, 2 Even, 3 Mark, 4 Space; any other string falls
                // back to None.
                switch (parityX)
                {
                    case "0":
                        MyParity = Parity.None;
                        break;
                    case "1":
                        MyParity = Parity.Odd;
                        break;
                    case "2":
                        MyParity = Parity.Even;    //偶
                        break;
                    case "3":
                        MyParity = Parity.Mark;
                        break;
                    case "4":
                        MyParity = Parity.Space;    //设置为空格
                        break;
                    default:
                        MyParity = Parity.None;    //设置为无
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("VivaScale", "ScaleInit: " + ex.ToString());
            }
        }

        /// <summary>
        /// 发送查询命令
        /// </summary>
        public override void SendFirstCommandToScale()
        {
            // The query, zero and tare commands share the wrapper 0x04 0x02 … 0x03 and differ only
            // in the two middle bytes: 0x31 0x33 here, 0x31 0x31 for SendZero and 0x31 0x32 for
            // SendTare.
            byte[] buffer = new byte[] { 0x04, 0x02, 0x31, 0x33, 0x03 };
            SendDataToScale(buffer);
        }

        public override void SendTareWeightCommandToScale()
        {
            // Sends the same bytes as SendFirstCommandToScale, so from this class's side the two
            // calls are identical.
            byte[] buffer = new byte[] { 0x04, 0x02, 0x31, 0x33, 0x03 };
            SendDataToScale(buffer);
        }

        /// <summary>
        /// 发送字节数据
        /// </summary>
        /// <param name="buffer">字节数据</param>
        public override void SendDataToScale(byte[] buffer)
        {
            try
            {
                // While the port is closed the write is skipped without a log entry, so commands
                // sent before Open are lost.
                if (IsOpened)
                {
                    //写入串口
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                // Write failures, such as a timeout, are logged with the bytes turned into text
                // and are not passed to the caller.
                String BufferString = CharTranslateUtil.BytesToString(buffer);
                Log.WriteLog("VivaScale的发送命令状态：", "命令发送失败" + BufferString);
            }
        }

        private void SerialPortCurrentInstance_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // The 50 ms pause lets more of the reply reach the buffer, since the event can
                // fire after only 18 of the 26 expected bytes; ReadExisting returns just what has
                // arrived by then.
                Thread.Sleep(50);
                string rbuf = SerialPortCurrentInstance.ReadExisting();

                Log.WriteLog("获取数据：" + rbuf);

                // This local array hides the SaveData field, so parsing does not touch the field.
                byte[] SaveData = CharTranslateUtil.StrToAsciiByte(rbuf);
                // A reply is accepted only when it is 26 bytes long, starts with byte 2 and ends
                // with byte 3; anything else, such as a reply split across two events, is dropped
                // and all state keeps its previous values.
                if (!string.IsNullOrEmpty(rbuf) && SaveData[0].ToString() == "2" && SaveData[SaveData.Length - 1].ToString() == "3" && SaveData.Length == 26)
                {
                    // Both branches of the zero test end in break, so the body runs once, with i =
                    // 0, and reads bytes 6 to 10.
                    for (int i = 0; i < SaveData.Length; i++)
                    {
                        SaveData[i] = 0x02;
                        string dataTool = CharTranslateUtil.AsciiByteToStr(new byte[] { SaveData[i + 6], SaveData[i + 7], SaveData[i + 8], SaveData[i + 9], SaveData[i + 10] });


                        string H = dataTool.Substring(0, 2);
                        string J = dataTool.Substring(2, 3);
                        // The five weight characters get a point after the second: "01250" becomes
                        // "01.250", parsed as 1.250.
                        dataTool = H + "." + J;

                        // Fixed patterns replace the digits when the weight is out of range: all ^
                        // for over range, all u for under range.
                        if (dataTool.Trim() == "^^.^^^")
                        {
                            //超出秤量程
                            IsOverLoad = true;
                            IsStable = false;
                        }
                        else
                        {
                            IsOverLoad = false;
                        }

                        if (dataTool.Trim() == "uu.uuu")
                        {
                            //重量不足
                            IsBelowLoad = true;
                            IsStable = false;
                        }
                        else
                        {
                            IsBelowLoad = false;
                        }
                        // While over or under range, WeightOut keeps the last good weight, and the
                        // zero test below uses that old value.
                        if (!string.IsNullOrEmpty(dataTool) && IsOverLoad == false && IsBelowLoad == false)
                        {
                            // Convert.ToDecimal uses the current culture's number format; a string
                            // that is not a number throws and is logged by the catch at the end.
                            WeightOut = Convert.ToDecimal(dataTool);
                        }

                        //稳定无零位标识 
                        if (WeightOut == 0)
                        {
                            // IsZero follows the parsed weight only; no separate zero mark is read
                            // from the frame.
                            IsZero = true;
                            break;
                        }
                        else
                        {
                            IsZero = false;
                            break;
                        }

                    }

                    //判断稳定
                    string zdString = rbuf.Substring(4, 1);

                    // Character 4 of the reply gives stability: "0" stable, "1" not stable,
                    // anything else leaves IsStable as it was. It is applied after the range
                    // tests, so it can set IsStable back to true after an over- or under-range
                    // frame.
                    if (zdString == "0")
                    {
                        IsStable = true;
                    }
                    else if (zdString == "1")
                    {
                        IsStable = false;
                    }
                }

            }
            catch (Exception exp)
            {
                // Parse failures are only logged; flags set before the throw remain, giving a
                // partly updated state.
                Log.WriteLog("VivaScale：", "取重异常" + exp.ToString());
            }
        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // Each call makes a new dictionary holding a snapshot of the state the receive handler
            // writes; booleans come out as "True" or "False" and the weight in the current
            // culture's format.
            dictParams = new Dictionary<string, string>();

            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", WeightOut.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }

        /// <summary>
        /// 点击置零方法
        /// </summary>
        public override void SendZero()
        {
            // Written only while the port is open; the log entry below is made either way.
            byte[] buffer = new byte[] { 0x04, 0x02, 0x31, 0x31, 0x03 };
            SendDataToScale(buffer);

            Log.WriteLog("VivaScale：", "置零");
        }

        /// <summary>
        /// 点击去皮方法
        /// </summary>
        public override void SendTare(string rbuf)
        {
            byte[] buffer = new byte[] { 0x04, 0x02, 0x31, 0x32, 0x03 };
            SendDataToScale(buffer);

            Log.WriteLog("VivaScale：", "去皮");
        }

        /// <summary>
        /// 发送单价计算合计金额
        /// </summary>
        /// <param name="priceParams"></param>
        public override void SendPriceCommandToScale(string priceParams)
        {
            // A null or empty price becomes "0.0", which ends as six zero digits.
            if (priceParams == null || priceParams == "")
            {
                priceParams = "0.0";
            }

            string[] prices = priceParams.Split(new char[] { '.' });
            // The integer part is left-padded to four digits and cut to its first four characters:
            // "12" becomes "0012", but "12345" becomes "1234".
            string datas = prices[0].PadLeft(4, '0').Substring(0, 4);
            string dataFloat = "00";
            if (prices.Length == 1)
            {
                dataFloat = "00";
            }
            else if (prices.Length == 2)
            {
                // The fraction is right-padded or cut to two digits: "5" gives "50", "678" gives
                // "67"; with more than one point the fraction stays "00".
                dataFloat = (prices[1].ToString()).PadRight(2, '0').Substring(0, 2);
            }
            // datas is always four characters and dataFloat two, so the result is six digits; for
            // example "12.5" gives "001250".
            priceParams = datas + dataFloat;

            string price = priceParams;
            int price1 = 0;
            int price2 = 0;
            int price3 = 0;
            int price4 = 0;
            int price5 = 0;
            int price6 = 0;
            if (price.Length == 6)
            {
                // Each character is converted by NumberAsciiValue and placed in order, the first
                // digit in buffer[5] and the last in buffer[10].
                price1 = CharTranslateUtil.NumberAsciiValue(price.Substring(0, 1));
                price2 = CharTranslateUtil.NumberAsciiValue(price.Substring(1, 1));
                price3 = CharTranslateUtil.NumberAsciiValue(price.Substring(2, 1));
                price4 = CharTranslateUtil.NumberAsciiValue(price.Substring(3, 1));
                price5 = CharTranslateUtil.NumberAsciiValue(price.Substring(4, 1));
                price6 = CharTranslateUtil.NumberAsciiValue(price.Substring(5, 1));
            }
            Thread.Sleep(50);
            // Layout: the header 0x04 0x02 0x30 0x31, 0x1B at indexes 4 and 11 around six price
            // slots at 5 to 10, and 0x03 at the end.
            byte[] buffer = new byte[] { 0x04, 0x02, 0x30, 0x31, 0x1B, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x1B, 0x03 };
            buffer[5] = (byte)price1;
            buffer[6] = (byte)price2;
            buffer[7] = (byte)price3;
            buffer[8] = (byte)price4;
            buffer[9] = (byte)price5;
            buffer[10] = (byte)price6;
            SendDataToScale(buffer);

            // The log shows the six-digit string, not the bytes that were written.
            Log.WriteLog("VivaScale：", "发送单价" + priceParams.ToString());
        }
    }
}
