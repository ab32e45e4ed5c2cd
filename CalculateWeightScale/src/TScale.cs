/*
 * Reads a scale over a serial port; this class writes nothing to the port and only takes the text
 * it receives. ScaleInit maps a positional string array to port settings, and Open builds the
 * SerialPort. Each poll of GetScaleReturnParams takes all buffered text, and GetWeight splits it
 * on carriage returns and parses the newest usable line: a comma list of state, net/gross code,
 * weight and unit. The class declares its own status and tare fields, which hide the same-named
 * inherited members, so its methods read and write the copies declared here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalculateWeightScale
{
    public class TScale: CalulateWeight
    {
        #region 需要的属性
        /// <summary>
        /// These fields hide the inherited members of the same names. Code that holds the object as
        /// CalulateWeight sees the base copies, not these. Nothing in this class assigns
        /// tareWeight.
        /// </summary>
        public decimal tareWeight = 0M;         // 皮重
        public Boolean IsStable = false;        // 稳定
        public Boolean IsZero = false;          // 0位
        public Boolean IsSuttle = false;        // 皮重
        public Boolean IsOverLoad = false;      // 过载
        public Boolean IsBelowLoad = false;     // 负载

        public string SaveData = "";        //保存数据
        #endregion

        /// <summary>
        /// 电子秤型号名称
        /// </summary>
        public static string ScaleNameType = "台衡-JSC-AHW-15-计价秤*TScale";

        /// <summary>
        /// 电子秤相关使用提示
        /// </summary>
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n" +
                                        "2、波特率：9600\r\n" +
                                        "3、数据位：8位\r\n" +
                                        "4、停止位：1个\r\n" +
                                        "5、奇偶校验：无\r\n" +
                                        "注意：打印使用指令打印，可根据情况自行选择";

        /// <summary>
        /// 返回默认参数值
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
            // The button panel and the zero, tare and clear-tare controls are off, and the tare
            // labels are hidden; Interval is 300. Add throws if the dictionary already holds a
            // key.
            ControlParams.Add("PanelWeightState", "true");
            ControlParams.Add("PanelWeightData", "true");
            ControlParams.Add("PanelWeightButton", "false");
            ControlParams.Add("lblWeightState", "true");
            ControlParams.Add("plStable", "true");
            ControlParams.Add("lblStable", "true");
            ControlParams.Add("plZero", "true");
            ControlParams.Add("lblZero", "true");
            ControlParams.Add("plSuttle", "true");
            ControlParams.Add("lblSuttle", "true");
            ControlParams.Add("lblScaleWeight", "true");
            ControlParams.Add("lblNumScaleWeight", "true");
            ControlParams.Add("lblTareWeight", "false");
            ControlParams.Add("lblNumTareWeight", "false");
            ControlParams.Add("btnRefWeight", "false");
            ControlParams.Add("SendZero", "false");
            ControlParams.Add("SendTare", "false");
            ControlParams.Add("CleanTare", "false");
            ControlParams.Add("Interval", "300");
        }

        /// <summary>
        /// 秤参数初始化
        /// </summary>
        public override void ScaleInit(string[] comParams)
        {
            // Uses the same positional layout as the other serial scale: baud rate, data bits,
            // port name, stop-bit code, parity code. A null array is logged, and the indexing then
            // throws into the catch below, leaving the settings unchanged.
            if (comParams == null)
            {
                Log.WriteLog("TScale的ScaleInit：", "初始参数为空");
            }

            try
            {
                this.BaudRate = Convert.ToInt32(comParams[0].ToString());                   // 波特率
                this.DataBits = Convert.ToInt32(comParams[1].ToString());                   // 数据位 
                this.PortName = Convert.ToString(comParams[2].ToString());                  // 串口名

                string sStopBits = Convert.ToString(comParams[3].ToString());                     // 停止位
                string sMyParity = Convert.ToString(comParams[4].ToString());                     // 校验位

                // Codes 2 and 3 select Two and OnePointFive; 0, 1 and any other text select One.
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
                // Parity codes 0 to 4 map to None, Odd, Even, Mark and Space, and anything else
                // maps to None.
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
                Log.WriteLog("TScale", "ScaleInit: " + ex.ToString());
            }
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        public override void Open()
        {
            try
            {
                // Builds the port only when none is open; IsOpened copies the port's actual state.
                if (!this.IsOpened)
                {
                    this.SerialPortCurrentInstance = new System.IO.Ports.SerialPort(this.PortName, this.BaudRate, this.MyParity, this.DataBits, this.StopBits);
                    this.SerialPortCurrentInstance.Open();
                    this.IsOpened = this.SerialPortCurrentInstance.IsOpen;
                }

                Log.WriteLog("TScale", "请求打开端口状态：" + this.PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits);
            }
            catch (Exception ex)
            {
                // If opening fails, IsOpened stays false and later polls fail inside their own
                // catch, reporting weight 0.
                Log.WriteLog("TScale", "Open打开异常：" + ex.Message);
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
                    // IsOpened is refreshed so a later Open builds a fresh SerialPort.
                    this.SerialPortCurrentInstance.Close();
                    this.IsOpened = this.SerialPortCurrentInstance.IsOpen;
                }

            }
            catch
            {
                Log.WriteLog("TScale的关闭串口：", this.IsOpened.ToString());
            }
        }

        /// <summary>
        /// 获取并解析数据
        /// </summary>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // This local shadows the inherited WeightOut and starts at 0. A poll whose read throws
            // reports weight 0 while the inherited field keeps its last value.
            decimal WeightOut = 0;

            dictParams = new Dictionary<string, string>();
            try
            {
                // ReadExisting returns all text received since the last poll without waiting, so
                // one read may hold several lines or a partial one. GetWeight picks the newest
                // usable line.
                string resultValue = this.SerialPortCurrentInstance.ReadExisting();

                // Every poll's raw text is logged, including empty reads.
                Log.WriteLog("TScale的GetWeight.resultValue", "电子秤返回数据" + resultValue);

                WeightOut = this.GetWeight(resultValue);
                this.WeightOut = WeightOut;
            }
            catch (Exception ex)
            {
                Log.WriteLog("TScale", "GetScaleReturnParams: " + ex.ToString());
            }

            dictParams.Add("IsStable", this.IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", this.IsSuttle.ToString());
            dictParams.Add("IsOverLoad", this.IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", this.IsBelowLoad.ToString());
            dictParams.Add("Weight", WeightOut.ToString());
            // tareWeight is the field declared in this class. Nothing here assigns it, so this
            // entry stays at its initial 0 unless outside code sets it.
            dictParams.Add("TareWeight", this.tareWeight.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
        }

        /// <summary>
        /// 获取电子秤返回的数据（循环）
        /// </summary>
        private decimal GetWeight(string resultValue)
        {



            // IsStable is reset on each call, so a read with no usable line reports unstable and
            // weight 0. IsZero and IsSuttle keep their earlier values in that case.
            this.IsStable = false;
            decimal weight = 0M;

            // Empty input is only logged. It splits into one empty piece that fails the filter
            // below, giving 0.
            if (string.IsNullOrEmpty(resultValue))
            {
                Log.WriteLog("TScale的GetWeight.resultValue", "电子秤返回数据有问题" + resultValue);
            }

            try
            {

                // Lines end in carriage returns. A following line feed stays at the start of the
                // next piece and is removed by the Trim calls on the fields.
                string[] messages = resultValue.Split('\r');

                // Scans from the end so the most recent frame wins. For "ST,GS,
                // 1.250,kg\r\nST,GS,  1.2", the last piece (12 characters with its line feed)
                // fails the length test, and the 16-character line before it is used.
                for (int i = messages.Length - 1; i >= 0; i--)
                {
                    // A line passing this test must still hold four comma fields, or strings[3]
                    // throws and the call returns 0.
                    if ((messages[i].Contains(',')) && (messages[i].Length >= 15))
                    {
                        string current = messages[i].ToString();
                        string[] strings = current.Split(',');
                        string state = strings[0].Trim();
                        string sect = strings[1].Trim();
                        string weights = strings[2].Trim();
                        string kg = strings[3].Trim();
                        // Only the code ST counts as stable; any other state text reads as
                        // unstable.
                        if ((state == "ST"))
                        {
                            this.IsStable = true;
                        }
                        else
                        {
                            this.IsStable = false;
                        }
                        // The weight is converted here before the empty check below. An empty or
                        // non-numeric field therefore throws and returns 0 as an unstable reading.
                        if ((Convert.ToDecimal(weights.Replace(" ", "")) == 0))
                        {
                            this.IsZero = true;
                        }
                        else
                        {
                            this.IsZero = false;
                        }

                        // The NT code sets the net flag; any other code, such as GS, clears it.
                        if ((sect == "NT"))
                        {
                            this.IsSuttle = true;
                        }
                        else
                        {
                            this.IsSuttle = false;
                        }




                        if (string.IsNullOrEmpty(weights))
                            break;

                        // Spaces are removed only from negative values, so "-  0.500" becomes
                        // "-0.500" before conversion.
                        if ((weights.Contains("-")))
                        {
                            weights = weights.Replace(" ", "");
                        }

                        weight = Convert.ToDecimal(weights);
                        // Stops at the first usable line from the end, so older lines in the same
                        // read are ignored.
                        break;
                    }
                }
                return weight;
            }
            catch (Exception ex)
            {
                Log.WriteLog("TScale", "GetWeight: " + ex.ToString());
                // Any parse failure reports unstable with weight 0. IsZero and IsSuttle may
                // already have been updated from the failing line.
                this.IsStable = false;
                return 0M;
            }

        }

    }
}
