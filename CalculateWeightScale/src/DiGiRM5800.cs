/*
 * Drives a scale, its printer and its cash drawer by calling functions exported from a native
 * library rather than through a configured serial port. Each poll calls read_standard into a
 * 32-byte buffer and decodes it by fixed offsets: a status byte whose low three bits give stable,
 * zero and tare, then weight text and tare text. Zero, tare, printer and drawer commands each call
 * one export; the code treats a return of 240 as success and logs any other value. Printing goes
 * two ways: ScalePrintInfo sends a prepared text block, while Print lays out rows from an XML
 * file. Both finish with BeginPrint(0).
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Xml;

namespace CalculateWeightScale
{
    public class DiGiRM5800 : CalulateWeight
    {
        /// <summary>
        /// 1.读取稳定的净重(Download&Upload)
        /// </summary>
        [DllImport("RM5800PC.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int read_standard(byte[] str);

        /// <summary>
        /// 2.打开打印模块
        /// </summary>
        [DllImport("RM5800PC.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int OpenPrinter();

        /// <summary>
        /// 3.打印文本
        /// </summary>
        [DllImport("RM5800PC.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int PrintText(byte[] str, int FontSize);

        /// <summary>
        /// 4.关闭打印模块
        /// </summary>
        [DllImport("RM5800PC.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int ClosePrinterEx();

        /// <summary>
        /// 5.开始打印
        /// </summary>
        [DllImport("RM5800PC.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int BeginPrint(int PrintType);

        /// <summary>
        /// 6.打印Bitmap图片
        /// </summary>
        [DllImport("RM5800PC.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int PrintBitmap(string bmpFilePath, int LabelAngle);

        /// <summary>
        /// 21.归零
        /// </summary>
        [DllImport("RM5800PC.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int send_zero();

        /// <summary>
        /// 23.去皮(preset or add tare weight,using key tare)
        /// </summary>
        [DllImport("RM5800PC.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int send_tare(string rbuf);

        /// <summary>
        /// 24.打开钱箱
        /// </summary>
        [DllImport("RM5800PC.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int OpenCashDrawerEx();

        /// <summary>
        /// 25.切割纸带（纸切、纸刀）
        /// </summary>
        [DllImport("RM5800PC.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int CutPaper();


        /// <summary>
        /// Display text and class name are joined by '*', as in the other scale classes.
        /// </summary>
        public static string ScaleNameType = "寺岗RM-5800-PC秤*DiGiRM5800";

        /// <summary>
        /// The tip says no port settings are needed, since the scale is reached through the library
        /// calls declared above.
        /// </summary>
        public static string ScaleTip = "1、对设置项无要求，选秤即可\r\n"+
                                        "注意：打印使用驱动打印，选择打印类型即可";

        public DiGiRM5800()
        {
            // Sets the inherited IsPCPrint flag for this scale, matching the tip's note that
            // printing goes through the driver.
            IsPCPrint = true;
        }

        /// <summary>
        /// 页面UI控件控制默认值
        ///     用于不同的秤参数扩展（如显示的控件是否可用，显示值，轮训时间间隔）
        /// </summary>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Every indicator, the tare labels and all three buttons are enabled. Interval 100 is
            // the shortest polling period of the scale classes here. Add throws on a key the
            // dictionary already holds.
            ControlParams.Add("PanelWeightState", "true");
            ControlParams.Add("PanelWeightData", "true");
            ControlParams.Add("PanelWeightButton", "true");
            ControlParams.Add("lblWeightState", "true");
            ControlParams.Add("plStable", "true");
            ControlParams.Add("lblStable", "true");
            ControlParams.Add("plZero", "true");
            ControlParams.Add("lblZero", "true");
            ControlParams.Add("plSuttle", "true");
            ControlParams.Add("lblSuttle", "true");
            ControlParams.Add("lblScaleWeight", "true");
            ControlParams.Add("lblNumScaleWeight", "true");
            ControlParams.Add("lblTareWeight", "true");
            ControlParams.Add("lblNumTareWeight", "true");
            ControlParams.Add("btnRefWeight", "false");
            ControlParams.Add("SendZero", "true");
            ControlParams.Add("SendTare", "true");
            ControlParams.Add("CleanTare", "true");
            ControlParams.Add("Interval", "100");
        }

        /// <summary>
        /// 获取并解析数据
        /// </summary>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // This local shadows the inherited WeightOut and ends up holding the tare from bytes 9
            // to 15. The inherited field is set from weightGross after the try block.
            decimal WeightOut = 0;
            decimal weightGross = 0;
            bool isStable = false;
            bool isZero = false;
            bool isTare = false;
            // Nothing in this method sets these two, so the overload and underload entries always
            // report False.
            bool isOverLoad = false;
            bool isBelowLoad = false;

            dictParams = new Dictionary<string, string>();

            int readReturn = 0;
            // The layout read below is: byte 0 status bits, bytes 1-7 weight text, byte 8 a
            // separator, bytes 9-15 tare text.
            byte[] buf = new byte[32];
            string ScaleResultDesc = String.Empty;
            byte a;
            try
            {
                // read_standard fills buf in place and returns a status code.
                readReturn = read_standard(buf);
                if (buf.Length >= 18)
                {
                    // Any return other than 240 leaves all flags false and both weights at 0.
                    switch (readReturn)
                    {
                        case 240:
                            ScaleResultDesc = "成功--";
                            ScaleResultDesc += "\n State：";
                            a = buf[0];
                            // Status bits are bit 0 stable, bit 1 zero and bit 2 tare present. A
                            // status byte of 5 gives stable, not at zero, tare present.
                            if ((a & 1) == 1)
                            {
                                isStable = true;
                                ScaleResultDesc += "稳定";
                            }
                            else
                            {
                                isStable = false;
                                ScaleResultDesc += "动态";
                            }
                            if ((a & 2) == 2)
                            {
                                isZero = true;
                                ScaleResultDesc += "零位";
                            }
                            else
                            {
                                isZero = false;
                                ScaleResultDesc += "非零位";
                            }
                            if ((a & 4) == 4)
                            {
                                isTare = true;
                                ScaleResultDesc += "有皮重";
                            }
                            else
                            {
                                isTare = false;
                                ScaleResultDesc += "无皮重";
                            }
                            // ScaleResultDesc is written to the log only from the catch block
                            // below.
                            ScaleResultDesc += "\n Net_weight：" + System.Text.Encoding.Default.GetString(buf, 1, 7); ;
                            ScaleResultDesc += "\n FixSeparator：" + System.Text.Encoding.Default.GetString(buf, 8, 1); ;
                            ScaleResultDesc += "\n Tare_weight：" + System.Text.Encoding.Default.GetString(buf, 9, 7);

                            string weightSN = System.Text.Encoding.Default.GetString(buf, 1, 7);
                            // Convert.ToDecimal accepts leading and trailing spaces in the
                            // fixed-width field, so "  1.250" gives 1.250. Text that does not
                            // parse throws after the flags above are already set, so the reply can
                            // report stable with weight 0.
                            weightGross = Convert.ToDecimal(weightSN);

                            string weightST = System.Text.Encoding.Default.GetString(buf, 9, 7);
                            // If only this tare field fails, weightGross keeps the weight just
                            // parsed while the tare is reported as 0.
                            WeightOut = Convert.ToDecimal(weightST);

                            break;
                        default:
                            ScaleResultDesc = "失败";
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                ScaleResultDesc = "异常:" + ex.Message.ToString();

                // The raw buffer is decoded as text and logged together with the exception
                // message.
                string logContent = "GetWeightFromScale 返回取重完整数据：" + ScaleResultDesc + System.Text.Encoding.Default.GetString(buf, 0, buf.Length - 1);
                Log.WriteLog("DiGiRM5800", logContent);
            }

            // The inherited WeightOut gets the weight, not the tare, so other members see the last
            // weight read; it is 0 after a failed read.
            this.WeightOut = weightGross;

            dictParams.Add("IsStable", isStable.ToString());
            dictParams.Add("IsZero", isZero.ToString());
            // The tare-present bit is reported under the IsSuttle key.
            dictParams.Add("IsSuttle", isTare.ToString());
            dictParams.Add("IsOverLoad", isOverLoad.ToString());
            dictParams.Add("IsBelowLoad", isBelowLoad.ToString());
            dictParams.Add("Weight", weightGross.ToString());
            // The local WeightOut, which holds the tare, feeds the TareWeight entry.
            dictParams.Add("TareWeight", WeightOut.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
        }

        public override void SendZero()
        {
            int readReturn = 0;
            try
            {
                // The result is not returned to the caller; a return other than 240 is only
                // logged.
                readReturn = send_zero();
                if (readReturn != 240)
                {
                    Log.WriteLog("DiGiRM5800", "SendZero 返回清零状态：失败");
                }



            }
            catch (Exception ex)
            {
                Log.WriteLog("DiGiRM5800", "SendZero ：" + ex.ToString());
            }
        }

        public override void SendTare(string rbuf)
        {
            int readReturn = 0;
            try
            {
                // rbuf is passed straight to the native call, which receives it as an ANSI string
                // per the CharSet setting.
                readReturn = send_tare(rbuf);
                if (readReturn != 240)
                {
                    Log.WriteLog("DiGiRM5800", "SendTare 返回去皮状态：失败");
                }

            }
            catch (Exception ex)
            {
                Log.WriteLog("DiGiRM5800", "SendTare ：" + ex.ToString());
            }
        }

        public override void CleanTare(string rbuf)
        {
            int readReturn = 0;
            try
            {
                // Uses the same native send_tare call as SendTare, so whether the tare is cleared
                // or set depends only on the rbuf the caller passes.
                readReturn = send_tare(rbuf);
                if (readReturn != 240)
                {
                    Log.WriteLog("DiGiRM5800", "CleanTare 返回清皮状态：失败");
                }


            }
            catch (Exception ex)
            {
                Log.WriteLog("DiGiRM5800", "CleanTare ：" + ex.ToString());
            }
        }

        public override void OpenPrinterInit()
        {
            int readReturn = 0;

            try
            {
                // Opens the printer module. Like the other wrappers, it reports failure only
                // through the log.
                readReturn = OpenPrinter();
                if (readReturn != 240)
                {
                    Log.WriteLog("DiGiRM5800", "OpenPrinterInit 返回打印状态：失败");
                }


            }
            catch (Exception ex)
            {
                Log.WriteLog("DiGiRM5800", "OpenPrinterInit ：" + ex.ToString());
            }
        }

        public override void ClosePrinter()
        {
            int readReturn = 0;
            try
            {
                // Closes the printer module; failure is logged and not returned.
                readReturn = ClosePrinterEx();
                if (readReturn != 240)
                {
                    Log.WriteLog("DiGiRM5800", "ClosePrinter 返回打印状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("DiGiRM5800", "ClosePrinter ：" + ex.ToString());
            }
        }

        public override void ScalePrintInfo(string[] comParams, string[] scaleParams, string printInfo, string[] printParams, out string messageOut)
        {
            messageOut = string.Empty;
            int read1Return = 0;
            int read2Return = 0;
            string logoPath = String.Empty;
            // words starts at 24 and may be read from printParams[0], but the assignment below
            // replaces it with 9 in every case, so PrintText always gets 9.
            int words = 24;
            byte[] buf = new byte[40 * 1024];
            // A non-empty printParams must hold at least three entries, with the first two
            // numeric. Otherwise the exception is thrown outside the try block and reaches the
            // caller. An empty third entry means no logo.
            if ((printParams != null) && (printParams.Length > 0))
            {
                words = Convert.ToInt32(printParams[0]);
                int strCharLeng = Convert.ToInt32(printParams[1]);
                if (!String.IsNullOrEmpty(printParams[2]))
                {
                    logoPath = printParams[2];
                }
            }

            words = 9;

            // Without a logo path, the text gets five extra line breaks padded with spaces after
            // it.
            if (String.IsNullOrEmpty(logoPath))
            {
                printInfo = printInfo + "       \r\n       \r\n       \r\n       \r\n       \r\n       ";
            }


            // The text is encoded with the system's default code page and ends in a zero byte that
            // marks its end for the native call. This replaces the 40 KB array allocated above.
            buf = System.Text.Encoding.Default.GetBytes(printInfo + "\0");

            try
            {
                // The text is handed over first, and BeginPrint(0) then starts the job. A return
                // other than 240 from either call is logged as one failure.
                read1Return = PrintText(buf, words);
                read2Return = BeginPrint(0);
                if ((read1Return != 240) || (read2Return != 240))
                {
                    Log.WriteLog("DiGiRM5800", "寺岗PC电子秤打印失败");
                }
            }
            catch (Exception ex)
            {
                // The log shows which of the two calls had returned before the exception; a call
                // that never ran shows 0.
                string strRet = String.Format("打印文本执行情况:打印文本设置执行:{0},打印文本打印执行:{1}", read1Return, read2Return).ToString(); ;
                Log.WriteLog("DiGiRM5800", "ScalePrintInfo " + strRet + ex.ToString());
            }
        }

        public override void OpenCashDrawer()
        {
            int readReturn = 0;

            try
            {
                // Opens the drawer through the library; a return other than 240 is only logged.
                readReturn = OpenCashDrawerEx();
                if (readReturn != 240)
                {
                    Log.WriteLog("DiGiRM5800", "OpenCashDrawer 返回钱箱状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("DiGiRM5800", "OpenCashDrawer ：" + ex.ToString());
            }
        }

        public override void Print(Dictionary<string, string> printParams)
        {
            // printParams must contain the keys charWidth, panelWidth and PrintXmlName. A missing
            // key or non-numeric width throws, and nothing in this method catches it.
            int charWidth = int.Parse(printParams["charWidth"].ToString());
            int charHeight = int.Parse(printParams["panelWidth"].ToString());
            string PrintXmlName = printParams["PrintXmlName"].ToString();

            byte[] buf = new byte[40 * 1024];
            // buf1 stays a zero-filled array until the trailer block, so each br row passes
            // PrintText an array whose first byte is zero.
            byte[] buf1 = new byte[40 * 1024];

            XmlDocument xmlDoc = new XmlDocument();
            // With XmlResolver set to null, the loader resolves no external DTDs or entities while
            // reading the layout file.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PrintXmlName);
            XmlElement root = xmlDoc.DocumentElement;
            // Collects every ele element at any depth, in document order, which is the order rows
            // are printed.
            XmlNodeList nodeList = root.GetElementsByTagName("ele");

            foreach (XmlNode node in nodeList)
            {
                //获取<ele>元素的row属性
                string foodNum = ((XmlElement)node).GetAttribute("row").ToString();
                string printStr = "";

                // GetAttribute returns an empty string when row is absent, so such elements fall
                // to the default case. QRCode rows print nothing, br rows send buf1, and every
                // other row sends its inner text.
                switch (foodNum)
                {
                    case "QRCode"://"二维码":
                        break;
                    case "br"://换行符
                        int read1Return = PrintText(buf1, 24);
                        break;
                    default:
                        printStr += ((XmlElement)node).InnerText;
                        break;
                }

                // An element with empty inner text sends nothing.
                if (printStr != "")
                {
                    buf = System.Text.Encoding.Default.GetBytes(printStr + "\0");
                    int read2Return = PrintText(buf, 24);
                }
            }

            {
                // After the rows, four lines of charWidth spaces are added, and BeginPrint(0) runs
                // once, after every row has been handed to PrintText. None of these return codes
                // is checked.
                string strBlank = new string(' ', charWidth);
                buf1 = System.Text.Encoding.Default.GetBytes(strBlank + "\0");
                int readReturn = PrintText(buf1, 24);
                readReturn = PrintText(buf1, 24);
                readReturn = PrintText(buf1, 24);
                readReturn = PrintText(buf1, 24);
                readReturn = BeginPrint(0);
            }
        }
    }
}
