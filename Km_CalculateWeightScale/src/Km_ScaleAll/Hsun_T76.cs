/*
 * Drives a price-computing scale on a serial port that pushes readings without being asked. Open
 * builds the SerialPort from the base-class port settings and hooks DataReceived. The handler
 * parses each burst into WeightOut and derives IsStable and IsZero from it. GetScaleReturnParams
 * only reports those cached values. Stability is judged from a three-slot history of readings kept
 * in the weight field across events. Open, Close and the handler report their outcome through
 * Messages and Returns (1 success, -1 failure) and log errors instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    public class Hsun_T76 : CalulateWeight
    {
        /// <summary>
        /// Sliding history of the last three parsed readings, oldest at index 0. It starts as zeros
        /// and is not cleared by Close, so after a reopen stability is still judged against earlier
        /// readings.
        /// </summary>
        public decimal[] weight = new decimal[3];
        /// <summary>
        /// Display name and class name joined by '*'; the part after the asterisk matches this
        /// class's name.
        /// </summary>
        public static string ScaleNameType = "浩顺-T76-计价秤*Hsun_T76";
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、数据位：8位\r\n4、停止位：1个\r\n5、奇偶校验：无";

        public Hsun_T76() { }

        /// <summary>
        /// Builds a new dictionary on each call, so a caller may change the returned defaults
        /// without affecting later calls.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            return new Dictionary<string, string> { { "WeighPort", "COM4" }, { "BaudRate", "9600" }, { "DataLength", "8" }, { "StopLength", "1" }, {"OddEven", "0" } };
        }

        /// <summary>
        /// 打开端口号COM4，波特率9600
        /// </summary>
        public override void Open()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // The port and its handler are created only while the reference is null, so
                // repeated Open calls never attach DataReceived twice.
                if (this.SerialPortCurrentInstance == null)
                {
                    SerialPortCurrentInstance = new System.IO.Ports.SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    // 设置需要达到的字节阈值大小
                    SerialPortCurrentInstance.ReceivedBytesThreshold = 20;
                    // DataReceived is raised on a secondary thread once at least 20 bytes are
                    // buffered, per the threshold set above.
                    SerialPortCurrentInstance.DataReceived += SerialPortCurrentInstance_DataReceived;
                }
                if (!SerialPortCurrentInstance.IsOpen)
                {
                    SerialPortCurrentInstance.Open();
                    // IsOpened and IsCheck are raised only when this call performed the open; a
                    // port that was already open leaves them as they were.
                    IsOpened = true;
                    IsCheck = true;
                }
                // Success is judged from the port's own IsOpen, not from the flags set above.
                if (!SerialPortCurrentInstance.IsOpen)
                {
                    Messages = "浩顺-T76打开端口失败：" + SerialPortCurrentInstance.IsOpen.ToString();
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
                Messages = "浩顺-T76端口打开异常：" + e.Message.ToString();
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
                    // Detaching first means the released port no longer routes events to this
                    // object.
                    SerialPortCurrentInstance.DataReceived -= SerialPortCurrentInstance_DataReceived;
                    if (SerialPortCurrentInstance.IsOpen)
                    {
                        SerialPortCurrentInstance.Close();
                    }
                    SerialPortCurrentInstance.Dispose();
                    // Clearing the reference makes the next Open build a new SerialPort, so any
                    // changed port settings are picked up.
                    SerialPortCurrentInstance = null;
                    IsOpened = false;
                }
            }
            catch (Exception e)
            {
                Km_ScaleLog.WriteLog("端口关闭异常：" + e.Message.ToString(), "");
                Messages = "浩顺-T76端口关闭异常：" + e.Message.ToString();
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
            j = 0;
            // Seeded with a placeholder so the catch block has something to log if ReadExisting
            // itself throws.
            string readString = "test";
            try
            {
                Km_ScaleLog.WriteLog("开始： 获取值开始  重量：" + WeightOut + "  稳定位：" + IsStable.ToString() + " 是否归零" + IsZero.ToString(), "");
                readString = SerialPortCurrentInstance.ReadExisting();
                Km_ScaleLog.WriteLog("端口返回值：" + readString, "");
                // Trims surrounding whitespace and keeps at most the first 20 characters, the same
                // count as the receive threshold.
                readString = readString.Trim();
                if (readString.Length > 20)
                {
                    readString = readString.Substring(0, 20);
                }
                // An empty read clears both flags and returns early, leaving WeightOut and the
                // history unchanged.
                if (readString == "")
                {
                    IsZero = false;
                    IsStable = false;
                    Km_ScaleLog.WriteLog("获取值异常-----------  readString：" + WeightOut + "  稳定位：" + IsStable.ToString() + " 是否归零" + IsZero.ToString(), "");
                    Messages = "浩顺-T76获取值异常：readString：" + WeightOut + "稳定位：" + IsStable.ToString() + "是否归零" + IsZero.ToString();
                    Returns = -1;
                    return;
                }
                // The first five characters are parsed as a number and divided by 1000, so "01234"
                // becomes 1234 and then 1.234. Fewer than five characters, or non-numeric ones,
                // throw into the catch with Returns -1.
                decimal weightOut = Convert.ToDecimal(readString.Substring(0, 5));
                weightOut = weightOut / 1000;
                
                // Shifts the history left and appends the new reading; the first reading after
                // construction gives {0, 0, 1.234}.
                weight[0] = weight[1];
                weight[1] = weight[2];
                weight[2] = weightOut;

                bool isStable = true;
                // A zero in the oldest slot rules out stability. This means the first two events
                // after construction can never be stable, and neither can a reading held at 0.
                // Otherwise all three slots must equal the latest value: {1.234, 1.234, 1.234} is
                // stable, but {1.234, 1.236, 1.234} is not.
                if (weight[0] == 0)
                {
                    IsStable = false;
                    isStable = false;
                }
                else
                {
                    for (int i = 0; i < weight.Length; i++)
                    {
                        if (weightOut != weight[i])
                        {
                            IsStable = false;
                            isStable = false;
                            break;
                        }
                    }
                }             
                // Each failing path above has already set IsStable to false, so it is set true
                // only when every check passed.
                if (isStable)
                {
                    IsStable = true;
                }

                WeightOut = weightOut;
                IsZero = WeightOut == 0 ? true : false;
                Km_ScaleLog.WriteLog("结束：获取值结束  重量：" + WeightOut + "  稳定位：" + IsStable.ToString() + " 是否归零" + IsZero.ToString(), "");
                Km_ScaleLog.WriteLog("历史重量：" + weight[0] + "  ," + weight[1] + " ," + weight[2], "");
                Messages = "";
                Returns = 1;                
            }
            catch (Exception ex)
            {
                System.Threading.Thread.Sleep(100);
                Km_ScaleLog.WriteLog("获取值：" + readString + "错误：" + ex.Message.ToString(), "");
                Messages = "浩顺-T76获取值：" + readString + "错误：" + ex.Message.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// Reports the values last cached by the receive handler without touching the port.
        /// IsSuttle, IsOverLoad, IsBelowLoad, tareWeight and MessageOut are base-class values that
        /// this class never assigns.
        /// </summary>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            dictParams = new Dictionary<string, string>();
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
