/*
 * Reads a price-computing scale that streams readings continuously once it is set to continuous
 * mode on its keypad. Open builds the SerialPort, sets a 25-byte receive threshold and attaches a
 * DataReceived handler. The handler cuts a six-character field from each burst and stores it in
 * WeightOut. It also compares the field with the previous reading in oldWeight to set IsStable.
 * GetScaleReturnParams only reports those cached values, with fixed false flags and zero tare.
 * Close detaches the handler and disposes the port, so the next Open starts over.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    /// <summary>
    /// 凯士PRPLUS电子秤
    /// </summary>
    public class KaiShi_CAS_PRPLUS : CalulateWeight
    {
        /// <summary>
        /// Last parsed reading, which each new reading is compared against to judge stability; it
        /// starts at 0 and is not reset by Close.
        /// </summary>
        public decimal oldWeight = 0;

        /// <summary>
        /// Display name and class name joined by '*'; the part after the asterisk matches this
        /// class's name.
        /// </summary>
        public static string ScaleNameType = "上海凯士-PR PLUS-计价秤*KaiShi_CAS_PRPLUS";
        public static string ScaleTip = "该电子秤设置说明和使用注意事项： \r\n1.长按[清除]直到屏幕显示“trans type”,\r\n  点击[2]将通信方式设为连续方式 \r\n2.长按[.],直到屏幕显示“trans start” \r\n  a.屏幕显示“trans start”表示开始通信 \r\n  b.屏幕显示“trans stop” 表示停止通信 ";

        public KaiShi_CAS_PRPLUS() { }

        public static Dictionary<string, string> defaultArguments()
        {
            return new Dictionary<string, string> { { "WeighPort", "COM1" }, { "BaudRate", "9600" }, { "DataLength", "8" }, { "StopLength", "1" }, { "OddEven", "0" } };
        }

        /// <summary>
        /// 打开端口号COM1，波特率9600
        /// </summary>
        public override void Open()
        {
            Messages = "";
            Returns = 1;
            try
            {
                if (this.SerialPortCurrentInstance == null)
                {
                    SerialPortCurrentInstance = new System.IO.Ports.SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    // 设置需要达到的字节阈值大小
                    SerialPortCurrentInstance.ReceivedBytesThreshold = 25;
                    // DataReceived is raised on a secondary thread once at least 25 bytes are
                    // buffered.
                    SerialPortCurrentInstance.DataReceived += new SerialDataReceivedEventHandler(SerialPortCurrentInstance_DataReceived);
                }
                if (!SerialPortCurrentInstance.IsOpen)
                {
                    SerialPortCurrentInstance.Open();
                }
                if (!SerialPortCurrentInstance.IsOpen)
                {
                    Messages = "KaiShi_CAS_PRPLUS打开端口失败" + SerialPortCurrentInstance.IsOpen.ToString();
                    Returns = -1;
                }
                else
                {
                    Messages = "";
                    Returns = 1;
                }
                Km_ScaleLog.WriteLog("打开端口,端口状态：" + SerialPortCurrentInstance.IsOpen.ToString(), "");
            }
            catch (Exception e)
            {
                Km_ScaleLog.WriteLog("端口打开异常：" + e.Message.ToString(), "");
                Messages = "KaiShi_CAS_PRPLUS端口打开异常:" + e.Message.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// 关闭串口号
        /// </summary>
        public override void Close()
        {
            Messages = "";
            Returns = 1;
            try
            {
                if (SerialPortCurrentInstance != null)
                {
                    // A new delegate wrapping the same method on the same instance compares equal,
                    // so this removes the handler that Open added.
                    SerialPortCurrentInstance.DataReceived -= new SerialDataReceivedEventHandler(SerialPortCurrentInstance_DataReceived);
                    if (SerialPortCurrentInstance.IsOpen)
                    {
                        SerialPortCurrentInstance.Close();
                    }
                    SerialPortCurrentInstance.Dispose();
                    // Nulling the reference lets the next Open create a fresh port and attach the
                    // handler again.
                    SerialPortCurrentInstance = null;
                }
            }
            catch (Exception e)
            {
                Km_ScaleLog.WriteLog("端口关闭异常：" + e.Message.ToString(), "");
                Messages = "KaiShi_CAS_PRPLUS端口关闭异常:" + e.Message.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// 监听串口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SerialPortCurrentInstance_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            Messages = "";
            Returns = 1;
            decimal weightOut = 0;
            try
            {
                // Read inside the try: a call still under way when Close releases the port
                // is ignored instead of ending the process.
                string readString = SerialPortCurrentInstance.ReadExisting();
                // The weight is the six characters starting 23 from the end of the read; a
                // 40-character read yields characters 17 to 22. A read shorter than 23 characters
                // throws, and the event is dropped, keeping the previous WeightOut and IsStable.
                readString = readString.Substring(readString.Length - 23, 6);
                weightOut = Convert.ToDecimal(readString);
                double value = Convert.ToDouble(weightOut - oldWeight);
                // A reading is stable when it equals the previous one or differs from it by
                // exactly 0.002 either way. For example, 1.250 followed by 1.252 is stable, while
                // 1.250 followed by 1.253 is not.
                if (weightOut == oldWeight || value == 0.002 || value == -0.002)
                {
                    IsStable = true;
                }
                else
                {
                    IsStable = false;
                }
                // Updated only after the comparison, so the next event is judged against this
                // reading.
                oldWeight = weightOut;
                WeightOut = weightOut;
            }
            catch
            {
            }
        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            dictParams = new Dictionary<string, string>();
            dictParams.Add("IsStable", IsStable.ToString());     
            // Only IsStable and Weight reflect the scale. The other flags are fixed to "false" and
            // tare to "0", and MessageOut is a base-class value that this class never sets.
            dictParams.Add("IsZero", "false");
            dictParams.Add("IsSuttle", "false");
            dictParams.Add("IsOverLoad", "false");
            dictParams.Add("IsBelowLoad", "false");
            dictParams.Add("Weight", WeightOut.ToString());
            dictParams.Add("TareWeight", "0");
            dictParams.Add("ErrorMessage", MessageOut);
        }
    }
}
