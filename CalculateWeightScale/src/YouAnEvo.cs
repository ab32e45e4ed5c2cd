/*
 * Drives one scale model through a native library: weighing, zeroing, tare handling, cash drawer
 * and receipt printing are calls into its exported functions. The command wrappers treat a status
 * of 0xf0 as success and otherwise only log a failure. GetScaleReturnParams reads a 32-byte
 * record, decodes a status byte and two seven-character weight fields, stores the net weight in
 * WeightOut and returns flags and weights as strings. Print walks the ele elements of an XML
 * layout file, sending each one as text, a blank line or a bitmap, then feeds paper and starts the
 * print, adding a second start call when Print_Cut is "1". Device-call failures are caught and
 * logged everywhere except in Print, which lets exceptions reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;
using System.Data;
using System.Text;

namespace CalculateWeightScale
{
    /// <summary>
    /// Sets IsPCPrint at construction and overrides the weighing, tare, zero, drawer and printing
    /// operations with native calls; Open, Close and ScaleInit are inherited unchanged.
    /// </summary>
    public class YouAnEvo : CalulateWeight
    {
        /// <summary>
        /// Every import from this library uses stdcall and marshals .NET strings as ANSI; byte
        /// arrays are passed so that the native side can read or fill them.
        /// </summary>
        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int read_baseinfo(Byte[] buf);

        /// <summary>
        /// Fills the caller's buffer with the weighing record that GetScaleReturnParams decodes,
        /// and returns a status code that selects how that buffer is read.
        /// </summary>
        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int read_standard_stdcall(Byte[] str);

        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int OpenPrinter();

        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ClosePrinterEx();

        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int SetScaleType(int scaleType);

        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int BeginPrint(int PrintType);

        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int SetInvoiceParameter(int HeaderReserveRows, int DataRows);

        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int PrintText(String str, int FontSize);

        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int PrintTextByPaperWidth(String str, int FontSize, int PaperWidth);

        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int SetPrintContrast(int Contrast);

        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int PrintBitmapFile(String bmpFilePath, int LabelAngle);

        #region 取重命令
        /// <summary>
        /// The tare commands take a zero-terminated ASCII buffer, built by SendPreTare, SendTare
        /// and CleanTare; send_zero takes no argument.
        /// </summary>
        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int send_zero();
        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int send_pre_tare(Byte[] str);
        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int set_tare_bykey(Byte[] str);
        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int clear_tare(Byte[] str);
        #endregion

        [DllImport(@"YouAn\pos_ad_UAN.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int OpenCashDrawerEx();

        /// <summary>
        /// kernel32 Beep plays a tone at the given frequency in hertz for the given milliseconds;
        /// here it sounds once on overload and below-load readings.
        /// </summary>
        [DllImport("kernel32.dll")]
public static  extern int Beep(int dw, int du);


        /// <summary>
        /// 秤类型
        /// </summary>
        public static string ScaleNameType = "有安T-5158-PC秤*YouAnEvo";

        /// <summary>
        /// 秤提示
        /// </summary>
        public static string ScaleTip = "1、对设置项无要求，选秤即可\r\n注意：打印使用驱动打印，选择打印类型即可";


        /// <summary>
        /// Marks this scale as printing through the PC, replacing the base default of false.
        /// </summary>
        public YouAnEvo()
        {
            this.IsPCPrint = true;
        }

        /// <summary>
        /// Uses the same keys as the base layout, but here the zero, net and tare indicators and
        /// the tare-clear command are switched on.
        /// </summary>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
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
        /// Works on local variables rather than the inherited IsStable, IsZero and related fields,
        /// so WeightOut is the only instance value updated; the base class's IsCheck and j handling
        /// does not run here.
        /// </summary>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            decimal wt = 0;
            decimal tareWeight = 0;

            bool stable = false;
            bool zero = false;
            bool nt = false;
            bool overload = false;
            bool belowload = false;

            //秤返回的参数定义
            dictParams = new Dictionary<string, string>();
            int ret = 0;
            Byte[] buffer = new Byte[32];
            string strdata = string.Empty;
            try
            {
                Log.WriteLog("------------------------------", "");
                Log.WriteLog("YouAnEvo开始取重。", "");
                // The return code, not the buffer contents, decides which branch below interprets
                // the reading.
                ret = read_standard_stdcall(buffer);
                Log.WriteLog("YouAnEvo读取成功。", "");

                if (buffer.Length >= 18)
                {
                    switch (ret)
                    {
                        // -1 and -2 only set the overload or below-load flag and beep once; weight
                        // and tare stay 0 and the buffer is not parsed.
                        case -1://超载
                            overload = true;
                            Beep(1000, 100);
                            break;
                        case -2://低载
                            belowload = true;
                            Beep(1000, 100);
                            break;
                        case 0xf0:
                            strdata = "成功--";
                            strdata += "\n State：";

                            Byte conctain;
                            // Byte 0 holds status bits: bit 0 stable, bit 1 zero, bit 2 tare
                            // present. A status byte of 0x05 gives stable and tare true and zero
                            // false.
                            conctain = buffer[0];
                            if ((conctain & 0x01) == 0x01)
                            { stable = true; strdata += "稳定"; }
                            else
                            { stable = false; strdata += "动态"; }

                            if ((conctain & 0x02) == 0x02)
                            { zero = true; strdata += "零位"; }
                            else
                            { zero = false; strdata += "非零位"; }

                            if ((conctain & 0x04) == 0x04)
                            { nt = true; strdata += "有皮重"; }
                            else
                            { nt = false; strdata += "无皮重"; }                            

                            // Bytes 1 to 7 hold the net weight text, byte 8 a separator and bytes
                            // 9 to 15 the tare text, all decoded with Encoding.Default. Text such
                            // as " 01.250" converts to 1.250 in a culture that uses a dot, while
                            // blank or non-numeric text makes Convert.ToDecimal throw and ends in
                            // the catch.
                            strdata += "\n Net_weight：" + Encoding.Default.GetString(buffer, 1, 7);
                            strdata += "\n FixSeparator：" + Encoding.Default.GetString(buffer, 8, 1);
                            strdata += "\n Tare_weight：" + Encoding.Default.GetString(buffer, 9, 7);
                            string valueweight = Encoding.Default.GetString(buffer, 1, 7);
                            // Net weight is converted before tare, so if only the tare text fails
                            // to convert, this reading's flags and net weight are still reported
                            // with a tare of 0.
                            wt = Convert.ToDecimal(valueweight);

                            string valuetare = Encoding.Default.GetString(buffer, 9, 7);
                            tareWeight = Convert.ToDecimal(valuetare);
                            
                            break;

                        // Any other status leaves every flag false and both weights 0.
                        default:
                            strdata = "失败";
                            break;

                    }
                }
            }
            catch (Exception ex)
            {
                // The catch logs the message with the first 31 buffer bytes (Length - 1) and then
                // falls through, so a result dictionary is still built from whatever was set
                // before the exception.
                strdata = "异常:" + ex.Message.ToString();
                string mes = "GetWeightFromScale 返回取重完整数据：" + strdata + Encoding.Default.GetString(buffer, 0, buffer.Length - 1);
                Log.WriteLog("YouAnEvo", mes);
            }

            Log.WriteLog("YouAnEvo解析成功返回数据：" + wt.ToString(),"");
            // WeightOut is overwritten on every call, and becomes 0 whenever no reading was
            // parsed.
            this.WeightOut = wt;

            dictParams.Add("IsStable", stable.ToString());
            dictParams.Add("IsZero", zero.ToString());
            dictParams.Add("IsSuttle", nt.ToString());
            dictParams.Add("IsOverLoad", overload.ToString());
            dictParams.Add("IsBelowLoad", belowload.ToString());

            dictParams.Add("Weight", wt.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());

            // ErrorMessage is the inherited MessageOut, which this method never changes.
            dictParams.Add("ErrorMessage", MessageOut);
        }

        /// <summary>
        /// 连接打印机
        /// </summary>
        public override void OpenPrinterInit()
        {
            // A status other than 0xf0 is only logged, so the caller gets no signal that the
            // printer did not open; ClosePrinter below follows the same pattern.
            int ret = 0;
            try
            {
                ret = OpenPrinter();
                if (ret != 0xf0)
                {
                    Log.WriteLog("YouAnEvo", "OpenPrinterInit 返回打印状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("YouAnEvo", "OpenPrinterInit ：" + ex.ToString());
            }
        }

        /// <summary>
        /// 关闭打印机
        /// </summary>
        public override void ClosePrinter()
        {
            int ret = 0;
            try
            {
                ret = ClosePrinterEx();
                if (ret != 0xf0)
                {
                    Log.WriteLog("YouAnEvo", "ClosePrinter 返回打印状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("YouAnEvo", "ClosePrinter ：" + ex.ToString());
            }
        }

        public override void SendPreTare(string rbuf)
        {
            int ret = 0;
            try
            {
                Byte[] buffer = new Byte[32];
                // The array created above is replaced by the ASCII bytes of rbuf and a trailing
                // zero for the native call.
                buffer = System.Text.Encoding.ASCII.GetBytes(rbuf + "\0");
                ret = send_pre_tare(buffer);
                if (ret != 0xf0)
                {
                    Log.WriteLog("YouAnEvo", "SendPreTare 返回去皮状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("YouAnEvo", "SendPreTare ：" + ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same pattern as SendPreTare but calls set_tare_bykey. A null rbuf yields
        /// just the zero byte, because string concatenation treats null as empty, and characters
        /// outside ASCII are encoded as '?'.
        /// </summary>
        public override void SendTare(string rbuf) 
        {
            int ret = 0;
            try
            {
                Byte[] buffer = new Byte[32];
                buffer = System.Text.Encoding.ASCII.GetBytes(rbuf + "\0");
                ret = set_tare_bykey(buffer);
                if (ret != 0xf0)
                {
                    Log.WriteLog("YouAnEvo", "SendTare 返回去皮状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("YouAnEvo", "SendTare ：" + ex.ToString());
            }
        }
        /// <summary>
        /// Clears tare with clear_tare, using the same zero-terminated ASCII form of rbuf; a
        /// failure status is only logged.
        /// </summary>
        public override void CleanTare(string rbuf) 
        {
            int ret = 0;
            try
            {
                Byte[] buffer = new Byte[32];
                buffer = System.Text.Encoding.ASCII.GetBytes(rbuf + "\0");
                ret = clear_tare(buffer);
                if (ret != 0xf0)
                {
                    Log.WriteLog("YouAnEvo", "CleanTare 返回清皮状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("YouAnEvo", "CleanTare ：" + ex.ToString());
            }
        }

        /// <summary>
        /// 置零
        /// </summary>
        public override void SendZero()
        {
            int ret = 0;
            try
            {
                // As with the tare commands, a status other than 0xf0 is logged and not raised.
                ret = send_zero();
                if (ret != 0xf0)
                {
                    Log.WriteLog("YouAnEvo", "SendZero 返回清零状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("YouAnEvo", "SendZero ：" + ex.ToString());
            }
        }

        /// <summary>
        /// 钱箱控制
        /// </summary>
        public override void OpenCashDrawer()
        {
            // The drawer call runs on a new thread so OpenCashDrawer returns at once. That thread
            // is a foreground thread by default, so it keeps the process alive until the native
            // call returns, and any failure is logged from that thread.
            Thread td = new Thread(delegate()
            {
                int ret = 0;
                try
                {
                    ret = OpenCashDrawerEx();
                    if (ret != 0xf0)
                    {
                        Log.WriteLog("YouAnEvo", "OpenCashDrawer 返回钱箱状态：失败");
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteLog("YouAnEvo", "OpenCashDrawer ：" + ex.ToString());
                }
            });
            td.Start();
        }

        /// <summary>
        /// 打印方式
        /// </summary>
        /// <param name="printParams"></param>
        public override void Print(Dictionary<string, string> printParams)
        {
            // charWidth and PrintXmlName must both be present: a missing key throws
            // KeyNotFoundException and a non-integer charWidth throws FormatException, and neither
            // is caught here. charWidth is the number of spaces that make up a blank line.
            int charWidth=int.Parse(printParams["charWidth"].ToString());
            string xmlPathName = printParams["PrintXmlName"].ToString();

            //调整打印机灰底打印条纹时打印色重条问题
            SetPrintContrast(5);

            //根据配置文件打印
            XmlDocument doc = new XmlDocument();
            // A missing file or malformed XML throws out of Print. GetElementsByTagName finds ele
            // elements at any depth below the root, in document order.
            doc.Load(xmlPathName);
            XmlElement root = doc.DocumentElement;
            XmlNodeList list = root.GetElementsByTagName("ele");
            foreach (XmlNode node in list)
            {
                string strText = ((XmlElement)node).InnerText;
                // GetAttribute returns an empty string when row is absent, so such an element
                // falls to the default branch and prints its text.
                string prow=((XmlElement)node).GetAttribute("row").ToString();

                switch (prow)
                {
                    case "br":
                        // A blank line is charWidth spaces; every text call in this method passes
                        // font size 23 and paper width 52.
                        PrintTextByPaperWidth(new string(' ', charWidth), 23,52);
                        break;
                    case "QRCode":
                        // The QR image is always read from QrCode.bmp in the application base
                        // directory, not from the element's text; when that file is missing, the
                        // element prints nothing.
                        string PathQrcode = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "QrCode.bmp";                        
                        if (File.Exists(PathQrcode))
                        {
                            PrintBitmapFile(PathQrcode, 0);
                        }
                        break;
                    // Rows marked barcode are printed as ordinary text, exactly like the default
                    // branch.
                    case "barcode":
                        PrintTextByPaperWidth(strText, 23, 52);
                        break;
                    default:
                        PrintTextByPaperWidth(strText, 23,52);
                        break;
                }
            }

            // Three blank lines follow the layout before printing starts.
            PrintTextByPaperWidth(new string(' ', charWidth), 23,52);
            PrintTextByPaperWidth(new string(' ', charWidth), 23,52);
            PrintTextByPaperWidth(new string(' ', charWidth), 23,52);

            // BeginPrint(0) is sent for every job, and the call with 8 follows only when
            // Print_Cut, which the base class sets to "1", is still "1".
            BeginPrint(0);
            if (Print_Cut == "1")
            {
                BeginPrint(8);
            }
        }
    }

}
