/*
 * Reads weights that a serial price-computing scale pushes, and keeps the latest weight, zero flag
 * and stability flag for callers to poll. Open builds the SerialPort once, attaches the
 * data-received handler and opens the port. From then on the handler runs on the port's event
 * thread and writes WeightOut, IsZero and IsStable, using a private history list to judge
 * stability. GetScaleReturnParams does no port I/O and only copies that state into a dictionary,
 * so it reports whatever the fields hold until a reading has arrived.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace CalculateWeightScale
{
    public class Hsun_T76:CalulateWeight
    {
        /// <summary>
        /// 浩顺-T76-计价秤
        /// </summary>
        public static string ScaleNameType = "浩顺-T76-计价秤*Hsun_T76";

        public static string ScaleTip =
                "1、端口默认为COM1，可根据情况自行选择\r\n" +
                "2、波特率：9600\r\n" +
                "3、数据位：8位\r\n" +
                "4、停止位：1个\r\n" +
                "5、奇偶校验：无";

        /// <summary>
        /// History of parsed weights in arrival order; the handler compares entries in it to set
        /// IsStable and empties it once it holds more than 1024 values.
        /// </summary>
        private List<decimal> Arry = new List<decimal>() { };
        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> myDict = new Dictionary<string, string>()
            {
                {"WeighPort", "COM4"},//串口的端口
                {"BaudRate", "9600"},//串口的波特率
                {"DataLength", "8"},//串口每次传输的位数，几个字符
                {"StopLength", "1"},//串口停止位
                {"OddEven", "0"},//串口的校验
            };
            return myDict;
        }
        public override void Open()
        {
            try
            {
                
                  // The port object and its event subscription are created only once, so a second
                  // Open call does not attach the handler twice.
                  if (SerialPortCurrentInstance == null)
                  {
                SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);//MyParity, DataBits, StopBits
                // DataReceived is raised once at least 20 bytes are buffered, which matches the 20
                // characters the handler keeps.
                SerialPortCurrentInstance.ReceivedBytesThreshold=20;
                SerialPortCurrentInstance.DataReceived+=SerialPortCurrentInstance_DataReceived;
                 }
                     // IsOpened and IsCheck are set only by the call that actually opens the port;
                     // if Open throws, they keep their previous values and the error is only
                     // logged.
                     if (!SerialPortCurrentInstance.IsOpen)
                     {
                         SerialPortCurrentInstance.Open();
                         this.IsOpened = true;
                this.IsCheck = true;
                     }

                     Log.WriteLog("打开端口,端口状态："+SerialPortCurrentInstance.IsOpen, "", null);

            }
            catch (Exception ex)
            {
                Log.WriteLog("端口打开异常：" + ex.Message.ToString(), "", null);
            }
        }
        /// <summary>
        /// 串口接收事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SerialPortCurrentInstance_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            j = 0;
            string readString = "test";
            try
            {
                Log.WriteLog("开始： 获取值开始  重量："+ WeightOut+"  稳定位："+ IsStable+" 是否归零"+this.IsZero, "", null);


                   // ReadExisting takes everything buffered, so one event may hold more than one
                   // frame; only the first 20 characters after trimming are parsed.
                   readString = SerialPortCurrentInstance.ReadExisting();

                Log.WriteLog("端口返回值：" + readString, "", null);
                    readString = readString.Trim();
                if (readString.Length >20)
                {
                    readString = readString.Substring(0, 20);
                }
                
                    // An empty reply clears both flags but leaves WeightOut at its last value.
                    if (readString == "")
                    {
                       
                        this.IsZero = false;
                        this.IsStable = false;
                        Log.WriteLog("获取值异常-----------  readString：" + WeightOut + "  稳定位：" + IsStable + " 是否归零" + this.IsZero, "", null);


                   }
                    else
                    {

                        // The first five characters are read as a whole number of thousandths:
                        // "01250" gives 1250 / 1000 = 1.25. A shorter or non-numeric reply throws,
                        // is handled in the catch, and leaves the previous weight in place.
                        WeightOut = (Convert.ToDecimal(readString.Substring(0, 5))) / 1000;
                        if (WeightOut == 0)
                            this.IsZero = true;
                        else
                            this.IsZero = false;

                        ////判断此时是否稳定！
                        if (Arry.Count > 1024)
                        {
                            Arry.Clear();
                        }
                        // Compares the oldest and newest of the last four stored weights, before
                        // the current one is added. With 1.000, 1.001, 1.002, 1.002 the drift is
                        // 0.002, so the scale counts as stable. With fewer than four entries, as
                        // right after a clear, IsStable keeps its previous value.
                        if (Arry.Count >= 4)
                        {
                            decimal weightDrift = System.Math.Abs(Arry[Arry.Count - 4] - Arry[Arry.Count - 1]);
                            IsStable = (weightDrift <= 0.002M);
                        }

                        Arry.Add(WeightOut);

                   
                }
            }
            catch (Exception ex)
            {
                // The pause runs on the serial event thread, so handling of further data is
                // delayed by 100 ms after a bad frame.
                Thread.Sleep(100);
                Log.WriteLog("获取值："+readString+"错误："+ex.Message.ToString(), "", null);
            }
        }
        
        /// <summary>
        /// 返回相关参数
        /// </summary>
        /// <param name="dictParams"></param>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
         
            dictParams = new Dictionary<string, string>();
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
