/*
 * Drives a serial price scale: it turns a string array into port settings, opens and closes one
 * SerialPort, and on each poll parses the newest comma-separated frame into a weight and status
 * flags for the host. ScaleInit must run before Open, and Open before GetScaleReturnParams,
 * because the port is built from fields that ScaleInit sets and the poll reads from that port.
 * State carries over between polls: SaveData holds the unterminated tail of one read for the next,
 * and the zero and tare flags keep their last values unless a frame or an empty read changes them.
 * UIControl and the static members give the host form its control visibility, default settings and
 * poll interval.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace CalculateWeightScale
{
    /// <summary>
    ///麟罗-ACS-15-计价秤-*
    /// </summary>
    public class LinLuoAcs_15 : CalulateWeight
    {
        /// <summary>
        /// 股东必须创建与类名相同的名字的静态描述，该描述包含Ｗｉｎｆｏｒｍ加载时显示的类型名字
        /// </summary>
        public static string ScaleNameType = "麟罗-ACS-15-计价秤*LinLuoAcs_15";
        /// <summary>
        /// 参数设置提示
        /// </summary>
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、数据位：8位\r\n4、停止位：1个\r\n5、奇偶校验：无\r\n注意：打印使用指令打印，可根据情况自行选择";

        /// <summary>
        /// 皮重
        /// </summary>
        public decimal tareWeight = 0;

        /// <summary>
        /// 是否稳定，False:不稳定 True:稳定
        /// </summary>
        public bool IsStable;

        /// <summary>
        /// 是否归零，False:未归零 True:归零
        /// </summary>
        public bool IsZero;

        /// <summary>
        /// 是否有皮重，False:未设置皮重 True:设置皮重
        /// </summary>
        public bool IsSuttle;

        /// <summary>
        /// 是否超载，False:未超载 True:超载
        /// </summary>
        public bool IsOverLoad;

        /// <summary>
        /// 是否低载，False:未低载 True:低载
        /// </summary>
        public bool IsBelowLoad;
        /// <summary>
        /// 如果上一次的数据长度不够了，保存起来
        /// </summary>
        public string SaveData = string.Empty;
        /// <summary>
        /// 返回电子秤默认参数
        /// Win提供默认的参数设置
        /// </summary>
        /// <returns></returns>
        public static Dictionary<String, String> defaultArguments()
        {
            // Keys here are named, while ScaleInit reads a positional array (baud, data bits,
            // port, stop, parity). OddEven "0" maps to Parity.None in that switch.
            Dictionary<String, String> defaultDict = new Dictionary<String, String>();
            defaultDict.Add("WeighPort", "COM1");
            defaultDict.Add("BaudRate", "9600");
            defaultDict.Add("DataLength", "8");
            defaultDict.Add("StopLength", "1");
            defaultDict.Add("OddEven", "0");
            return defaultDict;
        }

        /// <summary>
        /// 动态控制界面控件属性
        /// 默认情况下所有的控制都为true,如果有控件不需要，可定义new Dictionary<string,bool>"字段，false"控制
        /// </summary>
        /// <param name="ControlParams"></param>
        public override void UIControl(Dictionary<String, String> ControlParams)
        {
            // Each entry uses Add, so the dictionary passed in must not already hold any of these
            // keys, or ArgumentException is thrown. Visibility values are the strings "true" and
            // "false", and Interval is in milliseconds.
            ControlParams.Add("PanelWeightState", "true");    //称重状态,数据面板
            ControlParams.Add("PanelWeightData", "true");    //称重状态,数据面板
            ControlParams.Add("PanelWeightButton", "false");    //称重状态,数据面板
            ControlParams.Add("lblWeightState", "true");       //称重状态，标签
            ControlParams.Add("plStable", "true");             //稳定待机，颜色版
            ControlParams.Add("lblStable", "true");            //稳定待机，标签
            ControlParams.Add("plZero", "true");               //零点，颜色版
            ControlParams.Add("lblZero", "true");              //零点，标签
            ControlParams.Add("plSuttle", "true");             //皮重，颜色版
            ControlParams.Add("lblSuttle", "true");            //皮重，标签
            ControlParams.Add("lblScaleWeight", "true");       //称重,标签
            ControlParams.Add("lblNumScaleWeight", "true");    //称重,值
            ControlParams.Add("lblTareWeight", "false");       //皮重,标签
            ControlParams.Add("lblNumTareWeight", "false");    //皮重,值
            ControlParams.Add("btnRefWeight", "false");         //启动读秤，按钮
            ControlParams.Add("SendZero", "false");            //归零
            ControlParams.Add("SendTare", "false");          //去皮
            ControlParams.Add("CleanTare", "false");          //清皮
            ControlParams.Add("Interval", "300");            //时间，间隔毫秒数
        }

        /// <summary>
        /// 初始化电子秤
        /// </summary>
        /// <param name="comParams">电子秤设置参数集合
        /// 线材电子秤：波特率、数据位、COM口、停止位、奇偶校验
        /// 以及相关参数设置
        /// </param>
        public override void ScaleInit(string[] comParams)
        {
            // A null array is only logged. Execution goes on, comParams[0] throws inside the try,
            // and the catch logs it, so the previous port settings stay in place.
            if (comParams == null)
            {
                Log.WriteLog("LinLuoAcs_15的ScaleInit：", "初始参数为空");
            }
            try
            {
                // Fewer than five elements throws IndexOutOfRangeException, and non-numeric baud
                // or data bits throws FormatException. Both are caught below, and any field
                // assigned before the failure keeps its new value.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string stopSt = Convert.ToString(comParams[3].ToString());
                string ParitySt = Convert.ToString(comParams[4].ToString());

                // Stop-bit codes are 1 one, 2 two, 3 one-and-a-half. Code 0 (none, which the port
                // refuses) and any other code fall back to one.
                switch (stopSt)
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

                // Parity codes are 0 none, 1 odd, 2 even, 3 mark and 4 space; anything else falls
                // back to none. For example, "2" gives Parity.Even.
                switch (ParitySt)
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
                // A failure part-way through leaves a mix of new and old settings, because the
                // fields are assigned one at a time.
                Log.WriteLog("LinLuoAcs_15", "ScaleInit: " + ex.ToString());
            }
        }
        /// <summary>
        /// 打开秤的组口
        /// 修改电子秤的状态是否打开
        /// </summary>
        public override void Open()
        {
            try
            {
                // A new SerialPort is created and opened only while IsOpened is false.
                if (!IsOpened)
                {
                    // The port is built from the fields set by ScaleInit. If Open throws, IsOpened
                    // stays false, but SerialPortCurrentInstance already refers to the new,
                    // unopened port.
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    // IsOpened is copied from the port's real state rather than set to true, so it
                    // matches what the driver reports.
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                Log.WriteLog("LinLuoAcs_15", "请求打开端口状态：" + IsOpened + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits);
            }
            catch (Exception ex)
            {
                Log.WriteLog("LinLuoAcs_15", "Open打开异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 关闭秤的串口
        /// 修改电子秤为关闭状态
        /// </summary>
        public override void Close()
        {
            try
            {
                // After Close, IsOpened again mirrors the port, so a later Open builds a fresh
                // SerialPort.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
            }
            catch
            {
                Log.WriteLog("LinLuoAcs_15的关闭串口：", this.IsOpened.ToString());
            }
        }

        /// <summary>
        /// 获取重量数据
        /// </summary>
        /// <param name="dictParams">称重、皮重、稳定、归零、皮重设置、超载、低载状态及错误信息提示</param>
        public override void GetScaleReturnParams(out Dictionary<String, String> dictParams)
        {
            decimal dWeight = 0;
            string result = string.Empty;
            dictParams = new Dictionary<String, String>();
            try
            {
                // ReadExisting returns whatever is buffered without waiting, so one read can hold
                // several frames, part of a frame, or nothing. If no port was ever created, the
                // null reference is caught and the weight stays 0.
                string resultValue = this.SerialPortCurrentInstance.ReadExisting();
                Log.WriteLog("LinLuoAcs_15的GetWeight.resultValue",
                 "电子秤返回数据" + resultValue);
               
                    // WeightOut receives the same value that goes into the dictionary.
                    dWeight = WeightOut = this.GetWeight(resultValue);
            }
            catch (Exception ex)
            {
                Log.WriteLog("LinLuoAcs_15", "GetScaleReturnParams: " + ex.ToString());
            }

            // These entries are added after the try, so the dictionary has every key even when
            // reading fails. Because it is new on each call, Add cannot hit a duplicate.
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", dWeight.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }

        /// <summary>
        /// 取数据值
        /// </summary>
        /// <param name="resultValue"></param>
        /// <returns></returns>
        private decimal GetWeight(string resultValue)
        {
            // Stability is cleared on every call, so a poll without a usable frame reports
            // unstable.
            this.IsStable = false;
            decimal weight=0;
            // Empty input only clears flags and is still processed. If SaveData holds text, that
            // text alone is reparsed below.
            if (string.IsNullOrEmpty(resultValue))
            {
                Log.WriteLog("LinLuoAcs_15的GetWeight.resultValue",
                 "电子秤返回数据有问题" + resultValue);
                this.IsStable = false;
                this.IsZero = false;
                this.IsSuttle = false;
            }
            try
            {
                Log.WriteLog("GetWeight", " SaveData获取: " + SaveData);
                Log.WriteLog("GetWeight", " resultValue: " + resultValue);
                if (SaveData.Length > 0)
                {
                    // The kept tail is joined to the new read. For example, "ST,NT,+000.0"
                    // followed by "75 kg,09:41:20\r\n" rebuilds the full frame.
                    resultValue = SaveData + resultValue;
                }
                // Splitting on '\n' leaves a '\r' at the end of each piece. For "A\r\nB" the
                // pieces are "A\r" and "B", and SaveData becomes "B"; input ending in '\n' leaves
                // SaveData empty.
                string[] values = resultValue.Split('\n');
                // The text after the last '\n' is a frame not yet ended; it is kept so the next
                // read starts with it.
                SaveData = values[values.Length - 1];
                // Scanning from the end picks the newest piece with a comma and at least 15
                // characters. The unterminated tail is also a candidate.
                for (int i = values.Length - 1; i >= 0; i--)
                {
                    if (values[i].Contains(',') && values[i].Length >= 15)
                    {
                        //返回指令
                        //ST,NT,+000.075 kg,09:41:20\r\n
                        #region 返回的数据值
                        string str = values[i].ToString();
                        // Fields are status, tare flag and weight with unit. A frame with fewer
                        // than three fields, or a weight field under 8 characters, throws and is
                        // caught, so GetWeight returns 0.
                        string[] s = str.Split(',');  //按逗号拆分
                        string IsStale = s[0].Trim();   //ST
                        string suttleFlag = s[1].Trim();  //NT
                        // The first 8 characters hold the sign and seven digit positions:
                        // "+000.075 kg" gives "+000.075".
                        string result = s[2].Substring(0, 8).Trim(); //+000.075  kg 重量
                        IsStable = IsStale == "ST" ? true : false;
                        // The zero flag comes from the parsed value, not from a status code. Text
                        // that is not numeric throws here, and GetWeight then returns 0 as an
                        // unstable reading.
                        IsZero = Convert.ToDecimal(result.Replace(" ", "")) == 0 ? true : false;
                        // NT marks that a tare is set.
                        IsSuttle = suttleFlag == "NT" ? true : false;
                        if (!string.IsNullOrEmpty(result))//判断result结果是否为空
                        {
                            // For negative readings, spaces between the sign and digits are
                            // removed before conversion. For example, "- 00.075" becomes
                            // "-00.075", which gives -0.075.
                            if (result.Contains("-"))
                            {
                                result = result.Replace(" ", "");
                            }
                            weight = Convert.ToDecimal(result);
                        }
                        #endregion
                        // Only the newest qualifying frame is used; older frames in the same read
                        // are dropped.
                        break;
                    }
                }
                Log.WriteLog("GetWeight", " SaveData保存: " + SaveData);

                Log.WriteLog("GetWeight", " weight: " + weight);
                // If no piece qualifies, the result is 0 with IsStable false, and the zero and
                // tare flags are left as they were.
                return weight;
            }
            catch (Exception ex)
            {
                Log.WriteLog("LinLuoAcs_15", " GetWeight: " + ex.ToString());
                // SaveData was already updated before parsing, so a frame that fails to parse is
                // not retried on the next read.
                this.IsStable = false;
                return 0;
            }

        }
    }
}
