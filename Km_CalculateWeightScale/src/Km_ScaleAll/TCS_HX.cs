/*
 * Reads a scale over a System.IO.Ports.SerialPort that the class creates and keeps in the
 * inherited SerialPortCurrentInstance and IsOpened members. ScaleInit turns the string settings
 * into baud rate, data bits, port name and the StopBits and Parity enums. Open builds the port
 * from those stored values, so ScaleInit has to run first. SendFirstCommandToScale writes a
 * one-byte request. GetScaleReturnParams then takes whatever text has arrived, converts its first
 * ten characters into WeightOut through GetWeight, and reports that weight with the inherited
 * status flags. Failures are logged and reported through Messages and Returns instead of being
 * thrown.
 */
using Km_CalculateWeightScale;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.IO.Ports;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    public class TCS_HX : CalulateWeight
    {
        public string SaveData = "";
        /// <summary>
        /// 电子秤名称(唯一值)
        /// </summary>
        public static string ScaleNameType = "衡新TCS*TCS_HX";
        /// <summary>
        /// 默认参数
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> defaultArguments()
        {
            // The defaults are COM1, 9600 baud, 8 data bits, stop-bit code 1 and parity code 0,
            // which ScaleInit maps to StopBits.One and Parity.None.
            return new Dictionary<string, string>
            {
                {"WeighPort","COM1"},{"BaudRate","9600"},{"DataLength", "8"},{"StopLength","1"},{"OddEven","0" }

                
            };
        }
        /// <summary>
        /// Shown to the user when readings look wrong; it gives front-panel steps for setting the
        /// baud rate and continuous-send mode on the device.
        /// </summary>
        public static string ScaleTip = "如果该电子秤出现取值不正确的现象，可尝试将该电子称在称上设置为连续发送数据模式，设置如下： \r\n1.开机，在机器自检过程中按一次MODE键，机器显示一组数据，按三次去皮键，机器显示br-96 按MODE键可循环设置波特率 \r\n2.设置好波特率后，在按去皮键一次，机器显示rs-xx,按MODE键可循环设置串口数据格式，设置为rs-H0";

        /// <summary>
        /// 计价秤页面UI控制
        /// </summary>
        /// <param name="ControlParams"></param>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // This class shows the state panel and the stable indicator, which matches
            // GetScaleReturnParams setting IsStable. The keys are added with Add, so none of them
            // may already be in the dictionary.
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
            ControlParams.Add("btnRefWeight", "false");//可以有返零功能
            ControlParams.Add("SendZero", "true");
            ControlParams.Add("SendTare", "true");
            ControlParams.Add("CleanTare", "false");
            ControlParams.Add("Interval", "200");
        }



        /// <summary>
        /// 初始化配置信息
        /// </summary>
        /// <param name="comParams">配置信息【以*分割：波特率，数据位，串口编号，数据位，停止位，奇偶校验】</param>
        public override void ScaleInit(string[] comParams)
        {
            Messages = "";
            Returns = 1;
            // A null array is flagged here, then comParams[0] throws inside the try, so Messages
            // ends as the exception text and Returns as -1.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("衡新TCS的ScaleInit：", "初始参数为空");
                Messages = "衡新TCS的ScaleInit：初始参数为空";
                Returns = -1;
            }

            try
            {
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string strStopBit = Convert.ToString(comParams[3].ToString());
                string strParity = Convert.ToString(comParams[4].ToString());
                // Code 0 and any unknown code both give StopBits.None, which SerialPort does not
                // accept, so Open then ends in its catch with Returns -1. Codes 1, 2 and 3 give
                // One, Two and OnePointFive.
                switch (strStopBit)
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
                // Parity codes 0 to 4 map in the order None, Odd, Even, Mark, Space; any other
                // code falls back to None without an error.
                switch (strParity)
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
            catch (System.Exception ex)
            {
                Km_ScaleLog.WriteLog("衡新TCS", "ScaleInit: " + ex.ToString());
                Messages = "衡新TCS ScaleInit：" + ex.ToString();
                Returns = -1;
            }

        }
        /// <summary>
        /// 向电子秤发送获取重量的第一个指令
        /// </summary>
        public override void SendFirstCommandToScale()
        {
            // Sends a single fixed command byte through SendDataToScale, which writes nothing
            // while the port is closed.
            byte[] b = new byte[] { 0x50 };
            SendDataToScale(b);  
        }

        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="buffer">命令</param>
        public override void SendDataToScale(byte[] buffer)
        {
            Messages = "";
            Returns = 1;
           try
            {
                // With the port closed, nothing is written and Returns stays 1, so a success
                // result does not prove the byte was sent.
                if (IsOpened)
                {
                    // Write waits until the bytes are handed to the driver. A timeout or an I/O
                    // error ends in the catch with Returns -1.
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
                Messages = "";
                Returns = 1;
           }
            catch
            {
               
                Km_ScaleLog.WriteLog("衡新TCS的发送命令状态：", "命令发送失败" + buffer);
                Messages = "衡新TCS的发送命令状态：命令发送失败" + buffer;
                Returns = -1;
            }
        }

        /// <summary>
        /// 打开
        /// </summary>
        public override void Open()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // A new SerialPort is built only while the port is closed. If IsOpened is already
                // true, the open instance is kept and used for later reads and writes.
                if (!IsOpened)//端口是关闭时候
                {
                    // Parity, data bits and stop bits come from the values ScaleInit stored. An
                    // invalid setting, or a busy or missing port, makes the constructor or Open
                    // throw, and the catch reports it.
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                if (!IsOpened)
                {

                    Messages = "衡新TCS打开端口失败！" + IsOpened.ToString();
                    Returns = -1;
                }
                else
                {
                    Messages = "";
                    Returns = 1;
                }
                // This log line is written after both success and failure, but is skipped when an
                // exception occurs.
                Km_ScaleLog.WriteLog("衡新TCS", "请求打开端口状态：" + IsOpened.ToString() + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits);
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("衡新TCS", "Open打开异常："  + ex.Message);
                Messages = "衡新TCSOpen打开异常：" + ex.Message;
                Returns = -1;
            }
           
                 
        }
        /// <summary>
        /// 关闭
        /// </summary>
        public override void Close()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // IsOpened is read back from the port after Close, so the reported result reflects
                // the port's own state.
                if (IsOpened)//端口已经打开
                {
                    SerialPortCurrentInstance.Close();

                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                if (IsOpened)
                {
                  
                    Messages = "衡新TCS关闭端口失败！" + IsOpened.ToString();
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
                Km_ScaleLog.WriteLog("衡新TCS的关闭串口：", IsOpened.ToString());
                Messages = "大衡新TCS的关闭串口：" + IsOpened.ToString();
                Returns = -1;
            }
        }
    

        /// <summary>
        ///  字符串转换成 decimal 型
        /// </summary>
        /// <param name="resultByte"></param>
        /// <returns></returns>
        private decimal GetWeight(string resultByte)
        {
            // Takes the first 10 characters, trims the spaces and converts them. For "
            // 9.381kg" the slice is "     9.381", giving 9.381. Text shorter than 10 characters
            // makes Substring throw, and the method then returns 0 with Returns -1.
            Messages = "";
            Returns = 1;
            decimal d = 0;
            Km_ScaleLog.WriteLog("衡新TCS", "获取数据:" + resultByte);
            try
            {
                 string r = resultByte.Substring(0, 10).Trim();//9.381
                    

                 Km_ScaleLog.WriteLog("衡新TCS", "重量: " + d.ToString());
                Messages = "";
                Returns = 1;
                // Convert.ToDecimal follows the current culture's decimal separator, and any
                // letters inside the first 10 characters make it throw.
                d=Convert.ToDecimal(r);
            }
            catch (Exception ee)
            {
                Km_ScaleLog.WriteLog("衡新TCS", "1111: " + ee.ToString());
                Messages = "衡新TCSGetWeight取重异常:" + ee.ToString();
                Returns = -1;
            }
            return d;

        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            Messages = "";
            Returns = 1;



            dictParams = new Dictionary<string, string>();

            try
            {
                string resultByte = "";
                // ReadExisting returns everything buffered since the last read without waiting.
                // Several frames may therefore be joined, and only the start of the oldest text is
                // parsed.
                resultByte = SerialPortCurrentInstance.ReadExisting();
                // Texts of 5 to 9 characters pass this check but still fail in GetWeight, which
                // then returns 0.
                if (!string.IsNullOrEmpty(resultByte) && resultByte.Length >= 5)
                {
               
                    WeightOut = GetWeight(resultByte);
                    // IsStable is set to true for any text that reaches this point, including text
                    // GetWeight failed to parse; this class does not set it back to false.
                    IsStable = true;

              
                }
                else
                {
                    // When nothing, or too little, is buffered, the call waits 50 ms. WeightOut is
                    // left untouched, so the previous weight is reported again.
                    System.Threading.Thread.Sleep(50);
                }
                // This reset replaces any failure GetWeight recorded, so a parse error shows only
                // in the log and as weight 0.
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
               
                Km_ScaleLog.WriteLog("衡新TCS", "GetScaleReturnParams: " + ex.ToString());
                Messages = "衡新TCSGetScaleReturnParams异常：" + ex.ToString();
                Returns = -1;
            }

            // Apart from IsStable and WeightOut, the values added here are inherited members this
            // class does not change, so they report whatever the base holds.
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", WeightOut.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);




        }
         }
}
