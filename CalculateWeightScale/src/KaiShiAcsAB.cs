/*
 * Drives a serial scale by polling. ScaleInit turns a five-entry string array into port settings,
 * Open creates and opens the SerialPort from them, and SendFirstCommandToScale writes a one-byte
 * request. GetScaleReturnParams reads whatever text is buffered, passes replies of at least 19
 * characters to GetWeight, and reports WeightOut and the flag fields as strings. GetWeight parses
 * the weight from the first seven characters and updates IsStable from a shared history list.
 * ScaleInit has to run before Open, since Open builds the port from the fields it sets.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
namespace CalculateWeightScale
{
    /// <summary>
    /// KaiShiAcsAB
    /// </summary>
    public class KaiShiAcsAB : CalulateWeight
    {
        public static string ScaleNameType = "上海凯士-ACS-AB系列*KaiShiAcsAB";

        public static string ScaleTip =
                "1、端口默认为COM1，可根据情况自行选择\r\n" +
                "2、波特率：9600\r\n" +
                "3、数据位：8位\r\n" +
                "4、停止位：1个\r\n" +
                "5、奇偶校验：无";
        /// <summary>
        /// 稳定标志
        /// </summary>
        public bool IsStable = false;
       
        /// <summary>
        /// Not assigned anywhere in this class, so TareWeight is reported as 0 unless other code
        /// sets it.
        /// </summary>
        public decimal tareWeight;

        /// <summary>
        /// 零位标志
        /// </summary>
        public bool IsZero;
        /// <summary>
        /// 净重标志
        /// </summary>
        public bool IsSuttle;
        /// <summary>
        /// 超重标志
        /// </summary>
        public bool IsOverLoad;
        /// <summary>
        /// 欠载标志
        /// </summary>
        public bool IsBelowLoad;

        /// <summary>
        /// History of weights used to decide IsStable; GetWeight appends to it and empties it once
        /// it holds more than 1024 entries.
        /// </summary>
        private List<decimal> Arry = new List<decimal>() { };



        public string SaveData = "";
        /// <summary>
        /// Under ScaleInit's codes, StopLength "1" means one stop bit and OddEven "0" means no
        /// parity.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> myDict = new Dictionary<string, string>()
            {
                {"WeighPort", "COM1"},
                {"BaudRate", "9600"},
                {"DataLength", "8"},
                {"StopLength", "1"},
                {"OddEven", "0"},
            };
            return myDict;
        }

        #region + UIControl(Dictionary<string, string> ControlParams)方法
        /// <summary>
        /// UIControl
        /// </summary>
        /// <param name="ControlParams"></param>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            //键的标识在Form接受类里面写好的
            ControlParams.Add("PanelWeightState", "true");
            // Add throws ArgumentException if the caller's dictionary already holds any of these
            // keys, so it has to be passed in without them. Every value is a string, including the
            // "200" for Interval.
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
        #endregion



        public override void ScaleInit(string[] comParams)
        {
            // A null array is only logged. Execution goes on, comParams[0] then throws
            // NullReferenceException, and the catch below logs it, leaving every port field
            // unchanged.
            if (comParams == null)
            {
                Log.WriteLog("KaiShiAcsAB的ScaleInit：", "初始参数为空", null);
            }
               
            try
            {

                // Expected order is [0] baud rate, [1] data bits, [2] port name, [3] stop-bit
                // code, [4] parity code. If an entry is missing or a number does not parse, the
                // catch logs it. Fields assigned before the failing entry keep their new values,
                // and later ones keep their old values.
                this.BaudRate = Convert.ToInt32(comParams[0].ToString());
                this.DataBits = Convert.ToInt32(comParams[1].ToString());
                this.PortName = Convert.ToString(comParams[2].ToString());
                string mStopBit = Convert.ToString(comParams[3].ToString());
                string mParity = Convert.ToString(comParams[4].ToString());

                // Stop bit codes are 1 One, 2 Two, 3 OnePointFive; 0 and anything else become
                // One, as SerialPort refuses None when the port is opened.
                switch (mStopBit)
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
                // Parity codes 0 to 4 select None, Odd, Even, Mark and Space; any other string
                // falls back to None.
                switch (mParity)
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
                Log.WriteLog("KaiShiAcsAB", "ScaleInit: " + ex.ToString(), null);
            }
        }

        public override void SendFirstCommandToScale()
        {  //直接获取重量的命令
                // The request is the single byte 0x50; the reply is not read here but by the next
                // GetScaleReturnParams call.
                byte[] readWeight = { 0x50 };
                SendDataToScale(readWeight);
        }
        public override void SendDataToScale(byte[] buffer)
        {
            try
            {
                // Writes are skipped silently while IsOpened is false, so a command sent before
                // Open succeeds is lost.
                if (this.IsOpened)
                {
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch 
            {
                // Concatenating the array puts its type name in the log, not its bytes.
                Log.WriteLog("KaiShiAcsAB的发送命令状态：", "命令发送失败" + buffer, null);
            }
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        public override void Open()
        {
            try
            {
              
                // A new SerialPort is created only when the port is not already open.
                if (!this.IsOpened)
                {
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    // IsOpened mirrors the real port state. After a failed Open it stays false, so
                    // the next call tries again with a new SerialPort.
                    this.IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                Log.WriteLog("KaiShiAcsAB" , "请求打开端口状态：" + IsOpened + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits, null);

            }
            catch (Exception ex)
            {
                Log.WriteLog("KaiShiAcsAB","Open打开异常：" + ex.Message, null);
            }
        }

        public override void Close() {
            try
            {
                if (this.IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    // After Close, IsOpen reads false, so IsOpened becomes false and a later Open
                    // builds a new port.
                    this.IsOpened = this.SerialPortCurrentInstance.IsOpen;
                }
            }
            catch
            {
                Log.WriteLog("KaiShiAcsAB的关闭串口：",this.IsOpened.ToString(), null);
            }
        }

        /// <summary>
        /// 获取电子秤的重量
        /// </summary>
        /// <param name="resultByte">字符串串</param>
        /// <returns></returns>
        private decimal GetWeight(string resultByte)
        {

            #region netWeight

            decimal netWeight = 0;
            Log.WriteLog("KaiShiAcsAB","获取数据: " + resultByte, null);

         //字符串截取
            string s1 = "";
            string s2 = "";
            string s3 = "";
            string s = "";
            try
            {
                
          
            // Takes the first seven characters and trims them; the only caller passes at least 19
            // characters, so this Substring cannot run short.
            s = resultByte.Substring(0, 7).Trim();

            // Four digits become one integer digit and three decimals, so "1234" gives 1.234. Five
            // digits give two and three, so "12345" gives 12.345. Any other trimmed length leaves
            // the result at 0, and non-numeric digits throw.
            if (s.Length == 4)
            {
                s1 = s.Substring(0, 1);
                s2 = s.Substring(1, 3);
                s3 = s1 + "." + s2;
                netWeight = Convert.ToDecimal(s3);
            }

            if (s.Length == 5)
            {
                s1 = s.Substring(0, 2);
                s2 = s.Substring(2, 3);
                s3 = s1 + "." + s2;
                netWeight = Convert.ToDecimal(s3);
            }

                // Same rule as the other scale classes: the history is cleared after 1024 entries,
                // then the entries four back and last are compared, and a drift of at most 0.002
                // marks the scale stable.
                if (Arry.Count > 1024)
                {
                    Arry.Clear();
                }
                if (Arry.Count >= 4)
                {
                    decimal weightDrift = System.Math.Abs(Arry[Arry.Count - 4] - Arry[Arry.Count - 1]);
                    IsStable = (weightDrift <= 0.002M);
                }
                Arry.Add(WeightOut);


                Log.WriteLog("KaiShiAcsAB", "重量: " + netWeight.ToString(), null);
            }
            catch (Exception ex)
            {
                Log.WriteLog("KaiShiAcsAB", "1111: " + ex.ToString(), null);
                // Logged here and rethrown so that GetScaleReturnParams can set IsStable to false.
                throw;
            }
            return netWeight;

            #endregion
        }
        
        /// <summary>
        /// 返回相关参数给界面
        /// </summary>
        /// <param name="dictParams"></param>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            string SaveData = string.Empty;
            dictParams = new Dictionary<string, string>();
            try
            {
                // Reads what is buffered without sending a request itself, so a reply is there
                // only if SendFirstCommandToScale ran early enough before this call.
                string readString = this.SerialPortCurrentInstance.ReadExisting();
                // A shorter reply has already been taken from the buffer by ReadExisting and is
                // dropped. WeightOut keeps its previous value, and the calling thread waits 100
                // ms.
                if (!string.IsNullOrEmpty(readString) && readString.Length >= 19)
                {
                    WeightOut = this.GetWeight(readString);
                }
                else
                {
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("KaiShiAcsAB", "GetScaleReturnParams: " + ex.ToString(), null);
                // A read or parse failure clears IsStable, but the dictionary is still filled with
                // the other last-known values.
                this.IsStable = false;
            }
            dictParams.Add("IsStable", this.IsStable.ToString());
            dictParams.Add("IsZero", this.IsZero.ToString());
            dictParams.Add("IsSuttle", this.IsSuttle.ToString());
            dictParams.Add("IsOverLoad", this.IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", this.IsBelowLoad.ToString());
            dictParams.Add("Weight", this.WeightOut.ToString());
            dictParams.Add("TareWeight", this.tareWeight.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
        }
    }
}
