/*
 * Talks to a scale over a serial port and turns the text that the scale sends into a weight with
 * two decimals. ScaleInit stores the port settings in base-class fields, Open builds and opens a
 * SerialPort from them, and Close releases it. GetScaleReturnParams is meant to be called
 * repeatedly: it reads any buffered text without asking for it, passes replies of at least 10
 * characters to GetWeight, and reports the last accepted weight together with the base-class
 * flags. ScaleInit, SendDataToScale, Open, Close and GetWeight reset the shared Messages/Returns
 * pair on entry and set -1 on failure.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    /// <summary>
    /// Public, unlike the 15AB class, so it is visible outside the assembly.
    /// </summary>
    public class DaHua_Asc60AB : CalulateWeight
    {
        /// <summary>
        /// Display label, then '*', then the class name.
        /// </summary>
        public static string ScaleNameType = "大华-ASC-60AB-计价秤*DaHua_Asc60AB";
        /// <summary>
        /// Help text listing the same default settings that defaultArguments returns.
        /// </summary>
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、数据位：8位\r\n4、停止位：1个\r\n5、奇偶校验：无";

        #region 地磅个性参数
        //连续发送模式（RS232-1）命令，不需要发送任何命令，秤会自动发送数据
        public string SaveData = "";

        #endregion

        #region MyRegion
        public DaHua_Asc60AB()
            : base()
        {
        }
        #endregion

        #region 业务方法
        /// <summary>
        /// The codes match ScaleInit: StopLength "1" gives StopBits.One and OddEven "0" gives
        /// Parity.None. A new dictionary is built on every call.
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
            // Uses Add, which throws on an existing key, so the dictionary must not already
            // contain these names. Zero, Suttle and tare elements are disabled.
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
            Messages = "";
            Returns = 1;
            // A null array does not stop the method: indexing it below throws, and the catch
            // reports -1 with the exception text.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("大华-ASC-60AB的ScaleInit：", "初始参数为空");
                Messages = "大华-ASC-60AB的ScaleInit:初始参数为空";
                Returns = -1;
            }
            try
            {
                // Array layout: baud rate, data bits, port name, stop-bit code, parity code. Bad
                // numeric text or a short array throws, and values assigned before that point stay
                // set.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string StopBit = Convert.ToString(comParams[3].ToString());
                string Parity = Convert.ToString(comParams[4].ToString());
                // Stop-bit codes "0" to "3" give None, One, Two and OnePointFive, and other codes
                // give None.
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
                // Parity codes "0" to "4" give None, Odd, Even, Mark and Space, and other codes
                // give None.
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
                Km_ScaleLog.WriteLog("大华-ASC-60AB", "ScaleInit: " + ex.ToString());
                Messages = "大华-ASC-60AB的ScaleInit异常：" + ex.ToString();
                Returns = -1;
            }

        }
        //发送首次命令
        public override void SendFirstCommandToScale()
        {
            // GetScaleReturnParams here only reads, so this is the only write the class itself
            // makes to the scale.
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
                // With the port closed nothing is sent, and the status still reads success.
                if (IsOpened)
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                Messages = "";
                Returns = 1;
            }
            catch
            {
                Km_ScaleLog.WriteLog("大华-ASC-60AB的发送命令状态：", "命令发送失败" + buffer);
                Messages = "大华-ASC-60AB的发送命令状态：命令发送失败" + buffer;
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
                // Built from the fields set by ScaleInit, which must run first, only while the
                // port is closed.
                if (!IsOpened)
                {
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                // If the port was already open, no new SerialPort is built and success is
                // reported.
                if (IsOpened == false)
                {
                    Messages = "大华-ASC-60AB打开端口失败！" + IsOpened.ToString();
                    Returns = -1;
                }
                else
                {
                    Messages = "";
                    Returns = 1;

                }
                Km_ScaleLog.WriteLog("大华-ASC-60AB", "请求打开端口状态：" + IsOpened.ToString() + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits);

            }
            catch (Exception ee)
            {
                // IsOpened is left unchanged when Open throws, so the next call retries with a new
                // SerialPort.
                Km_ScaleLog.WriteLog("大华-ASC-60AB", "Open打开异常：" + ee.Message);
                Messages = "大华-ASC-60ABOpen打开异常：" + ee.Message;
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
                // Only an open port is closed, and a second call reports success.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                if (IsOpened == true)
                {
                    Messages = "大华-ASC-60AB的关闭串口失败！" + IsOpened.ToString();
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
                // Logs IsOpened only, without the exception.
                Km_ScaleLog.WriteLog("大华-ASC-60AB的关闭串口：", IsOpened.ToString());
                Messages = "大华-ASC-60AB的关闭串口：" + IsOpened.ToString();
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
            Decimal ValueNetWeight = 0;
            string strNetWeight = String.Empty;
            string B1 = String.Empty;
            string str = String.Empty;
            try
            {
                // The first seven characters are trimmed, and the remaining length fixes the
                // point, with two decimals after it. Example: "  1234 " trims to "1234", which
                // gives "12.34" and then 12.34, and "123" gives 1.23. Any other length leaves 0
                // while Returns stays 1.
                str = resultByte.Substring(0, 7).Trim();
                if (str.Length == 3) //三位整数
                {
                    string d1 = str.Substring(0, 1);
                    B1 = str.Substring(1, 2);
                    // A non-numeric character makes Convert.ToDecimal throw, and the catch sets
                    // Returns to -1.
                    ValueNetWeight = Convert.ToDecimal(d1 + "." + B1);
                }
                if (str.Length == 4)//四位整数
                {
                    string d1 = str.Substring(0, 2);
                    B1 = str.Substring(2, 2);
                    ValueNetWeight = Convert.ToDecimal(d1 + "." + B1);
                }
                Km_ScaleLog.WriteLog("大华-ASC-60AB", "重量: " + ValueNetWeight.ToString());
                Messages = "";
                Returns = 1;
            }
            catch (Exception ee)
            {
                Km_ScaleLog.WriteLog("大华-ASC-60AB", "1111: " + ee.ToString());
                Messages = "大华-ASC-60AB取重异常:" + ee.ToString();
                Returns = -1;
            }
            // 0 comes back both for an unmatched length and after an exception, and only Returns
            // separates the two.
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
                // ReadExisting returns everything buffered so far, possibly several readings, and
                // GetWeight uses only the first seven characters.
                string resultByte = SerialPortCurrentInstance.ReadExisting();
                Km_ScaleLog.WriteLog("大华-ASC-60AB", "获取数据:" + resultByte);
                // Text shorter than 10 characters is skipped with a 100 ms pause, and the earlier
                // WeightOut and IsStable are reported again. IsStable is set true by the first
                // accepted reply and is never cleared in this class.
                if (!String.IsNullOrEmpty(resultByte) && resultByte.Length >= 10)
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
                Km_ScaleLog.WriteLog("大华-ASC-60AB", "GetScaleReturnParams: " + ee.ToString());
                Messages = "大华-ASC-60ABGetScaleReturnParams异常: " + ee.ToString();
                Returns = -1;
            }
            //通用电子秤入代码
            dictParams.Add("IsStable", IsStable.ToString());
            // Filled after the catch too, from the fields as they stand. This class does not
            // change IsZero, IsSuttle, IsOverLoad, IsBelowLoad, tareWeight or MessageOut.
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
