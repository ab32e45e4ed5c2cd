/*
 * Drives a weighing scale over a serial port through a poll-and-reply text exchange. ScaleInit
 * turns a positional string array into port settings, and Open builds and opens the SerialPort
 * from them. Each poll of GetScaleReturnParams sends the current tare as an "eco" command, reads
 * whatever reply text is buffered, and splits it into stability, net/gross code and weight. Tare
 * is kept on the PC: SendTare, CleanTare and SendZero only change the cached tareWeight and
 * WeightOut, and the next polled command carries the new tare. ScaleInit must run before Open, and
 * Open before any poll reaches the port.
 */
using System;
using System.Collections.Generic;


namespace CalculateWeightScale
{
    public class BiCai_ECO_ASIA : CalulateWeight
    {

        /// <summary>
        /// Holds the last raw reply read by SendCmdToScale and parsed by GetScaleReturnParams. It
        /// is overwritten only when a read succeeds, so after a failed write the previous reply is
        /// parsed again. Its empty start value splits into a single element, which the parser
        /// skips.
        /// </summary>
        private string resultValue = "";

        /// <summary>
        /// Display text and class name are joined by '*'; the part after it matches this class's
        /// name.
        /// </summary>
        public static string ScaleNameType = "碧彩ECO ASIA-计价秤*BiCai_ECO_ASIA";

        /// <summary>
        /// Lists the same serial settings that defaultArguments returns, then the front-panel menu
        /// steps the operator performs on the scale itself.
        /// </summary>
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n" +
                                        "2、波特率：9600\r\n" +
                                        "3、数据位：8位\r\n" +
                                        "4、停止位：1个\r\n" +
                                        "5、奇偶校验：无\r\n" +
                                        "6、开机后按'扣重'，输入PIN码，缺省值0000，\r\n" +
                                        "   按'保留'和'背光'可以逐个选择菜单模块，\r\n" +
                                        "   选择到F12，切换为bizerb模式，\r\n" +
                                        "   按'归零'退出。";

        /// <summary>
        /// Returns a new dictionary on each call. The codes follow ScaleInit's mapping: StopLength
        /// "1" gives StopBits.One and OddEven "0" gives Parity.None. ScaleInit itself takes a
        /// positional array ordered baud rate, data bits, port, stop bits, parity, which is not the
        /// order of these keys.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            return new Dictionary<string, string>
            {
                { "WeighPort", "COM1"},
                { "BaudRate", "9600"},
                { "DataLength", "8"},
                { "StopLength", "1"},
                { "OddEven", "0"},
            };
        }

