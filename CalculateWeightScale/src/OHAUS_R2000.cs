/*
 * Parses weight lines as they arrive on a serial port, inside the DataReceived handler rather than
 * on request. Open creates the SerialPort once, subscribes the handler and opens the port. Each
 * event appends incoming text to frameBuffer, takes the newest complete line, and stores weight,
 * stability, zero, overload and underload in inherited fields that other code reads. SendZero and
 * SendTare write single-letter commands to the same port.
 */
using System;
using System.Collections.Generic;

using System.Linq;


using System.IO.Ports;

namespace CalculateWeightScale
{
    public class OHAUS_R2000 : CalulateWeight
    {
        public static string ScaleNameType = "奥豪斯-R2000-计价秤*OHAUS_R2000";
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、数据位：8位\r\n4、停止位：1个\r\n5、奇偶校验：无";
        public OHAUS_R2000() { }

        // Received characters that do not yet form a complete line-terminated frame.
        private string frameBuffer = "";

        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> defaultArgu = new Dictionary<string, string>();
            defaultArgu.Add("WeighPort", "COM1");
            defaultArgu.Add("BaudRate", "9600");
            defaultArgu.Add("DataLength", "8");
            defaultArgu.Add("StopLength", "1");
            defaultArgu.Add("OddEven", "0");
            return defaultArgu;


        }
        /// <summary>
        /// 打开端口
        /// </summary>
        public override void Open()
        {
            try
            {
                // The port object is created, and the handler subscribed, only when no port object
                // exists, so calling Open again never adds a second subscription.
                if (this.SerialPortCurrentInstance == null)
                {
                    this.SerialPortCurrentInstance = new SerialPort(this.PortName, this.BaudRate, this.MyParity, this.DataBits, this.StopBits);
                    // DataReceived is raised only once at least 22 bytes are waiting in the
                    // receive buffer.
                    this.SerialPortCurrentInstance.ReceivedBytesThreshold = 22;
                    this.SerialPortCurrentInstance.DataReceived += new SerialDataReceivedEventHandler(this.SerialPortCurrentInstance_DataReceived);
                }
                //如果端口没打开
                if (!this.SerialPortCurrentInstance.IsOpen)
                {
                    //打开端口
                    this.SerialPortCurrentInstance.Open();
                    // IsOpened and IsCheck are set only when this call actually opened the port.
                    this.IsOpened = true;
                    this.IsCheck = true;

                }
                Log.WriteLog("打开端口,端口状态：" + SerialPortCurrentInstance.IsOpen.ToString(), "");

            }
            catch (Exception ex)
            {
                Log.WriteLog("端口打开异常：" + ex.Message.ToString(), "");
            }

        }

        /// <summary>
        /// SerialPort raises this on a secondary thread, not the UI thread, so these field writes
        /// race with whatever code reads them.
        /// </summary>
        private void SerialPortCurrentInstance_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            j = 0;
            //读取串口数据
            this.frameBuffer += this.SerialPortCurrentInstance.ReadExisting();
            int end = this.frameBuffer.LastIndexOf('\n');
            if (end < 0)
            {
                return;
            }
            // Only the last complete line is parsed, and older complete lines in the same buffer
            // are dropped. For example, "A\r\nB\r\nC" gives end 5 and start 3, so the line is
            // "B\r" and "C" stays buffered for the next event.
            int start = end > 0 ? this.frameBuffer.LastIndexOf('\n', end - 1) + 1 : 0;
            string resultString = this.frameBuffer.Substring(start, end - start);
            this.frameBuffer = this.frameBuffer.Substring(end + 1);
            try
            {
                //超重
                this.IsOverLoad = resultString.Contains("Err 8.3");
                //欠载
                this.IsBelowLoad = resultString.Contains("Err 8.4");
                //如果超重或者欠载那么已无其他返回值
                if (this.IsOverLoad || this.IsBelowLoad)
                {
                    this.IsZero = false;
                    this.IsStable = false;
                    return;
                }
                //返回的重量
                this.WeightOut = Convert.ToDecimal(resultString.Substring(0, 11));
                //是否稳定
                this.IsStable = resultString.Substring(18, 1) == " ";
                //是否零位
                this.IsZero = this.WeightOut == 0;
                string unit = resultString.Substring(12, 5).Trim();
                //如果单位是克的话
                if (unit == "g")
                {
                    // Gram readings become kilograms, e.g. "    125.000" with unit "g" gives
                    // 0.125; other units are kept unchanged.
                    this.WeightOut = this.WeightOut / 1000;
                }
            }
            catch (Exception ex)
            {
                // After a bad line, the sleep blocks the event thread for 100 ms.
                System.Threading.Thread.Sleep(100);
                Log.WriteLog("获取值：" + resultString + "错误：" + ex.Message.ToString(), "");

            }
        }

        /// <summary>
        /// 清零
        /// </summary>
        public override void SendZero()
        {
            // If no port object exists, the IsOpen check throws NullReferenceException, which the
            // catch logs; the same holds for SendTare.
            string cmd = "Z\r\n";
            try
            {
                if (this.SerialPortCurrentInstance.IsOpen)
                {
                    this.SerialPortCurrentInstance.Write(cmd);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog(" OHAUS_R2000", "SendZero 清零：" + ex.ToString());

            }
        }

        /// <summary>
        /// 去皮
        /// </summary>
        /// <param name="buffer"></param>
        public override void SendTare(string buffer)
        {
            string cmd = "T\r\n";
            try
            {
                if (this.SerialPortCurrentInstance.IsOpen)
                {
                    this.SerialPortCurrentInstance.Write(cmd);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("OHAUS_R2000", "SendTare 去皮：" + ex.ToString());

            }
        }
    }
}
