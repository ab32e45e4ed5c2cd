/*
 * Drives a scale through the native lf_pos_dll.dll, whose calls this code treats as successful
 * only when they return 240. The same library prints receipts and opens a cash drawer. Open and
 * Close only flip IsOpened and make no device call. GetScaleReturnParams asks the library for a
 * fixed-layout byte record, decodes the status bits and the net and tare text fields, and keeps
 * the previous values when a read fails. The constructor sets IsPCPrint, which makes the factory
 * report PC printing for this scale.
 */
using System;
using System.Runtime.InteropServices;
using System.IO.Ports;
using System.Text;
using System.Drawing.Printing;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

namespace CalculateWeightScale
{
    public class LongFei_ACS_CS : CalulateWeight
    {
        /// <summary>
        /// The factory splits this at '*' into a display name and a class name.
        /// </summary>
        public static string ScaleNameType = "龙飞-ACS-CS-PC秤*LongFei_ACS_CS";
        public static string ScaleTip = "1、对设置项无要求，选秤即可";

        /// <summary>
        /// Holds the last read_standard result. Only 240 leads to decoding the buffer.
        /// </summary>
        public int returnValues = 0;

        [DllImport("lf_pos_dll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int lf_init(int port, long baud);
        [DllImport("lf_pos_dll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int lf_exit(int icdev);
        [DllImport("lf_pos_dll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int send_zero();
        [DllImport("lf_pos_dll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int send_tare(string rbuf);
        [DllImport("lf_pos_dll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int clear_tare(string rbuf);
        /// <summary>
        /// Fills the caller's buffer. GetScaleReturnParams passes 32 bytes and reads up to offset
        /// 15.
        /// </summary>
        [DllImport("lf_pos_dll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int read_standard(byte[] str);
        [DllImport("lf_pos_dll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int OpenCashDrawerEx();

        //打印
        [DllImport("lf_pos_dll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int BeginPrint();
        [DllImport("lf_pos_dll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int PrintText(string str, int FontSize);
        [DllImport("lf_pos_dll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ClosePrinterEx();
        public LongFei_ACS_CS()
        {
            // Once this scale is cached, the factory's IsPCPrint returns true.
            IsPCPrint = true;
        }

        #region override method

        public override void Open()
        {
            try
            {
                if (!IsOpened)
                {
                    // This only sets a flag and makes no library call. Reads go straight to
                    // read_standard whether or not Open ran.
                    IsOpened = true;
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("LongFei_ACS_CS打开Open：" + ex.Message, "",null);
            }
        }

        public override void Close()
        {
            try
            {
                if (IsOpened)
                {
                    IsOpened = false;
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("LongFei_ACS_CS关闭Close：" + ex.Message, "", null);
            }

        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            dictParams = new Dictionary<string, string>();
            // Record layout used below: byte 0 holds status bits, bytes 1 to 7 the net weight as
            // text, byte 8 the division, and bytes 9 to 15 the tare as text.
            byte[] dataBuffer = new byte[32];
            string stateShow = string.Empty;
           
            try
            {
                returnValues = read_standard(dataBuffer);
            
                if (dataBuffer.Length >= 18)
                {
                    switch (returnValues)
                    {
                        case 240: //正确返回
                            stateShow += "成功--";
                            MessageOut = string.Empty;

                            stateShow += "\n State：";
                            // Bit 0 means stable, bit 1 means at zero and bit 2 means tare
                            // present. For example, a status byte of 0x05 gives stable, not at
                            // zero, tare present.
                            byte state = dataBuffer[0];
                            if ((state & 0x01) == 1)
                            {
                                IsStable = true;
                                stateShow += "稳定";
                            }//1稳定， 0动态
                            else
                            {
                                IsStable = false;
                                stateShow += "动态";
                            }

                            if ((state & 0x02) == 2)
                            {
                                IsZero = true;
                                stateShow += "零位";
                            }//1零位， 0非零位
                            else
                            {
                                IsZero = false;
                                stateShow += "非零位";
                            }


                            if ((state & 0x04) == 4)
                            {
                                IsSuttle = true;
                                stateShow += "有皮重";//1有皮重， 0无皮重
                            }
                            else
                            {
                                IsSuttle = false;
                                stateShow += "无皮重";
                            }
                            
                            // stateShow is only a readable summary. It reaches the log only when a
                            // later step throws.
                            stateShow += "\n Net_weight："+ Encoding.Default.GetString(dataBuffer, 1, 7);//净重
                            stateShow += "\n FixSeparator：" + Encoding.Default.GetString(dataBuffer, 8, 1);//定标分度
                            stateShow += "\n Tare_weight：" + Encoding.Default.GetString(dataBuffer, 9, 7);//皮重

                            // Convert.ToDecimal accepts leading and trailing spaces, so space
                            // padding inside the seven bytes still parses.
                            string aaa = Encoding.Default.GetString(dataBuffer, 1, 7);
                            // Convert.ToDecimal uses the invariant culture and throws on text it
                            // cannot read; the catch then logs the raw buffer and the last good
                            // values are reported.
                            weightOut = Convert.ToDecimal(aaa, CultureInfo.InvariantCulture);//净重
                            string bbb = Encoding.Default.GetString(dataBuffer, 9, 7);
                            // Tare is parsed the same way. If the net weight parsed but the tare
                            // throws, the new net weight is already stored.
                            tareWeight = Convert.ToDecimal(bbb, CultureInfo.InvariantCulture);//皮重
                            break;
                        // Any other return code keeps the flags and weights from the last good
                        // read and only sets the failure message.
                        default: stateShow = "失败"; MessageOut = stateShow; break;
                    }
                }
            }
            catch (Exception ex)
            {
                stateShow = "异常:" + ex.Message.ToString();
                MessageOut = stateShow;
                string sss = "GetWeightFromScale 返回取重完整数据：" + stateShow + Encoding.Default.GetString(dataBuffer, 0, dataBuffer.Length - 1);
                Log.WriteLog("LongFei", sss, null);
            }
            // This runs even after a failure, so the dictionary holds the weight and flags from
            // the previous successful read, and ErrorMessage says that this read failed.
            WeightOut = weightOut;
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            // Formatted with three decimals, so 1.5 becomes '1.500' however many decimals the
            // parsed text had.
            dictParams.Add("Weight", weightOut.ToString("f3"));
            dictParams.Add("TareWeight", tareWeight.ToString("f3"));
            dictParams.Add("ErrorMessage", MessageOut);
        }

        public override void SendZero()
        {
            int returnValue = 0;
            try
            {
                // Only 240 counts as success. Any other result is logged and not returned, so the
                // caller gets no outcome.
                returnValue = send_zero();

                if (returnValue != 240)
                {
                    Log.WriteLog("LongFei_ACS_CS清零SendZero：返回清零状态：失败", "", null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("LongFei_ACS_CS清零SendZero：" + ex.ToString(), "", null);
            }
        }

        public override void SendTare(string rbuf)
        {
            int returnValue = 0;
            try
            {
                // rbuf goes to the library unchanged. The factory's SendTare halves it first when
                // Pos_Scale_KGtoG is set.
                returnValue = send_tare(rbuf);

                if (returnValue != 240)
                {
                    Log.WriteLog("LongFei_ACS_CS去皮SendTare：返回去皮状态：失败", "", null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("LongFei_ACS_CS去皮SendTare：" + ex.ToString(), "", null);
            }
        }

        public override void CleanTare(string rbuf)
        {
            int returnValue = 0;
            try
            {
                // Uses the same 240 check as SendTare, and the string is passed through unchanged.
                returnValue = clear_tare(rbuf);

                if (returnValue != 240)
                {
                    Log.WriteLog("LongFei_ACS_CS清皮CleanTare：返回清皮状态：失败", "", null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("LongFei_ACS_CS清皮CleanTare：" + ex.ToString(), "", null);
            }

        }


        /// <summary>
        /// 打印程序小票
        /// </summary>
        /// <param name="printParams"></param>
        public override void Print(Dictionary<string, string> printParams)
        {
            // A missing key, or a width that is not a number, throws here. Print has no catch, so
            // the error reaches the caller.
            int charWidth = int.Parse(printParams["charWidth"].ToString());
            int panelWidth = int.Parse(printParams["panelWidth"].ToString());
            string PrintXmlName = printParams["PrintXmlName"].ToString();

            XmlDocument xd = new XmlDocument();
            // With a null XmlResolver, Load does not resolve external references such as DTDs
            // while reading the layout file.
            xd.XmlResolver = null;
            xd.Load(PrintXmlName);
            XmlElement root = xd.DocumentElement;

             // Each ele element is one print entry. Its row attribute selects how it is handled,
             // and its text is what gets printed.
             XmlNodeList nodelist = root.GetElementsByTagName("ele");
             foreach (XmlNode node in nodelist)
             {
                 XmlElement element = (XmlElement)node;
                 string rows = element.GetAttribute("row");
                 string row = element.InnerText;

                 if (rows == "QRCodeFile")
                 {
                     string codeFile = element.InnerText;
                     if (string.IsNullOrWhiteSpace(codeFile)) continue;
                 }
                 else if (rows == "br")
                 {
                     // A br entry prints two runs of charWidth spaces at size 8.
                     PrintText(new string(' ', charWidth), 8);
                     PrintText(new string(' ', charWidth), 8);
                 }
                 else
                 {
                     // Any other entry prints its text at size 24, followed by a line break at
                     // size 8.
                     PrintText(row, 24);
                     PrintText("\r\n", 8);
                 }
             }
            // BeginPrint and ClosePrinterEx are called once, after every entry has gone through
            // PrintText. Their results are not checked.
            BeginPrint();
            ClosePrinterEx();
        }
     

        public override void OpenCashDrawer()
        {
            int returnValue = 0;
            try
            {
                // The same pattern as the other library calls: 240 counts as success, and anything
                // else is only logged.
                returnValue = OpenCashDrawerEx();

                if (returnValue != 240)
                {
                    Log.WriteLog("LongFei_ACS_CS打开钱箱OpenCashDrawer:返回钱箱状态：失败", "", null);
                }

            }
            catch (Exception ex)
            {
                Log.WriteLog("LongFei_ACS_CS打开钱箱OpenCashDrawer:" + ex.ToString(), "", null);
            }
        }

        #endregion
    }
}