        /// <summary>
        /// 页面UI控件控制默认值
        ///     用于不同的秤参数扩展（如显示的控件是否可用，显示值，轮训时间间隔）
        /// </summary>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Dictionary.Add throws ArgumentException on a key already present, so the caller must
            // pass a dictionary that holds none of these keys. The zero and net indicators and the
            // tare labels are hidden, while stability, weight and the zero and tare buttons stay
            // enabled and clear-tare is off.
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
            // Interval is the polling period for this scale: 200 here, against 100 and 300 in the
            // other scale classes.
            ControlParams.Add("Interval", "200");
        }

        /// <summary>
        /// Index 0 is baud rate, 1 data bits, 2 port name, 3 stop-bit code and 4 parity code; all
        /// five must be present.
        /// </summary>
        public override void ScaleInit(string[] comParams)
        {
            // A null array is only logged. The indexing below then throws a
            // NullReferenceException, which the catch logs, so no setting changes.
            if (comParams == null)
            {
                Log.WriteLog("BiCai_ECO_ASIA的ScaleInit：", "初始参数为空");
            }

            // Fields are assigned one by one, so a bad value partway through leaves the earlier
            // fields updated and the rest at their previous values. For example, a non-numeric
            // data-bits entry keeps the new BaudRate but the old PortName.
            try
            {
                this.BaudRate = Convert.ToInt32(comParams[0].ToString());                   // 波特率
                this.DataBits = Convert.ToInt32(comParams[1].ToString());                   // 数据位 
                this.PortName = Convert.ToString(comParams[2].ToString());                  // 串口名

                string sStopBits = Convert.ToString(comParams[3].ToString());                     // 停止位
                string sMyParity = Convert.ToString(comParams[4].ToString());                     // 校验位

                // Stop-bit codes run from "0" to "3"; "0" (None, which the port refuses) and any
                // other value fall back to StopBits.One.
                switch (sStopBits)
                {
                    case "0":
                        this.StopBits = System.IO.Ports.StopBits.One;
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
                        this.StopBits = System.IO.Ports.StopBits.One;
                        break;
                }
                // Codes 0 to 4 map to None, Odd, Even, Mark and Space; any other text falls back
                // to None.
                switch (sMyParity)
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
            }
            catch (Exception ex)
            {
                Log.WriteLog("BiCai_ECO_ASIA", "ScaleInit: " + ex.ToString());
            }
        }

        /// <summary>
        /// 发送初始命令
        /// </summary>
        public override void SendFirstCommandToScale()
        {
            // Goes through SendDataToScale, so the byte is written only once the port is open, and
            // a write error is logged rather than thrown.
            byte[] rbuf = new byte[1] { 0x50 };
            SendDataToScale(rbuf);
        }

        /// <summary>
        /// 发送命令
        /// </summary>
        public override void SendDataToScale(byte[] buffer)
        {
            try
            {
                // While the port is closed, the buffer is dropped without any log entry.
                if (this.IsOpened)
                {
                    this.SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                Log.WriteLog("BiCai_ECO_ASIA的发送命令状态：", "命令发送失败" + buffer);
            }
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        public override void Open()
        {
            try
            {
                // The guard keeps repeat calls from building a second SerialPort on the same name.
                // The constructor takes the values ScaleInit stored, so ScaleInit must run first.
                // IsOpened is copied from the port's real state rather than assumed.
                if (!this.IsOpened)
                {
                    this.SerialPortCurrentInstance = new System.IO.Ports.SerialPort(this.PortName, this.BaudRate, this.MyParity, this.DataBits, this.StopBits);
                    this.SerialPortCurrentInstance.Open();
                    this.IsOpened = this.SerialPortCurrentInstance.IsOpen;
                }

                // Logged on every call, also when the port was already open.
                Log.WriteLog("BiCai_ECO_ASIA", "请求打开端口状态：" + this.IsOpened + " " + this.PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits);
            }
            catch (Exception ex)
            {
                // When opening fails, for example because the port is missing or held by another
                // program, IsOpened stays false. Later sends are then skipped and polls find the
                // port closed.
                Log.WriteLog("BiCai_ECO_ASIA", "Open打开异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public override void Close()
        {
            try
            {
                if (this.IsOpened)
                {
                    // IsOpened is refreshed from the port so a later Open call builds a new
                    // SerialPort instance.
                    this.SerialPortCurrentInstance.Close();
                    this.IsOpened = this.SerialPortCurrentInstance.IsOpen;
                }

            }
            catch
            {
                Log.WriteLog("BiCai_ECO_ASIA的关闭串口：", this.IsOpened.ToString());
            }
        }

        /// <summary>
        /// 获取并解析数据
        /// </summary>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // A fresh dictionary is built on every poll and filled after the try block, so the
            // caller gets all eight keys even when reading or parsing fails.
            dictParams = new Dictionary<string, string>();
            try
            {
                // This checks the SerialPort directly. If Open never created one, the access
                // throws and the catch marks the reading unstable.
                if (this.SerialPortCurrentInstance.IsOpen)
                {
                    // Each poll sends the current tare and reads at once. ReadExisting does not
                    // wait, so resultValue holds whatever reply text had arrived by then.
                    this.SendCmdToScale();
                    string[] result = this.resultValue.Split(',');
                    // A reply such as "ST,NT,2.500kg" splits into the stability code, the
                    // net/gross code and the weight field. With fewer than three fields, every
                    // flag and WeightOut keep their values from the previous poll.
                    if (result.Length > 2)
                    {
                        this.IsSuttle = result[1] == "NT";
                        this.IsStable = result[0] == "ST";
                        // Spaces and the unit are stripped before conversion, so " 1.234kg" gives
                        // 1.234. Text that still does not parse throws, which the catch below
                        // logs, reporting the reading as unstable.
                        this.WeightOut = Convert.ToDecimal(result[2].ToLower().Replace(" ", "").Replace("kg", ""));
                        // Zero is derived from the parsed weight rather than from a code in the
                        // reply.
                        this.IsZero = (this.WeightOut == 0);
                    }
                }

            }
            catch (Exception exec)
            {
                Log.WriteLog("BiCai_ECO_ASIA命令GetScaleReturnParams", "返回电子秤解析后的数据失败: " + exec.ToString());
                // Only stability is reset on failure; zero, net and weight keep their last values.
                this.IsStable = false;
            }

            // Values come from the instance fields, so each key reports the latest state set by
            // any method, including tareWeight as changed by SendTare, CleanTare or SendZero.
            dictParams.Add("IsStable", this.IsStable.ToString());
            dictParams.Add("IsZero", this.IsZero.ToString());
            dictParams.Add("IsSuttle", this.IsSuttle.ToString());
            dictParams.Add("IsOverLoad", this.IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", this.IsBelowLoad.ToString());
            dictParams.Add("Weight", this.WeightOut.ToString());
            dictParams.Add("TareWeight", this.tareWeight.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
        }

        /// <summary>
        /// 清零
        /// </summary>
        public override void SendZero()
        {
            // Nothing is sent to the scale here. Only the cached weight and tare are cleared, and
            // the next SendCmdToScale sends a tare of zero, "eco00000".
            this.WeightOut = 0;
            tareWeight = 0;
        }

        /// <summary>
        /// 去皮
        /// </summary>
        public override void SendTare(string rbuf)
        {
            // Tare accumulates: the current reading is added to the tare already held. With tare
            // 2.5 and reading 3.0 the new tare is 5.5. With reading 8.0 the sum 10.5 exceeds 10,
            // so it is logged and the tare stays 2.5. The rbuf argument is not read.
            decimal tw = tareWeight + WeightOut;
            if (tw > 10)
            {
                Log.WriteLog("BiCai_ECO_ASIA命令SendTare", "去皮: 皮重不能大于10KG，当前皮重" + tw.ToString("f2"));
                return;
            }

            tareWeight = tw;
        }

        /// <summary>
        /// 清皮
        /// </summary>
        public override void CleanTare(string rbuf)
        {
            // Only the local tare is cleared; the scale receives the new value through the next
            // polled command.
            tareWeight = 0;
            Log.WriteLog("BiCai_ECO_ASIA命令CleanTare：", "清皮");
        }

        /// <summary>
        /// 发送皮重命令并读取电子秤数据
        /// </summary>
        public void SendCmdToScale()
        {
            // The tare's decimal text loses its point and is padded to five digits: tare 1.25
            // gives "125", so the command is "eco00125". The digit count follows the decimal's
            // stored scale, so 1.250 gives "eco01250". This conversion runs before the try block,
            // so its exceptions reach the caller, where GetScaleReturnParams catches them.
            string cmd = "eco" + Convert.ToInt32(tareWeight.ToString().Replace(".", "")).ToString("D5");

            try
            {
                if (this.IsOpened)
                {

                    // Write(string) encodes the text with the port's Encoding, which is ASCII
                    // unless changed.
                    this.SerialPortCurrentInstance.Write(cmd);
                    // Reads only what is already buffered. If nothing has arrived yet the result
                    // is an empty string, which GetScaleReturnParams skips.
                    this.resultValue = this.SerialPortCurrentInstance.ReadExisting();
                }
            }
            catch
            {
                Log.WriteLog("BiCai_ECO_ASIA命令SendCmdToScale：", "命令发送失败-eco " + cmd);
            }
        }
    }
}
