/*
 * Polls a serial price scale for its weight. ScaleInit and Open set up and open the SerialPort as
 * in KaiShiAcsAB. GetScaleReturnParams then sends the one-byte request, waits 100 ms, reads the
 * buffered reply and hands it to GetWeight. GetWeight turns the reply into a hex string with
 * CharTranslateUtil.StringToHex, recognises a few fixed replies that set MessageOut, and builds a
 * decimal weight from chosen hex digits. The reported weight is what GetWeight returns, IsStable
 * follows whether parsing succeeded, and the other flags pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
namespace CalculateWeightScale
{
    /// <summary>
    /// KaiShi_CAS_PLUS_U215CN
    /// </summary>
    public class KaiShi_CAS_PLUS_U215CN : CalulateWeight
    {
        public static string ScaleNameType = "上海凯士-U215CN-计价秤*KaiShi_CAS_PLUS_U215CN";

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
        /// 皮重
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



        public string SaveData = "";
        /// <summary>
        /// Same defaults as KaiShiAcsAB: under ScaleInit's codes, StopLength "1" is one stop bit
        /// and OddEven "0" is no parity.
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
            // Each key names a form control and each value is "true" or "false": zero and tare
            // buttons are shown, and the tare display and refresh button are hidden. Add throws if
            // a key is already present in the caller's dictionary.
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
            // Only logged; the NullReferenceException from comParams[0] below is what actually
            // stops the setup, and the catch logs it too.
            if (comParams == null)
            {
                Log.WriteLog("KaiShi_CAS_PLUS_U215CN：", "初始参数为空", null);
            }

            try
            {

                // Entries are [0] baud rate, [1] data bits, [2] port name, [3] stop-bit code, [4]
                // parity code. A missing or unparsable entry is caught, and fields set before it
                // keep their new values.
                this.BaudRate = Convert.ToInt32(comParams[0].ToString());
                this.DataBits = Convert.ToInt32(comParams[1].ToString());
                this.PortName = Convert.ToString(comParams[2].ToString());
                string mStopBit = Convert.ToString(comParams[3].ToString());
                string mParity = Convert.ToString(comParams[4].ToString());

                // Codes 0 and 1 give one stop bit, 2 gives two, 3 gives one and a half, and
                // anything else one.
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
                // Codes 0 to 4 select None, Odd, Even, Mark and Space; anything else falls back to
                // None.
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
                Log.WriteLog("KaiShi_CAS_PLUS_U215CN", "ScaleInit: " + ex.ToString(), null);
            }
        }

        public override void SendFirstCommandToScale()
        {  //直接获取重量的命令
                // The same byte GetScaleReturnParams sends on each call, so reading weights does
                // not depend on calling this first.
                byte[] readWeight = { 0x50 };
                SendDataToScale(readWeight);
        }
        public override void SendDataToScale(byte[] buffer)
        {
            try
            {
                // Nothing is written while IsOpened is false, and nothing is logged in that case.
                if (this.IsOpened)
                {
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch 
            {
                Log.WriteLog("KaiShi_CAS_PLUS_U215CN的发送命令状态：", "命令发送失败" + buffer, null);
            }
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        public override void Open()
        {
            try
            {
              
                // A fresh port object is made only when the port is not already open.
                if (!this.IsOpened)
                {
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    // IsOpened follows the real port state, so a failed Open leaves it false and
                    // the next call builds a new SerialPort.
                    this.IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                Log.WriteLog("KaiShi_CAS_PLUS_U215CN" , "请求打开端口状态：" + IsOpened + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits, null);

            }
            catch (Exception ex)
            {
                Log.WriteLog("KaiShi_CAS_PLUS_U215CN","Open打开异常：" + ex.Message, null);
            }
        }

        public override void Close() {
            try
            {
                if (this.IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    // After Close, IsOpen is false, so IsOpened becomes false and a later Open
                    // creates a fresh port.
                    this.IsOpened = this.SerialPortCurrentInstance.IsOpen;
                }
            }
            catch
            {
                Log.WriteLog("KaiShi_CAS_PLUS_U215CN的关闭串口：",this.IsOpened.ToString(), null);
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
            try
            {
                // The reply has already been read by the time of this pause, so it only adds 100
                // ms to the caller's wait and does not change what is parsed.
                System.Threading.Thread.Sleep(100);
                string resultString = CharTranslateUtil.StringToHex(resultByte);

                string sendmsg = string.Format("返回电子秤称重数据：{0}，十六进制数据：{1}", resultByte, resultString);

                // A reply of five '?' characters is reported as unstable, but parsing still goes
                // on, and the slicing below throws, which the caller reports as unstable.
                if (resultString == "3F3F3F3F3F")
                {
                    this.MessageOut = "\n电子秤不稳定，获得称重商品的重量无效。";
                }
                // Two fixed replies and an empty hex string set WeightOut to -1 with a message.
                // GetScaleReturnParams reports this method's return value, not WeightOut, and an
                // empty string returns 0.
                if (resultString == "22020302E303030204B47" || resultString == "22020302E303030" || string.IsNullOrEmpty(resultString))
                {
                    this.WeightOut = -1;
                    this.MessageOut = "\n电子秤称重为0，请检查电子秤是否已放商品。";
                }
                if (!string.IsNullOrEmpty(resultString))
                {                  
                    // Skips the first five hex digits and takes ten; a reply shorter than 15 hex
                    // digits throws here and the caller reports the reading as unstable.
                    string substr = resultString.Substring(5, 10);
                    //取得gross_bytes段子

                    if (!string.IsNullOrEmpty(substr))
                    {                       
                        // Trace with substr "3120303536": Weight1 is "31", which contains a 3, so
                        // it becomes "1". Weight2, Weight3 and Weight4 are the characters at
                        // positions 5, 7 and 9, giving "0", "5" and "6", so converse is "1.056". A
                        // Weight1 without a 3, such as "12", is kept whole and gives "12.056".
                        string Weight1 = substr.Substring(0, 2);
                        if (Weight1.Contains("3") == true)
                        {
                            Weight1 = Weight1.Substring(1, 1);
                        }
                        string PlusMinus = substr.Substring(2, 2);
                        string Weight2 = substr.Substring(5, 1);
                        string Weight3 = substr.Substring(7, 1);
                        string Weight4 = substr.Substring(9, 1);

                        string converse = string.Format("{0}.{1}{2}{3}", Weight1, Weight2, Weight3, Weight4);                        
                        // Convert.ToDecimal parses with the current culture's decimal separator,
                        // and the string built above always uses a dot.
                        netWeight = Convert.ToDecimal(converse);
                    }

                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("KaiShi_CAS_PLUS_U215CN", "异常: " + ex.ToString(), null);
                // Logged and rethrown so that GetScaleReturnParams sets IsStable to false.
                throw;
            }

            return netWeight;

            #endregion
        }
        
        /// <summary>
        /// 返回相关参数
        /// </summary>
        /// <param name="dictParams"></param>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            decimal netWeight = 0;
            string SaveData = string.Empty;
            dictParams = new Dictionary<string, string>();
            try
            {
                byte[] readWeight1 = { 0x50 };
                // Polls the scale and gives the reply 100 ms to arrive before reading it.
                SendDataToScale(readWeight1);
                Thread.Sleep(100);

                //获取重量
                string readString= this.SerialPortCurrentInstance.ReadExisting();

                // GetWeight runs before the empty check, so an empty reply first goes through
                // GetWeight's empty-string branch.
                netWeight = this.GetWeight(readString);
                if (!string.IsNullOrEmpty(readString))
                {
                    // Any non-empty reply that parses marks the scale stable; one that does not
                    // parse sets it back to false in the catch below.
                    this.IsStable = true;
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("KaiShi_CAS_PLUS_U215CN", "GetScaleReturnParams: " + ex.ToString(), null);
                this.IsStable = false;
            }
            // Both the log and the Weight entry use the local netWeight, which stays 0 when
            // GetWeight throws. A -1 written to WeightOut does not reach the dictionary.
            Log.WriteLog("KaiShi_CAS_PLUS_U215CN", "重量: " + netWeight.ToString(), null);
            dictParams.Add("IsStable", this.IsStable.ToString());
            dictParams.Add("IsZero", this.IsZero.ToString());
            dictParams.Add("IsSuttle", this.IsSuttle.ToString());
            dictParams.Add("IsOverLoad", this.IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", this.IsBelowLoad.ToString());
            dictParams.Add("Weight", netWeight.ToString());
            dictParams.Add("TareWeight", this.tareWeight.ToString());
            // MessageOut is set by GetWeight but not cleared in this class, so a message from an
            // earlier reply is still returned with later readings.
            dictParams.Add("ErrorMessage", this.MessageOut);
        }
    }
}
