/*
 * Drives a PC scale through functions exported by a native library, with no serial port. The
 * library handles weighing, tare, zero, the cash drawer and receipt printing. GetScaleReturnParams
 * fills a 32-byte buffer from read_standard and decodes a status byte plus two fixed-width ASCII
 * fields for net and tare weight. The tare, zero and drawer commands treat a return value of 0xF0
 * as success and log anything else. Print reads an XML layout, sends each element to the native
 * print functions and then issues BeginPrint calls. The constructor sets IsPCPrint, and the shared
 * WeightOut is updated on every poll.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Xml;

namespace CalculateWeightScale
{
   public class ACS_UAPS_T : CalulateWeight
    {
        /// <summary>
        /// The text before '*' is the display name and the text after it is this class's name.
        /// </summary>
        public static string ScaleNameType = "有安ACS-UAPS-T PC秤*ACS_UAPS_T";
        public static string ScaleTip = @"1、对设置项无要求，选秤即可
注意：打印使用驱动打印，选择打印类型即可";
        /// <summary>
        /// Each import loads the library from a path relative to the process's DLL search location,
        /// with stdcall and ANSI marshalling. A missing library surfaces as DllNotFoundException on
        /// the first call, which the try blocks below catch and log.
        /// </summary>
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "read_baseinfo", CharSet = CharSet.Ansi)]
        public static extern int read_baseinfo(System.Byte[] buf);
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "send_zero", CharSet = CharSet.Ansi)]
        public static extern int send_zero();
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "send_tare", CharSet = CharSet.Ansi)]
        public static extern int send_tare(System.Byte[] buf);
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "send_pre_tare", CharSet = CharSet.Ansi)]
        public static extern int send_pre_tare(System.Byte[] buf);
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "set_tare_bykey", CharSet = CharSet.Ansi)]
        public static extern int set_tare_bykey(System.Byte[] buf);
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "clear_tare", CharSet = CharSet.Ansi)]
        public static extern int clear_tare(System.Byte[] buf);
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "read_standard", CharSet = CharSet.Ansi)]
        public static extern int read_standard(System.Byte[] buf);
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "OpenCashDrawerEx", CharSet = CharSet.Ansi)]
        public static extern int OpenCashDrawerEx();
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "OpenCashDrawerEx_Aux", CharSet = CharSet.Ansi)]
        public static extern int OpenCashDrawerEx_Aux();
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "PrintText", CharSet = CharSet.Ansi)]
        public static extern int PrintText(System.Byte[] str, int FontSize);
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "BeginPrint", CharSet = CharSet.Ansi)]
        public static extern int BeginPrint(int PrintType);
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "PrintTextByPaperWidth", CharSet = CharSet.Ansi)]
        public static extern int PrintTextByPaperWidth(string str, int FontSize, int PaperWidth);
        [DllImport(@"ACS_UAPS_T\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "PrintBitmapFile", CharSet = CharSet.Ansi)]
        public static extern int PrintBitmapFile(string BmpFileName, int LabelAngle);
        static System.Threading.ThreadStart p;
        public ACS_UAPS_T()
        {
            // The only state set at construction. It marks this scale as printing through its own
            // device path rather than through a serial command.
            IsPCPrint = true;
        }

        /// <summary>
        /// Unlike the serial scales, this one turns on the tare labels and the zero, tare and
        /// clear-tare buttons, since the library supports all three.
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
        public override void Open()
        {
            // read_baseinfo is called once, and its return code and decoded text are not checked.
            // No IsOpened flag is set.
            System.Byte[] buf = new System.Byte[32];
            int n = read_baseinfo(buf);
            string buf1 = Encoding.Default.GetString(buf);
        }
 
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // The status values are locals, so each poll starts from false and 0. IsOverLoad and
            // IsBelowLoad are never changed, so they are always reported as False.
            Decimal TareWeight = 0;
            Decimal WeightIn = 0;
            bool IsStable = false;
            bool IsZero = false;
            bool IsSuttle = false;
            bool IsOverLoad = false;
            bool IsBelowLoad = false;
            string msg = string.Empty;
            dictParams = new Dictionary<string, string>();
            System.Byte[] buf = new System.Byte[32];
            string str = string.Empty;
            try
            {
                // The library writes the reading into the 32-byte buffer. Its return code is not
                // inspected.
                int n = read_standard(buf);
                string buf1 = Encoding.Default.GetString(buf);
                if (buf.Length >= 18)
                {
                    str = "成功--";
                    str += "\n State：";
                    // Byte 0 holds bit flags. For example, 0x05 has bits 0x01 and 0x04 set, giving
                    // stable, non-zero and tare present.
                    byte bval = buf[0];
                    if ((bval & 0x01) == 0x01)
                    {
                        IsStable = true;
                        str += "稳定";
                    }
                    else
                    {
                        IsStable = false;
                        str += "动态";
                    }

                    if ((bval & 0x02) == 0x02)
                    {
                        IsZero = true;
                        str += "零位";
                    }
                    else
                    {
                        IsZero = false;
                        str += "非零位";
                    }

                    if ((bval & 0x04) == 0x04)
                    {
                        IsSuttle = true;
                        str += "有皮重";
                    }
                    else
                    {
                        IsSuttle = false;
                        str += "无皮重";
                    }
                    // str collects a readable copy of the frame and is only written to the log if
                    // parsing fails.
                    str += "\n Net_weight：" + Encoding.Default.GetString(buf, 1, 7);
                    str += "\n FixSeparator：" + Encoding.Default.GetString(buf, 8, 1);
                    str += "\n Tare_weight：" + Encoding.Default.GetString(buf, 9, 7);

                    // Bytes 1–7 hold the net weight as text. Convert.ToDecimal accepts leading
                    // spaces, so "  1.250" gives 1.250.
                    string sRetSale = Encoding.Default.GetString(buf, 1, 7);
                    WeightIn = Convert.ToDecimal(sRetSale);

                    // Bytes 9–15 hold the tare. If this parse fails, the net weight already parsed
                    // is still reported, but TareWeight stays 0.
                    string sRetTare = Encoding.Default.GetString(buf, 9, 7);
                    TareWeight = Convert.ToDecimal(sRetTare);

                }
            }
            catch (System.Exception e)
            {
                // Logs the error text followed by the first 31 bytes of the buffer, so a bad frame
                // can be inspected. Flags decoded before the failure keep their values.
                str = "异常:" + e.Message.ToString();
                string msg1 = "GetWeightFromScale 返回取重完整数据：" + str + (Encoding.Default.GetString(buf, 0, buf.Length - 1));
                Log.WriteLog("有安ACS-UAPS-T", msg1);
            }
            // Runs after the catch, so a failed poll resets WeightOut to 0 unless the net weight
            // was parsed first.
            WeightOut = WeightIn;
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", WeightIn.ToString());
            dictParams.Add("TareWeight", TareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }
        /// <summary>
        /// The preset tare text is ASCII-encoded with a terminating zero. The 32-byte array is
        /// replaced by the encoded bytes, so its length follows the input.
        /// </summary>
        public override void SendPreTare(string rbuf)
        {
            int n = 0;
            try
            {
                System.Byte[] buf = new System.Byte[32];
                buf = Encoding.ASCII.GetBytes(rbuf + "\0");
                n = send_pre_tare(buf);
                // Any value other than 0xF0 is only logged. The caller is not told the command
                // failed.
                if (n != 0xF0)
                {		//发送预置皮重
                    Log.WriteLog("有安ACS-UAPS-T", "SendPreTare 返回去皮状态：失败");
                }
            }
            catch (System.Exception e)
            {
                Log.WriteLog("有安ACS-UAPS-T", "SendPreTare ：" + e.ToString());
            }
        }

        public override void SendTare(string rbuf)
        {
            int n = 0;
            try
            {
                System.Byte[] buf = new System.Byte[32];
                // ASCII encoding turns non-ASCII characters into '?'. A null rbuf concatenates as
                // empty, so only the terminating zero byte is sent.
                buf = Encoding.ASCII.GetBytes(rbuf + "\0");
                // Returns 0xF0 on success, the same convention as the other commands.
                n = set_tare_bykey(buf);
                if (n != 0xF0)
                {		//去皮
                    Log.WriteLog("有安ACS-UAPS-T", "SendTare 返回去皮状态：失败");
                }
            }
            catch (System.Exception e)
            {
                Log.WriteLog("有安ACS-UAPS-T", "SendTare ：" + e.ToString());
            }
        }

        public override void CleanTare(string rbuf)
        {

            int n = 0;
            try
            {
                System.Byte[] buf = new System.Byte[32];
                buf = Encoding.ASCII.GetBytes(rbuf + "\0");
                // Same pattern as SendTare: the argument is encoded with a trailing zero and any
                // result other than 0xF0 is logged.
                n = clear_tare(buf);
                if (n != 0xF0)
                {		//清皮
                    Log.WriteLog("有安ACS-UAPS-T", "CleanTare 返回清皮状态：失败");
                }
            }
            catch (System.Exception e)
            {
                Log.WriteLog("有安ACS-UAPS-T", "CleanTare ：" + e.ToString());
            }
        }

        public override void SendZero()
        {
            int n = 0;
            try
            {
                // Takes no arguments. Only the return code is checked.
                n = send_zero();
                if (n != 0xF0)
                {		//发送清零标志
                    Log.WriteLog("有安ACS-UAPS-T", "SendZero 返回清零状态：失败");
                }
            }
            catch (System.Exception e)
            {
                Log.WriteLog("有安ACS-UAPS-T", "SendZero ：" + e.ToString());
            }
        }
        public override void OpenCashDrawer()
        {
            // Runs on a separate thread so the caller is not blocked while the drawer opens. The
            // try/catch inside the delegate matters: an exception escaping a thread would end the
            // process.
            new System.Threading.Thread(delegate()
            {
                int n = 0;
                try
                {
                    n = OpenCashDrawerEx();
                    if (n != 0xF0)
                    {		//打开钱箱
                        Log.WriteLog("有安ACS-UAPS-T", "OpenCashDrawer 返回钱箱状态：失败");
                    }
                }
                catch (System.Exception e)
                {
                    Log.WriteLog("有安ACS-UAPS-T", "OpenCashDrawer ：" + e.ToString());
                }
            }).Start();
        }
        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="printParams">打印参数</param>
        public override void Print(Dictionary<string, string> printParams)
        {
            // Both keys must be present. A missing key or a non-numeric charWidth throws
            // KeyNotFoundException or FormatException to the caller, since Print has no try/catch.
            int charWidth = int.Parse(printParams["charWidth"].ToString());
            string PrintXmlName = printParams["PrintXmlName"].ToString();
            
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops the load from fetching external DTDs or entities referenced by
            // the layout file.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PrintXmlName);
            XmlElement xmlEle = xmlDoc.DocumentElement;
            // Collects every "ele" element at any depth, in document order, and each one prints as
            // one line or image.
            XmlNodeList nodes = xmlEle.GetElementsByTagName("ele");

            string strEle;
            string strRow;
            string strTempFilePath;     //需要打印的条形码或二维码生成的临时图片文件路径
            foreach (XmlNode node in nodes)
            {
                strEle = ((XmlElement)node).InnerText;
                // GetAttribute returns an empty string when "row" is absent, which falls through
                // to the default text case.
                strRow = ((XmlElement)node).GetAttribute("row").ToString();

                switch (strRow)
                {
                    case "br":
                        // A "br" row prints charWidth spaces as a blank line. Its inner text is
                        // ignored.
                        PrintTextByPaperWidth(new string(' ', charWidth), 23, 52);
                        break;
                    case "QRCode":
                        // The image is read from QrCode.bmp in the application base directory. If
                        // the file does not exist, the row prints nothing.
                        strTempFilePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "QrCode.bmp";
                        if (System.IO.File.Exists(strTempFilePath))
                        {
                            PrintBitmapFile(strTempFilePath, 0); //打印二维码图片
                        }
                        break;
                    case "barcode":
                        // Barcode rows are printed as plain text, the same as the default case.
                        PrintTextByPaperWidth(strEle, 23, 52);
                        break;
                    default:           //文本文件
                        PrintTextByPaperWidth(strEle, 23, 52);
                        break;
                }
            }

            //打印组底留白
            PrintTextByPaperWidth(new string(' ', charWidth), 23, 52);
            // The three blank lines are sent before the BeginPrint calls below.
            PrintTextByPaperWidth(new string(' ', charWidth), 23, 52);
            PrintTextByPaperWidth(new string(' ', charWidth), 23, 52);

            // Both calls are always made after all lines have been queued, in this order.
            BeginPrint(0);
            BeginPrint(7);
            // The extra BeginPrint(8) is sent only when the inherited Print_Cut setting is exactly
            // "1".
            if (Print_Cut == "1")
            {
                BeginPrint(8);
            }
        }
    }
}
