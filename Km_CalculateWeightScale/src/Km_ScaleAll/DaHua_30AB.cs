/*
 * Talks to a scale over a serial port and turns the text the scale sends into a decimal weight and
 * a status dictionary. ScaleInit stores the port settings in base-class fields, and Open builds
 * and opens a SerialPort from them. GetScaleReturnParams is then called repeatedly: it reads
 * whatever text has arrived, parses it through GetWeight and reports flags and weight. Close
 * releases the port. ScaleInit, SendDataToScale, Open, Close and GetWeight reset the shared
 * Messages/Returns pair to "" and 1 on entry and set -1 with a message on failure, so the pair
 * describes only the most recent of those calls.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    public class DaHua_30AB : CalulateWeight
    {
        /// <summary>
        /// Two parts joined by '*': a display label, then the class name itself.
        /// </summary>
        public static string ScaleNameType = "大华-ASC-30AB-计价秤*DaHua_30AB";
        /// <summary>
        /// User help text on switching the scale to continuous sending. GetScaleReturnParams in
        /// this class only reads and never asks for data, so it depends on that mode.
        /// </summary>
        public static string ScaleTip = "'如果该电子秤出现取值不正确的现象，\r\n可尝试将该电子秤在秤上设置为连续模式，设置如下：\r\n  1.同时按下 “清除”+“6”键，进入通讯模式设置界面\r\n  2.输入“1”为连续发送模式（RS232-1）\r\n  3.按“累计”保存设置";

        //连续发送模式（RS232-1）命令，不需要发送任何命令，秤会自动发送数据
        public string SaveData = "";
        #region 地磅个性参数

        #endregion

        #region MyRegion
        public DaHua_30AB()
            : base()
        {
        } 
        #endregion

        #region 业务方法
        /// <summary>
        /// The values use the same codes that ScaleInit switches on, so StopLength "1" becomes
        /// StopBits.One and OddEven "0" becomes Parity.None. A new dictionary is built on every
        /// call.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            return new Dictionary<string, string>()
            {
                {"WeighPort","COM1"},
                {"BaudRate","9600"},
                {"DataLength","8"},
                {"StopLength","1"},
                {"OddEven","0"}
            };
        }
        //电子秤通用
        public override void UIControl(System.Collections.Generic.Dictionary<string, string> ControlParams)
        {
            // Adds one text entry per screen element. Dictionary.Add throws ArgumentException on a
            // key that is already present, so the caller must pass a dictionary without these
            // keys. Zero, Suttle and tare elements are set to "false" and the stability and weight
            // elements to "true".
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
        /// 电子秤初始化
        /// </summary>
        /// <param name="comParams">[BaudRate,DataBits,PortName,StopBits,Parity]</param>
        public override void ScaleInit(string[] comParams)
        {
            // Success is set first, and each failure path below overwrites it.
            Messages = "";
            Returns = 1;
            // A null array is logged but the method does not return. Execution goes on into the
            // try block, where comParams[0] throws, and the catch sets Returns to -1 again with
            // the exception text.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("DaHua_30AB的ScaleInit：", "初始参数为空");
                Messages = "DaHua_30AB的ScaleInit:初始参数为空";
                Returns = -1;
            }
            try
            {
                // Positions are fixed: 0 baud rate, 1 data bits, 2 port name, 3 stop-bit code, 4
                // parity code. A missing element or a non-numeric baud rate or data-bit value
                // throws into the catch, and fields assigned before the failure keep their new
                // values.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string StopBit = Convert.ToString(comParams[3].ToString());
                string Parity = Convert.ToString(comParams[4].ToString());
                // Stop-bit codes "0" to "3" map to None, One, Two and OnePointFive, and any other
                // code falls back to None. For example, "1" gives StopBits.One.
                switch (StopBit)
                {
                    case "0":
                        StopBits = System.IO.Ports.StopBits.None;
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
                    default:
                        StopBits = System.IO.Ports.StopBits.None;
                        break;
                }
                // Parity codes "0" to "4" map to None, Odd, Even, Mark and Space, and an unknown
                // code becomes None.
                switch (Parity)
                {
                    case "0":
                        MyParity = System.IO.Ports.Parity.None;
                        break;
                    case "1":
                        MyParity = System.IO.Ports.Parity.Odd;
                        break;
                    case "2":
                        MyParity = System.IO.Ports.Parity.Even;
                        break;
                    case "3":
                        MyParity = System.IO.Ports.Parity.Mark;
                        break;
                    case "4":
                        MyParity = System.IO.Ports.Parity.Space;
                        break;
                    default:
                        MyParity = System.IO.Ports.Parity.None;
                        break;
                }
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("DaHua_30AB", "ScaleInit: " + ex.ToString());
                Messages = "DaHua_30ABScaleInit:" + ex.ToString();
                Returns = -1;
            }

        }
        //发送首次命令
        public override void SendFirstCommandToScale()
        {
            // The single byte goes through SendDataToScale, so it is skipped without error when
            // the port is not open yet. Call it after Open.
            byte[] data = { 0x50 };
            SendDataToScale(data);
        }
        /// <summary>
        /// 向电子秤发送数据
        /// </summary>
        public override void SendDataToScale(byte[] buffer)
        {
            Messages = "";
            Returns = 1;
            try
            {
                // When the port is closed nothing is written, yet the status still reads success.
                // Returns = 1 therefore does not prove that the bytes went out.
                if (IsOpened)
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                Messages = "";
                Returns = 1;
            }
            catch
            {
                Km_ScaleLog.WriteLog("DaHua_30AB的发送命令状态：", "命令发送失败" + buffer);
                Messages = "DaHua_30AB的发送命令状态：命令发送失败" + buffer;
                Returns = -1; ;
            }
        }
        /// <summary>
        /// 打开端口
        /// </summary>
        public override void Open()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // A new SerialPort is built from the fields set by ScaleInit, only while the port
                // is closed. ScaleInit must therefore run first.
                if (!IsOpened)
                {
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                // If the port was already open, the block above is skipped and success is reported
                // without reopening.
                if (IsOpened == false)
                {
                    Messages = "DaHua_30AB打开端口失败！" + IsOpened.ToString();
                    Returns = -1;
                }
                else
                {
                    Messages = "";
                    Returns = 1;

                }
                Km_ScaleLog.WriteLog("DaHua_30AB", "请求打开端口状态：" + IsOpened.ToString() + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits);
            }
            catch (Exception ee)
            {
                // The exception comes before IsOpened is assigned, so IsOpened keeps its old value
                // and the next Open call tries again with a new SerialPort.
                Km_ScaleLog.WriteLog("DaHua_30AB", "Open打开异常：" + ee.Message);
                Messages = "DaHua_30ABOpen打开异常：" + ee.Message;
                Returns = -1;

            }
        }
        /// <summary>
        /// 关闭端口
        /// </summary>
        public override void Close()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // The port is closed only when IsOpened is true, so a second Close does nothing
                // and reports success.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                if (IsOpened == true)
                {
                    Messages = "DaHua_30AB的关闭串口失败！" + IsOpened.ToString();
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
                // Only the current IsOpened value is logged here, not the exception.
                Km_ScaleLog.WriteLog("DaHua_30AB的关闭串口：", IsOpened.ToString());
                Messages = "DaHua_30AB的关闭串口异常：" + IsOpened.ToString();
                Returns = -1;

            }
        }
        /// <summary>
        /// 读取电子秤的数据并生成数据对象
        /// </summary>
        private decimal GetWeight(string resultByte)
        {
            Messages = "";
            Returns = 1;

            Km_ScaleLog.WriteLog("DaHua_30AB", "获取数据: " + resultByte);
            Decimal ValueNetWeight = 0;
            string strNetWeight = String.Empty;
            string B1 = String.Empty;
            string str = String.Empty;
            try
            {
                // Only the first seven characters are used, trimmed of spaces, and the length of
                // what remains decides where the decimal point goes, always with three digits
                // after it. Example: "  1234 " trims to "1234", which becomes "1.234" and then
                // 1.234, and "12345" becomes 12.345. Any other trimmed length leaves the weight at
                // 0 while Returns stays 1.
                str = resultByte.Substring(0, 7).Trim();
                if (str.Length == 4) //四位整数
                {
                    string d1 = str.Substring(0, 1);
                    B1 = str.Substring(1, 3);
                    // A non-numeric character in the piece makes Convert.ToDecimal throw, and the
                    // catch sets Returns to -1.
                    ValueNetWeight = Convert.ToDecimal(d1 + "." + B1);
                }
                if (str.Length == 5)
                {
                    string d1 = str.Substring(0, 2);
                    B1 = str.Substring(2, 3);
                    ValueNetWeight = Convert.ToDecimal(d1 + "." + B1);
                }
                Km_ScaleLog.WriteLog("DaHua_30AB", "重量:" + ValueNetWeight);

                Messages = "";
                Returns = 1;
            }
            catch (Exception ee)
            {
                Km_ScaleLog.WriteLog("DaHua_30AB", "1111: " + ee.ToString());
                Messages = "DaHua_30ABGetWeight取重异常:" + ee.ToString();
                Returns = -1;
            }
            // A caller gets 0 both for an unrecognised length and after an exception, and only
            // Returns tells the two cases apart.
            return ValueNetWeight;
        }

        /// <summary>
        /// 获取电子秤读取的返回参数
        /// </summary>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            string byteWeight = String.Empty;
            dictParams = new Dictionary<string, string>();
            try
            {
                // ReadExisting returns every character buffered so far, which may hold several
                // readings or a partial one. GetWeight looks only at the first seven.
                string resultByte = SerialPortCurrentInstance.ReadExisting();
                // A reply shorter than 19 characters is ignored and the method pauses for 100 ms,
                // so the previous WeightOut and IsStable are reported again. IsStable becomes true
                // on the first accepted reply, and this class never sets it back to false.
                if (!String.IsNullOrEmpty(resultByte) && resultByte.Length >= 19)
                {
                    WeightOut = GetWeight(resultByte);
                    IsStable = true;
                }
                else
                {
                    System.Threading.Thread.Sleep(100);
                }

            }
            catch (Exception ee)
            {
                Km_ScaleLog.WriteLog("DaHua_30AB", "GetScaleReturnParams: " + ee.ToString());
                Messages = "DaHua_30ABGetScaleReturnParams:" + ee.ToString();
                Returns = -1;
            }
            //通用电子秤入代码
            dictParams.Add("IsStable", IsStable.ToString());
            // The dictionary is filled even after an exception, using the fields as they stand.
            // IsZero, IsSuttle, IsOverLoad, IsBelowLoad, tareWeight and MessageOut are not changed
            // by this class.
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
