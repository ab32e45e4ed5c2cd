/*
 * Reads weight and status from a scale, sends zero and tare commands, opens a cash drawer and
 * prints receipts, all through exports of pos_ad_dll declared below. GetScaleReturnParams makes
 * one read_standard_stdcall call per poll, decodes the status byte and ASCII weight fields into a
 * fresh dictionary, and writes WeightOut. The command methods each make one native call and only
 * log when the return code is not 0xF0, so callers never see a failure. Print loads an XML layout,
 * queues each line with PrintTextByPaperWidth, and then releases the queue with BeginPrint.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace CalculateWeightScale
{
    /// <summary>
    /// No serial port is opened here. The only inherited members this class reads or writes are
    /// WeightOut, MessageOut, IsPCPrint and Print_Cut.
    /// </summary>
    public class ToledoISmartEvo : CalulateWeight
    {
        /// <summary>
        /// The part after '*' is the class name.
        /// </summary>
        public static string ScaleNameType = "托利多-ACS(iSmart)-PC秤*ToledoISmartEvo";
        /// <summary>
        /// Every device call in this class goes through pos_ad_dll, so the tip asks for no port
        /// settings and only picking the scale matters.
        /// </summary>
        public static string ScaleTip = "1、对设置项无要求，选秤即可\r\n注意：打印使用驱动打印，选择打印类型即可";
      

        /// <summary>
        /// All pos_ad_dll exports use stdcall with ANSI strings; their success code is 0xF0, not 0.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "read_baseinfo")]
        public static extern int read_baseinfo(Byte[] buf);



        /// <summary>
        /// The caller's buffer is filled in place. The return code picks the branch in
        /// GetScaleReturnParams: 0xF0 for a reading, -1 below load, -2 overload.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "read_standard_stdcall")]
        public static extern int read_standard_stdcall(Byte[] str);

        /// <summary>
        /// OpenPrinterInit and ClosePrinter are the only callers of this export and of
        /// ClosePrinterEx below.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "OpenPrinter")]
        public static extern int OpenPrinter();


        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "ClosePrinterEx")]
        public static extern int ClosePrinterEx();


        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "SetScaleType")]
        public static extern int SetScaleType(int scaleType);
        /// <summary>
        /// Print passes 0 to output the queued lines and 8 when Print_Cut is "1".
        /// </summary>
        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "BeginPrint")]
        public static extern int BeginPrint(int PrintType);
        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "SetInvoiceParameter")]
        public static extern int SetInvoiceParameter(int HeaderReserveRows, int DataRows);

        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "PrintText")]
        public static extern int PrintText(string str, int FontSize);


        /// <summary>
        /// Print always passes font size 23 and paper width 52, so a layout change means editing
        /// every call in Print.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "PrintTextByPaperWidth")]
        public static extern int PrintTextByPaperWidth(string str, int FontSize,int PaperWidth);




        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "SetPrintContrast")]
        public static extern int SetPrintContrast(int Contrast);


        /// <summary>
        /// Print passes angle 0 and a full path built from the application base folder.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "PrintBitmapFile")]
        public static extern int PrintBitmapFile(string bmpFilePath, int LabelAngle);


        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "send_zero")]
        public static extern int send_zero();



        /// <summary>
        /// This export and the two tare exports below take a zero-terminated ANSI byte array that
        /// the callers build from a string.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "send_pre_tare")]
        public static extern int send_pre_tare(Byte[] str);


        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "set_tare_bykey")]
        public static extern int set_tare_bykey(Byte[] str);

        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "clear_tare")]
        public static extern int clear_tare(Byte[] str);


        [System.Runtime.InteropServices.DllImport("pos_ad_dll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "OpenCashDrawerEx")]
        public static extern int OpenCashDrawerEx();

        /// <summary>
        /// The arguments are frequency in hertz and duration in milliseconds; the only use is the
        /// below-load and overload alarm in GetScaleReturnParams.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern int Beep(int dw, int du);

        public ToledoISmartEvo()
        {
            // Every instance sets the inherited IsPCPrint flag to true as soon as it is built.
            this.IsPCPrint = true;
        }

        /// <summary>
        /// Tells the UI which panels and buttons to show for this scale; Interval is the polling
        /// period, 100 here. Add throws if the caller's dictionary already holds one of these keys.
        /// </summary>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            ControlParams.Add("PanelWeightState", "true");
            ControlParams.Add("PanelWeightData", "true");
            ControlParams.Add("PanelWeightButton", "true");
            ControlParams.Add("lblWeightState", "true");
            ControlParams.Add("plStable", "true");
            ControlParams.Add("lblStable", "true");
            // The zero, tare and suttle indicators are shown because the status byte from
            // read_standard_stdcall reports all three.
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
            // The clear-tare button is backed by CleanTare, which calls clear_tare.
            ControlParams.Add("CleanTare", "true");
            ControlParams.Add("Interval", "100");
           
        }

        /// <summary>
        /// Declares locals with the same names as the base fields, so the flags only reach the
        /// caller through dictParams; only WeightOut is written to the instance.
        /// </summary>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // These defaults are what every non-0xF0 result reports, because only the 0xF0 branch
            // assigns weight, tare and the stable, zero and tare flags.
            decimal dWeight = 0;
            decimal dTareWeight = 0;
            bool IsStable = false;
            bool IsZero = false;
            bool IsSuttle = false;
            bool IsOverLoad = false;
            bool IsBelowLoad = false;
            String sMessage = string.Empty;
            dictParams = new Dictionary<string, string>(); ;

            // If the native call throws, result keeps 0 and control goes straight to the catch, so
            // the switch never runs.
            int result = 0;
            // 32 bytes is the buffer handed to read_standard_stdcall; the parser below reads bytes
            // 0 to 15.
            byte[] rbuf = new byte[32];
            string strResult = string.Empty;
          
            try
            {
                Log.WriteLog("------------------------------", "");
                Log.WriteLog("ToledoISmartEvo开始取重。", "");
                // A failed load of the library or its entry point also throws here and is handled
                // by the catch below.
                result = read_standard_stdcall(rbuf);  //读取数据
                Log.WriteLog("ToledoISmartEvo读取成功。", "");
                                
                // rbuf is always 32 bytes long, so this test always passes.
                if (rbuf.Length >= 18)
                {
                    switch (result)
                    {
                        // -1 means below load and -2 overload; both beep at 1000 Hz for 100 ms and
                        // leave the weight at 0.
                        case -1:
                            {
                                IsBelowLoad = true;
                                Beep(1000, 100);
                                break;
                            }
                        case -2:
                            {
                                IsOverLoad = true;
                                Beep(1000, 100);
                                break;
                            }
                        // On 0xF0, byte 0 is a bit field: bit 0 stable, bit 1 zero, bit 2 tare
                        // present. For example 0x05 means stable, not zero, with tare.
                        case 0xf0:
                            strResult = "成功--";

                                // Byte 0 is copied once and then tested against each mask in turn.
                                Byte temp;

                                strResult += "\n State：";
                                temp = rbuf[0];
                                if ((temp & 0x01) == 0x01)
                                {
                                    IsStable = true;
                                    strResult += "稳定";
                                }
                                else
                                {
                                    IsStable = false;
                                    strResult += "动态";
                                }
                                // Bit 1 is tested on its own, so a reading can be both stable and
                                // at zero, for example status 0x03.
                                if ((temp & 0x02) == 0x02)
                                {
                                    IsZero = true;
                                    strResult += "零位";
                                }
                                else
                                {
                                    IsZero = false;
                                    strResult += "非零位";
                                }
                                // Bit 2 only reports that a tare is set; the tare value itself
                                // comes from bytes 9 to 15 further down.
                                if ((temp & 0x04) == 0x04)
                                {
                                    IsSuttle = true;
                                    strResult += "有皮重";
                                }
                                else
                                {
                                    IsSuttle = false;
                                    strResult += "无皮重";
                                }

                                // Bytes 1-7 hold net weight as ASCII text, byte 8 a separator,
                                // bytes 9-15 tare; Convert.ToDecimal throws on text it cannot
                                // parse, which lands in the catch.
                                strResult += "\n Net_weight：" + Encoding.Default.GetString(rbuf, 1, 7);
                                strResult += "\n FixSeparator：" + Encoding.Default.GetString(rbuf, 8, 1);
                                strResult += "\n Tare_weight：" + Encoding.Default.GetString(rbuf, 9, 7);

                                string Weight_Out = Encoding.Default.GetString(rbuf, 1, 7);
                                // Convert.ToDecimal accepts surrounding spaces and uses the
                                // current culture, so "  1.250" becomes 1.250. If the weight text
                                // cannot be parsed, dWeight stays 0 and the tare is never read.
                                dWeight = Convert.ToDecimal(Weight_Out);

                                string strTareWeight = Encoding.Default.GetString(rbuf, 9, 7);
                                // If only the tare text fails to parse, dWeight has already been
                                // set, so the weight is reported while the tare stays 0.
                                dTareWeight = Convert.ToDecimal(strTareWeight);
                            break;

                        // Any other return code leaves every value at its default of zero or
                        // false.
                        default:

                            // strResult is only logged when an exception occurs, so this text
                            // shows up only on that path.
                            strResult = "失败";
                            break;
                    }

                }

              

            }
            catch (Exception ex)
            {
                // Flags decoded before the exception are kept. For example, a stable bit followed
                // by unreadable weight text reports IsStable true with weight 0.
                strResult = "异常:" + ex.Message.ToString();
                // Logs the raw buffer except its last byte.
                String sMessage1 = "GetWeightFromScale 返回取重完整数据：" + strResult + Encoding.Default.GetString(rbuf, 0, rbuf.Length - 1);
                Log.WriteLog("ToledoISmartEvo", sMessage1);
            }
            Log.WriteLog("ToledoISmartEvo解析成功返回数据：" + dWeight.ToString(), "");
            #region 变量赋值


            // WeightOut is overwritten on every poll, so a failed read shows 0 instead of the last
            // good weight.
            WeightOut = dWeight;
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", dWeight.ToString());
            dictParams.Add("TareWeight", dTareWeight.ToString());
            // All three read outcomes plus the exception path reach here, so the dictionary always
            // has the same eight keys.
            dictParams.Add("ErrorMessage", this.MessageOut);

            #endregion
        }


        public override void OpenPrinterInit()
        {
            int ret = 0;
            try
            {
                // The return code is only logged, so the caller cannot tell whether the printer
                // opened.
                ret = ToledoISmartEvo.OpenPrinter();

                if (ret != 0xf0)
                {
                    Log.WriteLog( "ToledoISmartEvo","OpenPrinterInit 返回打印状态：失败");
                }

            }
            catch (Exception ex)
            {
                Log.WriteLog("ToledoISmartEvo", "OpenPrinterInit ：" + ex.ToString());
            }
        }

        public override void  ClosePrinter()
        {
            int ret = 0;
            try
            {
                // Failures here are only logged, and the method returns normally either way.
                ret = ToledoISmartEvo.ClosePrinterEx();

                if (ret != 0xf0)
                {
                    Log.WriteLog("ToledoISmartEvo", "ClosePrinter 返回打印状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("ToledoISmartEvo", "ClosePrinter ：" + ex.ToString());
            }
        }

        /// <summary>
        /// The tare string is sent as ASCII bytes ending in a zero; the 32-byte array made first is
        /// replaced by GetBytes, so the buffer length is the string's length plus one.
        /// </summary>
        public override  void SendPreTare(string rbuf)
        {
            int ret = 0;
            try
            {
                Byte[] cmd_pre_tare = new Byte[32];
                // For rbuf "1.5" the bytes are '1', '.', '5', 0, a length of 4. A null rbuf
                // concatenates as empty, so a single zero byte is sent.
                cmd_pre_tare = Encoding.ASCII.GetBytes(rbuf + "\0");
                ret = ToledoISmartEvo.send_pre_tare(cmd_pre_tare);

                if (ret != 0xf0)
                {
                    Log.WriteLog("ToledoISmartEvo", "SendPreTare 返回去皮状态：失败");
                }

            }
            catch (Exception ex)
            {
                Log.WriteLog("ToledoISmartEvo", "SendPreTare ：" + ex.ToString());
            }
           
        }
        /// <summary>
        /// Same encoding as SendPreTare, but calls set_tare_bykey.
        /// </summary>
        public override void SendTare(string rbuf)
        {
            int ret = 0;
            try
            {
                Byte[] cmd_tare = new Byte[32];
                // The encoding is the same as in SendPreTare; only the export differs, and that
                // export sets the tare from the given value.
                cmd_tare = Encoding.ASCII.GetBytes(rbuf + "\0");
                ret = ToledoISmartEvo.set_tare_bykey(cmd_tare);

                if (ret != 0xf0)
                {
                    Log.WriteLog("ToledoISmartEvo", "SendTare 返回去皮状态：失败");
                }

            }
            catch (Exception ex)
            {
                Log.WriteLog("ToledoISmartEvo", "SendTare ：" + ex.ToString());
            }

        }

        /// <summary>
        /// Same encoding as SendPreTare, but calls clear_tare.
        /// </summary>
        public override void CleanTare(string rbuf)
        {
            int ret = 0;
            try
            {
                Byte[] cmd_cleantare = new Byte[32];
                // The string argument is still encoded and passed, even though the command clears
                // the tare.
                cmd_cleantare = Encoding.ASCII.GetBytes(rbuf + "\0");
                ret = ToledoISmartEvo.clear_tare(cmd_cleantare);

                if (ret != 0xf0)
                {
                    Log.WriteLog("ToledoISmartEvo", "CleanTare 返回清皮状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("ToledoISmartEvo", "CleanTare ：" + ex.ToString());
            }
           
        }

        


        public override void SendZero()
        {
            int ret = 0;
            try
            {
              

                // The zero command takes no arguments; a failed call is only logged.
                ret = ToledoISmartEvo.send_zero();

                if (ret != 0xf0)
                {
                    Log.WriteLog("ToledoISmartEvo", "SendZero 返回清零状态：失败");
                }

            }
            catch (Exception ex)
            {
                Log.WriteLog("ToledoISmartEvo", "SendZero ：" + ex.ToString());
            }
        }

        /// <summary>
        /// Runs the drawer call on a new thread so the caller does not wait for it; failures are
        /// only logged from that thread.
        /// </summary>
        public override void OpenCashDrawer()
        {
            // A new Thread is a foreground thread by default, so the process waits for a blocked
            // drawer call before it can exit.
            System.Threading.Thread thd = new System.Threading.Thread(() =>
            {
                int ret = 0;
                try
                {
                    ret = ToledoISmartEvo.OpenCashDrawerEx();

                    if (ret != 0xf0)
                    {
                        Log.WriteLog("ToledoISmartEvo", "OpenCashDrawer 返回钱箱状态：失败");
                    }

                }
                catch (Exception ex)
                {
                    Log.WriteLog("ToledoISmartEvo", "OpenCashDrawer ：" + ex.ToString());
                }
            });
            // The method returns right after Start, so failures are visible only in the log.
            thd.Start();
        }

        /// <summary>
        /// Sets contrast 5 and then prints each "ele" node in order; all text uses font 23 and
        /// paper width 52.
        /// </summary>
        public override void Print(Dictionary<string, string> printParams)
        {

            // A missing key or a non-numeric value throws here, before any printing. Print has no
            // catch, so the exception reaches the caller.
            int iCharWidth = int.Parse(printParams["charWidth"].ToString());

            // This is a file path handed straight to XmlDocument.Load.
            string F_printXmlPath = printParams["PrintXmlName"].ToString();

            // The contrast is set before the layout is loaded, so it still changes when the XML
            // file fails to load.
            ToledoISmartEvo.SetPrintContrast(5);

            var xRoot = new XmlDocument();
            // A missing or malformed file throws here, after the contrast change but before
            // anything is queued.
            xRoot.Load(F_printXmlPath);
            XmlElement Root = xRoot.DocumentElement;
            // GetElementsByTagName returns matching elements at any depth in document order, so
            // nested "ele" nodes are printed too.
            XmlNodeList eles = Root.GetElementsByTagName("ele");


            foreach (System.Xml.XmlNode ele in eles)
            {
                string F_Text = ((System.Xml.XmlElement)ele).InnerText;
                // GetAttribute returns an empty string when "row" is absent, which falls to the
                // default case and prints the text.
                string F_Type = ((System.Xml.XmlElement)ele).GetAttribute("row").ToString();
              


                switch (F_Type)
                {


                    case "br":
                        // A blank line is iCharWidth spaces; a charWidth of 32 prints 32 spaces.
                        ToledoISmartEvo.PrintTextByPaperWidth(new string(' ', iCharWidth), 23,52);
                        break;

                    // "QRCode" nodes ignore their text and print QrCode.bmp from the app folder;
                    // if that file is missing the node is skipped.
                    case "QRCode":
                        string F_Text_Filename = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "QrCode.bmp";
                        // Inside the switch, continue moves on to the next "ele" node of the
                        // foreach.
                        if (System.IO.File.Exists(F_Text_Filename) == false) continue;
                        ToledoISmartEvo.PrintBitmapFile(F_Text_Filename, 0);
                        break;

                    // Barcode nodes are printed as plain text, the same way as the default case.
                    case "barcode":
                        ToledoISmartEvo.PrintTextByPaperWidth(F_Text, 23,52);
                        break;

                    default:
                        ToledoISmartEvo.PrintTextByPaperWidth(F_Text, 23,52);
                        break;
                }




            }


            // Three blank lines feed the paper past the tear edge before output.
            ToledoISmartEvo.PrintTextByPaperWidth(new string(' ', iCharWidth), 23, 52);
            // Together with the lines above and below, this queues three blank lines of iCharWidth
            // spaces each.
            ToledoISmartEvo.PrintTextByPaperWidth(new string(' ', iCharWidth), 23, 52);
            ToledoISmartEvo.PrintTextByPaperWidth(new string(' ', iCharWidth), 23, 52);

            // BeginPrint(0) outputs the buffered text; when Print_Cut is "1", BeginPrint(8) is
            // called next.
            ToledoISmartEvo.BeginPrint(0);

            // Print_Cut is compared as text, so only the exact string "1" triggers the second
            // BeginPrint.
            if (Print_Cut == "1")
            {
                // The return codes of BeginPrint and of every print call in this method are
                // ignored.
                ToledoISmartEvo.BeginPrint(8);
            }
        }

    }

}
