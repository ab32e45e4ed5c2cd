/*
 * Talks to the terminal through an imported native library for weighing, zeroing, taring, bitmap
 * printing and the cash drawer, and through a managed serial port for text printing.
 * GetScaleReturnParams polls one text reading per call into fresh local values, so a failed or
 * rejected read reports zero weight and false flags rather than the previous state. Printing needs
 * OpenPrinterInit before Print and ClosePrinter after. Print writes straight to
 * SerialPortCurrentInstance, which in this class only OpenPrinterInit sets up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO.Ports;
using System.Collections.Concurrent;

namespace CalculateWeightScale
{
    public class WintecAnyPos_T_L_L_15_T_L_L_15 : CalulateWeight
    {
        public static string ScaleNameType = "台衡_T_L_L-15/L-10B-PC秤*WintecAnyPos_T_L_L_15_T_L_L_15";
        public static string ScaleTip = @"1、对设置项无要求，选秤即可,默认的取重为：COM4
注意：打印使用指令打印，选择COM4";

        public int returnValues = 0;
        public WintecAnyPos_T_L_L_15_T_L_L_15()
            : base()
        {
            IsPCPrint = true;
        }

        /// <summary>
        /// Fills the caller's dictionary with the panels and buttons to show and the polling
        /// interval; Dictionary.Add throws if a key is already present, so the dictionary passed in
        /// must not hold these keys.
        /// </summary>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            ControlParams.Add("PanelWeightState", "true");//状态栏显示 (可选项)
            ControlParams.Add("PanelWeightData", "true");//重量数据栏 (可选项)
            ControlParams.Add("PanelWeightButton", "true");//控制按钮显示 (可选项)

            ControlParams.Add("lblWeightState", "true");//忙&&
            ControlParams.Add("plStable", "true");//四个状态点颜色
            ControlParams.Add("lblStable", "true");//四个状态字体
            ControlParams.Add("plZero", "true");//四个状态点颜色
            ControlParams.Add("lblZero", "true");//四个状态字体
            ControlParams.Add("plSuttle", "true");//四个状态点颜色
            ControlParams.Add("lblSuttle", "true");//四个状态字体

            ControlParams.Add("lblScaleWeight", "true");//毛重//&&
            ControlParams.Add("lblNumScaleWeight", "true");//毛重数值

            ControlParams.Add("lblTareWeight", "true");//皮重
            ControlParams.Add("lblNumTareWeight", "true");//皮重数值

            // The read button is the one control turned off; weight arrives through the 100 ms
            // polling interval set below.
            ControlParams.Add("btnRefWeight", "false");//读数按钮
            ControlParams.Add("SendZero", "true");//调零按钮
            ControlParams.Add("SendTare", "true");//去皮按钮
            ControlParams.Add("CleanTare", "true");//清皮按钮
            ControlParams.Add("Interval", "100");//客户端取重酚醛请求取重的间隔(毫秒)  重要（默认100毫秒请求一次）
        }


        #region 秤提供接口函数
        /// <summary>
        /// SendZero and SendTare are imported under other names so they do not clash with the
        /// overriding methods of the same name.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("WintecAnyPos_T_L_L_15.dll")]
        public static extern string ReadWeight();
        [System.Runtime.InteropServices.DllImport("WintecAnyPos_T_L_L_15.dll")]
        public static extern int OpenPrinter();
        [System.Runtime.InteropServices.DllImport("WintecAnyPos_T_L_L_15.dll")]
        public static extern int PrintText(string str, int FontSize);
        [System.Runtime.InteropServices.DllImport("WintecAnyPos_T_L_L_15.dll")]
        public static extern int ClosePrinterEx();
        [System.Runtime.InteropServices.DllImport("WintecAnyPos_T_L_L_15.dll")]
        public static extern int BeginPrint();

        [System.Runtime.InteropServices.DllImport("WintecAnyPos_T_L_L_15.dll")]
        public static extern int PrintBitmap(string bmpFilePath, int LabelAngle);

        [System.Runtime.InteropServices.DllImport("WintecAnyPos_T_L_L_15.dll", EntryPoint = "SendZero")]
        public static extern int Send_Zero();
        [System.Runtime.InteropServices.DllImport("WintecAnyPos_T_L_L_15.dll", EntryPoint = "SendTare")]
        public static extern int Send_Tare();
        [System.Runtime.InteropServices.DllImport("WintecAnyPos_T_L_L_15.dll")]
        public static extern int OpenCashBox();


        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // Every result starts as a local default on each call, so tare is always reported as
            // 0.000 and under-load as false, and nothing carries over from an earlier reading.
            decimal tar = 0M;
            decimal weightNet = 0M;
            bool stable = false;
            bool isZero = false;
            bool isNet = false;
            bool isOver = false;
            bool isbelow = false;
            dictParams = new Dictionary<string, string>();
            byte[] readoutall = new byte[32];
            string status = string.Empty;
            string resultstr = string.Empty;
            try
            {
                resultstr = ReadWeight();
                readoutall = Encoding.Default.GetBytes(resultstr);
                // Overload is tested on the raw text before the frame check, so a reply containing
                // OL sets it even when the weight part is rejected.
                if (resultstr.Contains("OL"))
                {
                    isOver = true;
                }
                else
                {
                    isOver = false;
                }
                // A reply is parsed only if it encodes to at least 18 bytes and contains WGT:;
                // otherwise the weight stays 0 and the flags stay false.
                if (readoutall.Length >= 18 && resultstr.Contains("WGT:"))
                {
                    resultstr = resultstr.Replace("WGT:", "");
                    // After WGT: is removed, the text before the first P holds a one-digit status
                    // followed by the weight.
                    string[] splitstr = resultstr.Split(new char[] { 'P' });
                    Log.WriteLog("WintecAnyPos_T_L_L_15_T_L_L_15", "SendZero 5555：" + resultstr, null);
                    status = "成功--";
                    if (splitstr.Length > 0)
                    {
                        status += "\n State：";
                        // Status digits 1, 3 and 5 are stable, 3 is also at zero, and 4 and 5
                        // carry tare; for example 50.500 gives stable, non-zero, with tare and
                        // weight 0.500, while 40.500 gives the same but moving.
                        if (splitstr[0].Substring(0, 1) == "1" || splitstr[0].Substring(0, 1) == "3" || splitstr[0].Substring(0, 1) == "5")
                        {
                            stable = true;
                            status += "稳定";
                        }
                        else
                        {
                            stable = false;
                            status += "动态";
                        }

                        if (splitstr[0].Substring(0, 1) == "3")
                        {
                            isZero = true;
                            status += "零位";
                        }
                        else
                        {
                            isZero = false;
                            status += "非零位";
                        }

                        
                        if (splitstr[0].Substring(0, 1) == "5" || splitstr[0].Substring(0, 1) == "4")
                        {
                            isNet = true;
                            status += "有皮重";
                        }
                        else
                        {
                            isNet = false;
                            status += "无皮重";
                        }

                        // Everything after the status digit is the weight; empty or non-numeric
                        // text throws into the catch, and the flags already set are still reported
                        // with weight 0.
                        string str1 = splitstr[0].Substring(1);

                        weightNet =Convert.ToDecimal(str1);
                        
                    }
                }
            }
            catch (Exception ex)
            {
                status = "异常:" + ex.Message.ToString();
                // Logs the exception text together with the raw reply bytes, less the last one.
                string Eststr = "GetWeightFromScale 返回取重完整数据：" + status + Encoding.Default.GetString(readoutall, 0, readoutall.Length - 1);
                Log.WriteLog("WintecAnyPos_T_L_L_15", Eststr, null);
            }
            // WeightOut is overwritten even after a failure, so a bad read publishes 0.
            WeightOut = weightNet;
            dictParams.Add("IsStable", stable.ToString());
            dictParams.Add("IsZero", isZero.ToString());
            dictParams.Add("IsSuttle", isNet.ToString());
            dictParams.Add("IsOverLoad", isOver.ToString());
            dictParams.Add("IsBelowLoad", isbelow.ToString());
            dictParams.Add("Weight", weightNet.ToString("f3"));
            dictParams.Add("TareWeight", tar.ToString("f3"));
            dictParams.Add("ErrorMessage", MessageOut);
        }

        public override void SendZero()
        {
            int returnVlaues = 0;
            try
            {
                returnVlaues = Send_Zero();
                // The library reports a successful zero with 240; any other value is only logged,
                // and the method returns normally either way.
                if (returnVlaues != 240)
                {
                    Log.WriteLog("WintecAnyPos_T_L_L_15_T_L_L_15", "SendZero 返回清零状态：失败", null);
                }
                
            }
            catch (Exception ex)
            {
                Log.WriteLog("WintecAnyPos_T_L_L_15_T_L_L_15", "SendZero ：" + ex.ToString(), null);
            }
        }

        public override void SendTare(string rbuf)
        {
            int returnVlaues = 0;
            try
            {
                returnVlaues = Send_Tare();
                // Uses the same 240 success code as SendZero; failures are logged and never
                // thrown.
                if (returnVlaues != 240)
                {
                    Log.WriteLog("WintecAnyPos_T_L_L_15_T_L_L_15", "SendTare 返回去皮状态：失败", null);
                }
                
            }
            catch (Exception ex)
            {
                Log.WriteLog("WintecAnyPos_T_L_L_15_T_L_L_15", "SendTare ：" + ex.ToString(), null);
            }
        }

        public override void CleanTare(string rbuf)
        {
            int returnVlaues = 0;
            try
            {
                // A non-240 result or an exception is logged, never passed to the caller.
                returnVlaues = Send_Tare();
                if (returnVlaues != 240)
                {
                    Log.WriteLog("WintecAnyPos_T_L_L_15_T_L_L_15", "CleanTare 返回清皮状态：失败", null);
                }
               
            }
            catch (Exception ex)
            {
                Log.WriteLog("WintecAnyPos_T_L_L_15_T_L_L_15", "CleanTare ：" + ex.ToString(), null);
            }
        }


        /// <summary>
        /// 开启打印端口
        /// </summary>
        public override void OpenPrinterInit()
        {
            try
            {
                // Builds a new port on a fixed COM4 at 115200 baud, 8 data bits, no parity and one
                // stop bit, ignoring the configured PortName and BaudRate; it replaces whatever
                // SerialPortCurrentInstance held.
                SerialPortCurrentInstance = new SerialPort("COM4", 115200,
                    System.IO.Ports.Parity.None, 8,
                    System.IO.Ports.StopBits.One);

                // A freshly built SerialPort is never open, so this always calls Open; the second
                // check only logs, and an Open that throws lands in the catch.
                if (!SerialPortCurrentInstance.IsOpen)
                {
                    SerialPortCurrentInstance.Open();
                }
                if (!SerialPortCurrentInstance.IsOpen)
                {
                    Log.WriteLog("WintecAnyPos_T_L_L_15_T_L_L_15", "OpenPrinterInit 返回打印状态：失败", null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("WintecAnyPos_T_L_L_15_T_L_L_15", "OpenPrinterInit ：" + ex.ToString(), null);
            }
        }

        /// <summary>
        /// 关闭打印端口
        /// </summary>
        public override void ClosePrinter()
        {

            try
            {
                // Any exception here, including one from a port that was never set up, is logged
                // rather than thrown.
                if (SerialPortCurrentInstance.IsOpen)
                {
                    SerialPortCurrentInstance.Close();
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("WintecAnyPos_T_L_L_15_T_L_L_15", "ClosePrinter ：" + ex.ToString(), null);
            }


        }

        public override void Print(Dictionary<string, string> printParams)
        {
            // Both keys are required: a missing key throws KeyNotFoundException and non-numeric
            // text throws FormatException. Print has no catch, so either reaches the caller before
            // anything is printed.
            int charWidth = int.Parse(printParams["charWidth"].ToString());
            int panelWidth = int.Parse(printParams["panelWidth"].ToString());

            string printxmlPath = printParams["PrintXmlName"].ToString();

            //命令初始化
            XmlDocument docSend = new XmlDocument();
            // Clearing XmlResolver stops Load from fetching external DTDs or entities referenced
            // by the print template.
            docSend.XmlResolver = null;
            docSend.Load(printxmlPath);
            XmlElement printXml = docSend.DocumentElement;
            // Every ele element under the root, at any depth, is handled in document order, and
            // its row attribute chooses the action.
            XmlNodeList childSend = printXml.GetElementsByTagName("ele");
            foreach (XmlNode nodeSend in childSend)
            {

                string attr11 = ((XmlElement)nodeSend).GetAttribute("row");
                string config11 = ((XmlElement)nodeSend).InnerText;
                if (attr11 == "QRCodeFile")
                {
                    string QRstr = ((XmlElement)nodeSend).InnerText;
                    if (!String.IsNullOrWhiteSpace(QRstr))
                    {
                        // Bitmaps go through the native library at angle 0 while text goes through
                        // the serial port, so the two do not share one write stream; a blank path
                        // is skipped.
                        PrintBitmap(QRstr, 0);
                    }

                }

                else if (attr11 == "br")
                {
                    SerialPortCurrentInstance.Write("\r\n");
                }
                else
                {
                    // Any other row writes its inner text in the system default encoding followed
                    // by CRLF, so an element without a row attribute prints as a text line.
                    byte[] sendPrintByte1 = Encoding.Default.GetBytes(config11);
                    SerialPortCurrentInstance.Write(sendPrintByte1, 0, sendPrintByte1.Length);
                    SerialPortCurrentInstance.Write("\r\n");

                }

            }
            // The trailing byte sequence is sent only when Print_Cut is exactly "1", after all
            // rows are written.
            if (Print_Cut == "1")
            {
                byte[] sendPrintByte7 = new byte[] { 0x1D, 0x56, 0x01 };
                SerialPortCurrentInstance.Write(sendPrintByte7, 0, sendPrintByte7.Length);
            }
        }

        public override void OpenCashDrawer()
        {
            int returnVlaues = 0;

            try
            {
                returnVlaues = OpenCashBox();
                // The cash drawer call counts 1 as success, unlike the 240 used by the scale
                // commands.
                if (returnVlaues != 1)
                {
                    Log.WriteLog("WintecAnyPos_T_L_L_15_T_L_L_15", "OpenCashDrawer 返回钱箱状态：失败", null);
                }

            }
            catch (Exception ex)
            {
                Log.WriteLog("WintecAnyPos_T_L_L_15_T_L_L_15", "OpenCashDrawer ：" + ex.ToString(), null);
            }
        }

        #endregion



    }
}
