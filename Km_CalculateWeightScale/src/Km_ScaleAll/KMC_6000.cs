/*
 * Reads a KMC-6000 scale over a System.IO.Ports.SerialPort and keeps the base-class weight and
 * status fields current from the port's data events. Open builds the port once, hooks
 * SerialPortCurrentInstance_DataReceived to it and opens it. From then on, each data event parses
 * the received text, sets WeightOut, IsOverLoad, IsBelowLoad, IsZero and IsStable, and adds the
 * weight to a short history. SendZero and SendTare write one-letter commands to the same port, and
 * Close shuts it but keeps the object for a later Open. Every public method first resets Messages
 * to empty and Returns to 1, and sets Returns to -1 on failure.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    //命名为：机型编号_厂家名称
    public class KMC_6000 : CalulateWeight
    {
        /// <summary>
        ///  磅标的标识 ：磅的型号选择，目前个数为：evrorix-KMC-6000-PC秤*KMC_6000
        /// </summary>
        public static string ScaleNameType = "evrorix-KMC-6000-PC秤*KMC_6000";

        /// <summary>
        /// 磅标的厂家提示标识 
        /// </summary>
        public static string ScaleTip =
@"如果该PC秤出现取值不正确的现象，  
可尝试修改该秤在PC秤的内部设置：
  1.往右拨动开关[CAL]，按住[去皮]上电，进入内部设定。
   (屏幕显示CAL。松开去皮键，CAL闪烁三次，显示F0)
  2.将设置调到F5-1将波特率修改为“19200” 
  3.将设置调到F5-2将RS232奇偶校验位修改为“none”(无校验位) 
  4.将设置调到F5-3将通讯协议修改为“STE-1”(通讯格式) 
注意：[↑] 用于选择选项，[去皮]用于进去设置项目以及确定，[置零]用于返回";

        /// <summary>
        /// 组件SDK化重构，调用秤的初始化参数信息
        /// </summary>
        /// <returns></returns>
        public new static Dictionary<string, string> defaultArguments()
        {
            // Port "Com2" at 19200 baud with 8 data bits and 1 stop bit; the baud rate is the same
            // 19200 that ScaleTip tells the user to set inside the scale.
            Dictionary<string, string> arguments = new Dictionary<string, string>()
            {   { "WeighPort", "Com2" },  {  "BaudRate","19200" },{ "DataLength","8"},{ "StopLength","1"},{"OddEven","无"}  };
            return arguments;
        }


        /// <summary>
        /// Parsed weights stored as strings, one per data event, and read only by the stability
        /// check; the list is emptied once it grows past 1024 entries.
        /// </summary>
        private List<string> Arry = new List<string>();

        public KMC_6000()
        {
        }
        #region 串口操作
        public override void Open()
        {
            this.Messages = "";
            this.Returns = 1;
            //获取称重数据
            try
            {
                // The port object and its DataReceived subscription are created only on the first
                // Open, so an Open after Close reuses them without attaching the handler a second
                // time.
                if (this.SerialPortCurrentInstance == null)
                {
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    // SerialPort raises DataReceived only after at least 16 bytes are buffered, so
                    // the handler works on batches of text rather than on single bytes.
                    SerialPortCurrentInstance.ReceivedBytesThreshold = 16;
                    SerialPortCurrentInstance.DataReceived += new SerialDataReceivedEventHandler(SerialPortCurrentInstance_DataReceived);
                }


                //对同一个serialPort对象多次指向open 方法后， 会不科学造成异常，如 access!! 
                if (this.IsOpened == false)
                {
                    // IsOpened is read back from the port after the call, so if the port did not
                    // open, the check below reports failure with Returns -1.
                    SerialPortCurrentInstance.Open();
                    this.IsOpened = SerialPortCurrentInstance.IsOpen;
                    Km_ScaleLog.WriteLog("KMC-6000", "请求打开端口状态：" + PortName + " " + BaudRate + " " + MyParity);
                }


                if (this.IsOpened == false)
                {
                    this.Messages = "KMC-6000请求打开端口失败：" + PortName + BaudRate;
                    this.Returns = -1;
                }
            }
            catch (Exception Ee)
            {
                // Any exception from building or opening the port, such as an unknown port name or
                // a port already in use, ends up here and is logged with the current IsOpened
                // value.
                Km_ScaleLog.WriteLog("KMC-6000的打开串口：" + this.IsOpened.ToString(), Ee.Message.ToString());
                this.Messages = "KMC-6000请求打开端口异常：" + Ee.Message.ToString();
                this.Returns = -1;
            }

        }
        private void SerialPortCurrentInstance_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                j = 0;
                string aa = string.Empty;
                // ReadExisting returns whatever text is buffered, which can hold more than one
                // frame or only part of one; every check below runs on this whole chunk.
                string readData = SerialPortCurrentInstance.ReadExisting();
                if (readData != null)
                {
                    //取超载
                    IsOverLoad = readData.Contains("FO");

                    //取低载
                    IsBelowLoad = readData.Contains("FU");

                    //取重量
                    if (readData.Contains("="))
                    {
                        // The leading "1" puts a non-empty element before the first '=', so after
                        // the split with empty entries removed, index 1 is the text after the '='.
                        // For example, "=05.10000" becomes "1=05.10000" and splits into "1" and
                        // "05.10000".
                        readData = "1" + readData;
                        string[] tempStr = readData.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                        if (tempStr != null && tempStr.Length > 1)
                        {
                            aa = tempStr[1];
                            // The field is reversed and then its first eight characters are read,
                            // so "05.10000" becomes "00001.50" and converts to 1.50. A field
                            // shorter than eight characters leaves WeightOut as it was.
                            char[] a = aa.ToCharArray();
                            Array.Reverse(a);
                            string g = new string(a);
                            if (g.Length >= 8)
                            {
                                WeightOut = Convert.ToDecimal(g.Substring(0, 8));
                            }
                        }
                    }
                    else if (readData.Contains("N"))
                    {
                        // The chunk is cut so it starts at its first "N". If seven or fewer
                        // characters remain from there, they are only logged after a 100 ms pause
                        // and WeightOut keeps its earlier value.
                        readData = readData.Substring(readData.IndexOf("N"));
                        readData.ToCharArray();

                        if (readData.Length > 7)
                        {
                            // Every "N" is removed. A negative value also loses its spaces and is
                            // read from six characters, so "N-  1.20000" gives "-1.200"; otherwise
                            // seven characters are read, so "N0012.500" gives "0012.50", which is
                            // 12.50. Too few characters makes Substring throw, and the catch
                            // handles it.
                            aa = readData.Replace("N", "");
                            if (aa.Contains("-"))

                            {
                                aa = aa.Replace(" ", "");
                                WeightOut = Convert.ToDecimal(aa.Substring(0, 6));
                            }
                            else
                            {
                                WeightOut = Convert.ToDecimal(aa.Substring(0, 7));
                            }
                        }
                        else
                        {
                            Thread.Sleep(100);
                            Km_ScaleLog.WriteLog("ceshimmm:", readData);
                        }
                    }

                    // Once the history is emptied, IsStable keeps its last value until four new
                    // readings have been stored.
                    if (Arry.Count > 1024) Arry.Clear();

                    // Stability compares the fourth-newest and the newest stored readings before
                    // the current one is added. For stored readings 1.200, 1.201, 1.203 and 1.204
                    // the difference is 0.004, which is within 0.005, so IsStable becomes true.
                    if (Arry.Count >= 4)
                    {
                        decimal a = Convert.ToDecimal(Arry[Arry.Count - 4]);
                        decimal b = Convert.ToDecimal(Arry[Arry.Count - 1]);


                        if (Math.Abs(a - b) <= 0.005m)
                        {
                            IsStable = true;
                        }
                        else
                        {
                            IsStable = false;
                        }


                    }
                    // The reading is stored after the check, so it affects stability only from the
                    // next event. It is stored even when this chunk held no parsable weight, in
                    // which case it repeats the previous WeightOut.
                    Arry.Add(WeightOut.ToString());

                    IsZero = WeightOut == 0;
                }

                // Every event logs WeightOut, including events whose text carried no weight.
                Km_ScaleLog.WriteLog("取重:", WeightOut.ToString());

            }
            catch (Exception ex)
            {
                // Errors from reading or parsing are caught here, so one bad chunk does not stop
                // later events. The handler pauses 100 ms, logs the error and sets Returns to -1.
                Thread.Sleep(100);
                Km_ScaleLog.WriteLog("KMC-6000：", "取重异常" + ex.ToString());
                this.Messages = "KMC-6000：取重异常：" + ex.ToString();
                this.Returns = -1;
            }

        }
        public override void SendZero()
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                // The zero command "Z" is written only while IsOpened is true; otherwise the
                // method ends with Returns still 1.
                if (this.IsOpened == true)
                    SerialPortCurrentInstance.Write("Z");
            }
            catch (Exception re)
            {
                Km_ScaleLog.WriteLog("KMC-6000的发送命令状态：清零失败" + this.IsOpened.ToString(), re.Message.ToString());
                this.Messages = "KMC-6000的发送命令状态：清零失败" + re.Message.ToString();
                this.Returns = -1;
            }
        }

        public override void SendTare(string rbuf)
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                // The tare command is the single letter "T"; this scale does not use rbuf.
                if (this.IsOpened == true)
                    SerialPortCurrentInstance.Write("T");
            }
            catch (Exception re)
            {
                Km_ScaleLog.WriteLog("KMC-6000的发送命令状态：去皮失败" + this.IsOpened.ToString(), re.Message.ToString());
                this.Messages = "KMC-6000的发送命令状态：去皮失败" + re.Message.ToString();
                this.Returns = -1;
                return;
            }
        }
        public override void Close()
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                if (this.IsOpened == true)
                {
                    // IsOpened is read back from the port after closing, while the SerialPort
                    // object and its handler stay in place for the next Open.
                    SerialPortCurrentInstance.Close();
                    this.IsOpened = SerialPortCurrentInstance.IsOpen;
                }
            }
            catch (Exception re)
            {
                Km_ScaleLog.WriteLog("KMC-6000的关闭串口：", this.IsOpened.ToString() + "错误" + re.Message.ToString());
                this.Messages = "KMC-6000的关闭串口：" + this.IsOpened.ToString() + "错误" + re.Message.ToString();
                this.Returns = -1;
                return;
            }
        }
        #endregion
    }
}
