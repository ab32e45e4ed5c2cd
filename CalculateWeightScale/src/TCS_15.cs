/*
 * Reads a serial scale that sends data on its own rather than being polled. Open builds the port
 * once and attaches a DataReceived handler. The handler parses each burst and updates the
 * inherited WeightOut together with the stability, zero, overload and underload flags, which other
 * code reads. Two frame shapes are handled: one split on '=' whose digits arrive reversed, and one
 * introduced by 'N'. SendZero and SendTare write single-letter commands, and Close keeps the port
 * object so a later Open reuses it with the same handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Drawing.Printing;

namespace CalculateWeightScale
{
   public class TCS_15 : CalulateWeight
    {
        public static string ScaleNameType = "建宇-TCS-15-PC秤*TCS_15";
        public static string ScaleTip = @"1、端口默认为COM2，可根据情况自行选择
2、波特率：19200” 
3、数据位：8位
4、停止位：1个
5、奇偶校验：无
注意：打印机使用驱动打印";
        /// <summary>
        /// History of weight strings, one per received burst. It is used only for the stability
        /// check.
        /// </summary>
        List<string> Arry = new List<string>();

        public TCS_15()
        {
            
        }
        public static Dictionary<string, string> defaultArguments()
        {
            var defaultPara = new Dictionary<string, string>();
            defaultPara.Add("WeighPort", "COM2");
            defaultPara.Add("BaudRate", "19200");
            defaultPara.Add("DataLength", "8");
            defaultPara.Add("StopLength", "1");
            defaultPara.Add("OddEven", "0");

            return defaultPara;
        }
        public override void Open()
        {           
            try
            {
                // The port and its event handler are created only once. Reopening after Close
                // reuses them, so the handler is never attached twice.
                if (SerialPortCurrentInstance == null)
                {
                    SerialPortCurrentInstance = new System.IO.Ports.SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    // DataReceived is raised once at least 16 bytes are buffered, so each event
                    // usually covers a full frame.
                    SerialPortCurrentInstance.ReceivedBytesThreshold = 16;
                    SerialPortCurrentInstance.DataReceived += new SerialDataReceivedEventHandler(SerialPortCurrentInstance_DataReceived);
                }
                // Opening is a separate step, so a port closed by Close can be reopened without
                // building a new one.
                if (!IsOpened)
                {
                    SerialPortCurrentInstance.Open();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                    Log.WriteLog("TCS_15", "请求打开端口状态：" + PortName + " " + BaudRate + " " + MyParity);
                }
            }
            catch (System.Exception e)
            {
                Log.WriteLog("TCS_15的打开串口：" + IsOpened.ToString(), e.Message.ToString());
            }
        }

        /// <summary>
        /// SerialPort raises this event on a secondary thread, so the fields set here are written
        /// off the UI thread.
        /// </summary>
        private void SerialPortCurrentInstance_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                j = 0;

                string buffer1 = string.Empty;
                string buffer = SerialPortCurrentInstance.ReadExisting();
                if (buffer != null)
                {
                    // Both flags are recomputed from each burst, so they clear as soon as a burst
                    // without "FO" or "FU" arrives.
                    IsOverLoad = buffer.Contains("FO");
                    IsBelowLoad = buffer.Contains("FU");

                    if (buffer.Contains("="))
                    {
                        // Example: "=00.5100" splits to one piece. The piece is joined to itself
                        // as "00.510000.5100", reversed to "0015.000015.00", and the first 8
                        // characters give 15.000.
                        string[] match = buffer.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                        if (match != null)
                        {
                           
                            buffer1 = match[match.Length - 1] + match[0];
                            char[] charbuffer = buffer1.ToCharArray();
                            System.Array.Reverse(charbuffer);

                            string info=new string(charbuffer);
                            if (info.Length >= 8)
                            {
                                WeightOut = Convert.ToDecimal(info.Substring(0,8));
                            }
                        }
                    }
                    else if (buffer.Contains("N"))
                    {
                        // Example: "N  1.250kg" has length 10. With 'N' removed it becomes "
                        // 1.250kg", and the first 7 characters give 1.250. A negative value such
                        // as "N -0.150kg" loses its spaces and takes 6 characters, giving -0.150.
                        buffer = buffer.Substring(buffer.IndexOf("N"));
                        char[] chArry = buffer.ToCharArray();
                        if (buffer.Length > 7)
                        {
                            buffer1 = buffer.Replace("N", "");
                            if (buffer1.Contains("-")) //重量小于0
                            {
                                buffer1 = buffer1.Replace(" ", ""); //去掉空格，防止去皮后，后面出现少位数的问题
                                WeightOut = Convert.ToDecimal(buffer1.Substring(0, 6));
                            }
                            else
                            {
                                WeightOut = Convert.ToDecimal(buffer1.Substring(0, 7));
                            }
                        }
                        else
                        {
                            // A short 'N' burst leaves WeightOut unchanged and only delays the
                            // handler.
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    // The history is emptied past 1024 entries, and stability is then not
                    // recalculated until 4 entries have built up again.
                    if (Arry.Count > 1024)
                    {
                        Arry.Clear();
                    }
                    //稳定性
                    if (Arry.Count >= 4)
                    {
                        // Compares the latest stored reading with the one three entries before it.
                        // The current value is appended afterwards. For example, stored 1.2, 1.3,
                        // 1.3, 1.3 gives "1.2" against "1.3", so the scale is not stable.
                        IsStable = (Arry[Arry.Count - 4] == Arry[Arry.Count - 1]) ? true : false;
                    }
                    Arry.Add(WeightOut.ToString());
                    // Uses WeightOut even when this burst did not update it, so the flag follows
                    // the last parsed weight.
                    IsZero = (WeightOut == 0) ? true : false;
                }
            }
            catch (System.Exception ex)
            {
                // A parse failure leaves WeightOut and the flags as the earlier steps left them.
                System.Threading.Thread.Sleep(100);
                CalculateWeightScale.Log.WriteLog("TCS：", "取重异常" + ex.ToString());
            }
        }

        public override void SendZero()
        {
            try
            {
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Write("Z");
                }
            }
            catch (System.Exception e)
            {
                CalculateWeightScale.Log.WriteLog("TCS_15的发送命令状态：清零失败" + IsOpened.ToString(), e.Message.ToString());
            }
        }
        public override void SendTare(string rbuf)
        {
            try
            {
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Write("T");
                }
            }
            catch (System.Exception e)
            {
                CalculateWeightScale.Log.WriteLog("TCS_15的发送命令状态：去皮失败" + IsOpened.ToString(), e.Message.ToString());
            }
        }
        public override void Close()
        {
            try
            {
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    // Only the connection closes. SerialPortCurrentInstance is kept so the next
                    // Open can reopen it.
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
            }
            catch (System.Exception e)
            {
                Log.WriteLog("TCS_15的关闭串口：", IsOpened.ToString() + "错误" + e.Message.ToString());
            }
        }
    }
}
