/*
 * Drives a scale over a serial port that sends weights as text. ScaleInit turns a positional
 * string array into baud rate, data bits, port name, stop bits and parity. Open builds the
 * SerialPort from those values. GetScaleReturnParams reads whatever text has arrived, parses the
 * leading weight field and reports it with the status flags as a string dictionary. The factory
 * finds this class by reflection, reads ScaleNameType, ScaleTip and defaultArguments by name, and
 * calls ScaleInit before Open. SendFirstCommandToScale writes one fixed byte through
 * SendDataToScale, which does nothing while the port is closed.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace CalculateWeightScale
{
    public class DaHua_30AB : CalulateWeight
    {
        #region 变量
        /// <summary>
        /// The factory splits this at '*'. The part before is the display name, and the part after
        /// must equal the class name, because GetInstance matches types by name.
        /// </summary>
        public static string ScaleNameType = "大华-ASC-30AB-计价秤*DaHua_30AB";
        /// <summary>
        /// Returned unchanged by the factory's GetTipContents when this scale type is asked for.
        /// </summary>
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、数据位：8位\r\n4、停止位：1个\r\n5、奇偶校验：无";

        /// <summary>
        /// Every frame that parses sets this true, and a read or parse that throws sets it false. A
        /// read that is too short leaves the previous value.
        /// </summary>
        public bool IsStable;

        /// <summary>
        /// Only read in this class, where GetScaleReturnParams reports it as TareWeight.
        /// </summary>
        public decimal tareWeight;
        //枚举零位状态
        public bool IsZero;

        //枚举去皮状态
        public bool IsSuttle;

        //超载状态
        public bool IsOverLoad;

        //低载状态
        public bool IsBelowLoad;

        //缓存上次的数据
        public string SaveData = "";

        #endregion

        public DaHua_30AB()
        {
        }
        /// <summary>
        /// Found by name through reflection in the factory's GetScaleSetting. ScaleInit does not
        /// read these keys; it reads a positional array in the order baud rate, data bits, port,
        /// stop-bit code, parity code.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> dictArgument = new Dictionary<string, string>
            {
                { "WeighPort","COM1"},
                { "BaudRate","9600"},
                { "DataLength","8"},
                { "StopLength","1"},
                { "OddEven","0"}
            };
            return dictArgument;
        }

        #region Override Method

        /// <summary>
        /// Every entry is added with Add, so ControlParams must not already hold these keys.
        /// Filling the same dictionary after the factory's DefaultUIControl throws
        /// ArgumentException. Interval is 200 here, against 1000 in the default set.
        /// </summary>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            #region UI配置参数

            ControlParams.Add("PanelWeightState", "true");
            ControlParams.Add("PanelWeightData", "true"); ;
            ControlParams.Add("PanelWeightButton", "true"); ;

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
            #endregion
        }

        /// <summary>
        /// 根据电子秤通信参数设置电子秤
        /// </summary>
        /// <param name="comParams"></param>
        public override void ScaleInit(String[] comParams)
        {
            // A null array is only logged here. The first index below then throws, the catch logs
            // it, and every port setting keeps its earlier value.
            if (comParams == null)
            {
                Log.WriteLog("DaHua_30AB的ScaleInit：", "初始参数为空", null);
            }
            try
            {

                // Positions are fixed: 0 baud rate, 1 data bits, 2 port name, 3 stop-bit code, 4
                // parity code. Too few entries, or baud and data bits that are not numbers, throw
                // into the catch, and fields assigned before the failure keep their new values.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string StopBit = Convert.ToString(comParams[3].ToString());
                string ParitySetting = Convert.ToString(comParams[4].ToString());

                switch (StopBit)
                {
                    case "0":
                        // Stop bits "0" and unknown codes map to StopBits.One, as SerialPort
                        // rejects None.
                        StopBits = StopBits.One;
                        break;
                    case "1":
                        StopBits = StopBits.One;
                        break;
                    case "2":
                        StopBits = StopBits.Two;
                        break;
                    // Code 3 selects one and a half stop bits, and code 2 selects two.
                    case "3":
                        StopBits = StopBits.OnePointFive;
                        break;
                    default:
                        StopBits = StopBits.One;
                        break;
                }

                // Parity codes 0 to 4 map to None, Odd, Even, Mark and Space. Anything else falls
                // back to None, the same as the OddEven default of 0.
                switch (ParitySetting)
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
                Log.WriteLog("DaHua_30AB", "ScaleInit: " + ex.ToString(), null);
            }
        }


        /// <summary>
        /// 发送请求取重命令
        /// </summary>
        public override void SendFirstCommandToScale()
        {
            // Written only while IsOpened is true. A failed write is logged, not thrown.
            Byte[] firstCmd = { 80 };
            SendDataToScale(firstCmd);
        }

        /// <summary>
        /// 发送数据到电子秤
        /// </summary>
        /// <param name="buffer">待发送数据</param>
        public override void SendDataToScale(Byte[] buffer)
        {
            try
            {
                // This guard turns any call made before Open, or after Close, into a no-op instead
                // of a write to a missing or closed port.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                Log.WriteLog("DaHua_30AB的发送命令状态：", "命令发送失败" + buffer, null);
            }
        }


        /// <summary>
        /// 打开端口
        /// </summary>
        public override void Open()
        {
            try
            {
                // A new SerialPort is built only when none is open, so a second Open keeps the
                // port that is already open.
                if (!IsOpened)
                {
                    // The constructor order is port, baud, parity, data bits, stop bits, all taken
                    // from the fields that ScaleInit filled in.
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    // If Open throws, this line is skipped and IsOpened stays false, so the next
                    // Open builds a new port and tries again.
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                // Logged on every call, including when the port was already open.
                Log.WriteLog("DaHua_30AB", "请求打开端口状态：" + IsOpened+" "
                   + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits, null);
            }
            catch (Exception ex)
            {
                Log.WriteLog("DaHua_30AB", "Open打开异常：" + ex.Message, null);
            }
        }

        /// <summary>
        /// 关闭端口
        /// </summary>
        public override void Close()
        {
            try
            {
                if (IsOpened)
                {
                    // The SerialPort object is kept after closing. IsOpened is re-read from it,
                    // which makes the next Open build a new one.
                    SerialPortCurrentInstance.Close();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
            }
            catch
            {
                Log.WriteLog("DaHua_30AB的关闭串口：", IsOpened.ToString(), null);
            }
        }

        /// <summary>
        /// Takes the first seven characters, trims them and puts a decimal point three digits from
        /// the right. A four-character field gives one integer digit and a five-character field
        /// gives two; any other length returns 0. Example: '  12345' trims to '12345', becomes
        /// '12.345' and parses to 12.345, and '   1234' gives 1.234.
        /// </summary>
        private decimal GetWeight(string resultByte)
        {
            Log.WriteLog("DaHua_30AB", "获取数据: " + resultByte, null);
            decimal ret = 0;
            string ReStr1 = "";
            string ReStr2 = "";
            string ReStr3 = ""; 

            string newhex = "";

            try
            {
                newhex = resultByte.Substring(0, 7).Trim();


                if (newhex.Length == 4)
                {
                    ReStr1 = newhex.Substring(0, 1);
                    ReStr2 = newhex.Substring(1, 3);
                    ReStr3 = ReStr1 + "." + ReStr2;

                    ret = Convert.ToDecimal(ReStr3);
                }

                if (newhex.Length == 5)
                {
                    ReStr1 = newhex.Substring(0, 2);
                    ReStr2 = newhex.Substring(2, 3);
                    ReStr3 = ReStr1 + "." + ReStr2;
                    ret = Convert.ToDecimal(ReStr3);
                } 
                Log.WriteLog("DaHua_30AB", "重量: " + ret, null); 
            }
            catch (Exception ex)
            {
                Log.WriteLog("DaHua_30AB", "1111: " + ex.ToString(), null);
                // Rethrown so that GetScaleReturnParams catches it and sets IsStable to false.
                throw;
            }

            return ret;
        }


        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            dictParams = new Dictionary<string, string>();
            try
            {
                // ReadExisting returns only what is buffered right now, and that text is consumed.
                // If Open never created the port, this line throws and the catch sets IsStable to
                // false.
                string strReturn = SerialPortCurrentInstance.ReadExisting(); ;
                // Text under 19 characters is discarded without parsing, and the call then sleeps
                // 100 ms before reporting the earlier values.
                if (!string.IsNullOrEmpty(strReturn) && strReturn.Length >= 19)
                {
                    WeightOut = GetWeight(strReturn);
                    // Any complete frame that parses is reported as stable; the zero, tare and load flags are
                    // never set here.
                    IsStable = true;
                }
                else
                    System.Threading.Thread.Sleep(100);

            }
            catch (Exception ex)
            {
                Log.WriteLog("DaHua_30AB", "GetScaleReturnParams: " + ex.ToString(), null);
                IsStable = false;
            }
            // A new dictionary is built on each call. After a short or failed read, Weight still
            // holds the last value that parsed.
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", WeightOut.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }

        #endregion
    }
}
