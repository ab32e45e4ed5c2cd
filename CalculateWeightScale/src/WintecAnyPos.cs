/*
 * Talks to a scale and its printer through a native library called by P/Invoke. Each
 * GetScaleReturnParams call fills a 32-byte buffer with read_standard. When the call returns 240,
 * it decodes a status byte and two seven-character weight fields. returnValues carries the last
 * return code from one poll to the next. Zero, tare and clear-tare forward to send_zero and
 * send_tare, and the printer methods wrap OpenPrinter, PrintText, BeginPrint, CutPaper and
 * ClosePrinterEx, treating 240 as success throughout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace CalculateWeightScale
{
    public class WintecAnyPos : CalulateWeight
    {

        /// <summary>
        /// Display text and the class's own name, joined by '*'.
        /// </summary>
        public static string ScaleNameType = "中科英泰-PC秤*WintecAnyPos";
        public static string ScaleTip = "1、对设置项无要求，选秤即可\r\n注意：打印使用指令打印，选择COM4";

        /// <summary>
        /// 专用读取标准重量
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        [DllImport("WintecAnyPos.dll", EntryPoint = "read_standard", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int read_standard(byte[] str);

        /// <summary>
        /// 打开打印口
        /// </summary>
        [DllImport("WintecAnyPos.dll", EntryPoint = "OpenPrinter", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int OpenPrinter();				//打开打印口
        /// <summary>
        /// 打印 string 类型数据
        /// </summary>
        /// <param name="str"></param>
        /// <param name="FontSize"></param>
        [DllImport("WintecAnyPos.dll", EntryPoint = "PrintText", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int PrintText(byte[] str, int FontSize);
        /// <summary>
        /// 关闭打印口
        /// </summary>
        [DllImport("WintecAnyPos.dll", EntryPoint = "ClosePrinterEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int ClosePrinterEx();				//关闭打印口           

        /// <summary>
        /// 执行打印
        /// </summary>
        /// <param name="PrintType"></param>
        [DllImport("WintecAnyPos.dll", EntryPoint = "BeginPrint", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int BeginPrint(int PrintType);	//执行打印

        /// <summary>
        /// 打印位图
        /// </summary>
        /// <param name="bmpFilePath"></param>
        /// <param name="LabelAngle"></param>
        [DllImport("WintecAnyPos.dll", EntryPoint = "PrintBitmap", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int PrintBitmap(string bmpFilePath, int LabelAngle);		//打印位图

        /// <summary>
        /// 性能均衡器置零
        /// </summary>
        /// <returns></returns>
        [DllImport("WintecAnyPos.dll", EntryPoint = "send_zero", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int send_zero();

        /// <summary>
        /// 性能均衡器去皮
        /// </summary>  
        /// <param name="rbuf"></param> 
        /// <returns></returns>
        [DllImport("WintecAnyPos.dll", EntryPoint = "send_tare", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int send_tare(string rbuf);

        //开钱箱
        /// <summary>
        /// 开钱箱
        /// </summary>
        /// <returns></returns>
        [DllImport("WintecAnyPos.dll", EntryPoint = "OpenCashDrawerEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int OpenCashDrawerEx();
        //切纸
        /// <summary>
        /// 切纸
        /// </summary>
        /// <returns></returns>
        [DllImport("WintecAnyPos.dll", EntryPoint = "CutPaper", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int CutPaper();

        /// <summary>
        /// Last return value from read_standard. When it equals 0xFF, the next poll skips the read
        /// and reports zero weight, and reading resumes on the poll after that.
        /// </summary>
        public int returnValues = 0;
        /// <summary>
        /// Unlike the serial scale classes, this one switches on the zero, suttle and tare display
        /// items and CleanTare, matching the flags and tare weight it decodes. Add throws on any
        /// key already present.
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
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            decimal TareWeight = 0;
            decimal newWeight = 0;
            bool bStable = false;
            bool bIsZero = false;
            bool bSuttle = false;
            bool bOverLoad = false;
            bool bBelowLoad = false;

            string strMsg = string.Empty;
            //读重
            dictParams = new Dictionary<string, string>();
            // read_standard writes into this buffer. The code reads byte 0 as status, bytes 1 to 7
            // as net weight, byte 8 as a separator and bytes 9 to 15 as tare weight.
            byte[] b = new byte[32];
            string str0 = string.Empty;
            try
            {
                if (returnValues != 0xff)
                {
                    returnValues = read_standard(b);
                    if (b.Length >= 0x12)
                    {
                        //取重返回状态
                        switch (returnValues)
                        {
                            // 240 is the only code decoded. Any other code leaves every flag false
                            // and both weights 0.
                            case 240:
                                {
                                    // str0 goes to the log only if a later step in this same call
                                    // throws. It then shows the decoded state and the raw fields.
                                    str0 = "成功--";
                                    str0 += "\n State：";
                                    // Status bits, from low to high, are 0x01 stable, 0x02 zero
                                    // and 0x04 tare held. Status 0x05, for example, gives stable,
                                    // not zero and tare held.
                                    byte bStatus = b[0];
                                    if ((bStatus & 0x01) == 1)
                                    {
                                        bStable = true;
                                        str0 += "稳定";
                                    }
                                    else
                                    {
                                        bStable = false;
                                        str0 += "动态";
                                    }
                                    if ((bStatus & 0x02) == 0x02)
                                    {
                                        bIsZero = true;
                                        str0 += "零位";
                                    }
                                    else
                                    {
                                        bIsZero = false;
                                        str0 += "非零位";
                                    }
                                    if ((bStatus & 0x04) == 0x04)
                                    {
                                        bSuttle = true;
                                        str0 += "有皮重";
                                    }
                                    else
                                    {
                                        bSuttle = false;
                                        str0 += "无皮重";
                                    }
                                    str0 += "\n Net_weight：" + System.Text.Encoding.Default.GetString(b, 1, 7);
                                    str0 += "\n FixSeparator：" + System.Text.Encoding.Default.GetString(b, 8, 1);
                                    str0 += "\n Tare_weight：" + System.Text.Encoding.Default.GetString(b, 9, 7);


                                    string strNw = System.Text.Encoding.Default.GetString(b, 1, 7);//净重
                                    // Convert.ToDecimal accepts surrounding spaces, so "  1.250"
                                    // gives 1.250. Text that fails jumps to the catch with the
                                    // flags already set and both weights still 0.
                                    newWeight = Convert.ToDecimal(strNw);

                                    string strTw = System.Text.Encoding.Default.GetString(b, 9, 7);//皮重
                                    // If only the tare field fails, the net weight already parsed
                                    // is kept and tare stays 0.
                                    TareWeight = Convert.ToDecimal(strTw);

                                    break;
                                }
                            default:
                                str0 = "失败";
                                break;
                        }
                    }
                }
                else
                {
                    returnValues = 0;
                }
            }
            catch (Exception ex)
            {
                str0 = "异常:" + ex.Message.ToString();

                // Logs str0 plus bytes 0 to 30 of the buffer, decoded with Encoding.Default, so
                // the raw reply can be inspected.
                string strMsg0 = "GetWeightFromScale 返回取重完整数据：" + str0 + System.Text.Encoding.Default.GetString(b, 0, b.Length - 1);
                Log.WriteLog("WintecAnyPos", strMsg0, null);
            }
            // Overwritten on every poll, so a failed, skipped or non-240 read sets WeightOut to 0
            // instead of keeping the last weight.
            WeightOut = newWeight;

            dictParams.Add("IsStable", bStable.ToString());
            dictParams.Add("IsZero", bIsZero.ToString());
            dictParams.Add("IsSuttle", bSuttle.ToString());
            dictParams.Add("IsOverLoad", bOverLoad.ToString());
            dictParams.Add("IsBelowLoad", bBelowLoad.ToString());
            // "f3" pads to three decimals, so 1.25 gives "1.250".
            dictParams.Add("Weight", newWeight.ToString("f3"));
            dictParams.Add("TareWeight", TareWeight.ToString("f3"));                        
            dictParams.Add("ErrorMessage", MessageOut);
        }

        /// <summary>
        /// 清零
        /// </summary>
        public override void SendZero()
        {
            // A return other than 240 is only logged; the caller is not told.
            int zero = 0;
            try
            {
                zero = send_zero();
                if (zero != 240)
                {
                    Log.WriteLog("WintecAnyPos", "SendZero 返回清零状态：失败", null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("WintecAnyPos", "SendZero ：" + ex.ToString(), null);
            }
        }

        public override void SendTare(string rbuf)
        {
            int tare = 0;
            try
            {
                // rbuf is passed to the library unchanged.
                tare = send_tare(rbuf);
                if (tare != 240)
                {
                    Log.WriteLog("WintecAnyPos", "SendTare 返回去皮状态：失败", null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("WintecAnyPos", "SendTare ：" + ex.ToString(), null);
            }
        }

        public override void CleanTare(string rbuf)
        {
            int tare = 0;
            try
            {
                // Makes the same send_tare call as SendTare; only the log text differs.
                tare = send_tare(rbuf);
                if (tare != 240)
                {
                    Log.WriteLog("WintecAnyPos", "CleanTare 返回清皮状态：失败", null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("WintecAnyPos", "CleanTare ：" + ex.ToString(), null);
            }
        }

        public override void OpenPrinterInit()
        {
            int tare = 0;
            try
            {
                // 240 counts as success; anything else is logged, not thrown.
                tare = OpenPrinter();
                if (tare != 240)
                {
                    Log.WriteLog("WintecAnyPos", "OpenPrinterInit 返回打印状态：失败", null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("WintecAnyPos", "OpenPrinterInit ：" + ex.ToString(), null);
            }
        }

        public override void ClosePrinter()
        {
            int tare = 0;
            try
            {
                // As in OpenPrinterInit, a return other than 240 is only logged.
                tare = ClosePrinterEx();
                if (tare != 240)
                {
                    Log.WriteLog("WintecAnyPos", "ClosePrinter 返回打印状态：失败", null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("WintecAnyPos", "ClosePrinter ：" + ex.ToString(), null);
            }
        }

        /// <summary>
        /// Sends printInfo to the printer as one text, encoded with Encoding.Default and
        /// zero-terminated, then prints and cuts. messageOut always comes back empty, and failures
        /// go only to the log.
        /// </summary>
        public override void ScalePrintInfo(string[] comParams, string[] scaleParams, string printInfo, string[] printParams, out string messageOut)
        {
            Log.WriteLog("WintecAnyPos", printInfo, null);
            messageOut = string.Empty;

            int retPrintText = 0;//打印文本设置
            int retPrint = 0;//打印文本

            string pri = string.Empty;

            int fontSize = 24;
            byte[] printDataByte = new byte[40 * 1024];//理论上一条小票不会超过40K，以防万一，空间预留宇为40K
            // A non-empty printParams needs at least three entries: [0] and [1] must be integers
            // and [2] is optional text. These conversions sit outside the try, so a short array or
            // a non-numeric entry throws to the caller.
            if (printParams != null && printParams.Length > 0)
            {
                fontSize = Convert.ToInt32(printParams[0]);
                Convert.ToInt32(printParams[1]);
                if (!string.IsNullOrEmpty(printParams[2]))
                {
                    pri = printParams[2];
                }
            }

            fontSize = 9;

            // Without printParams[2] text, five line breaks of padding are added after printInfo,
            // ahead of the cut.
            if (string.IsNullOrEmpty(pri) == true)
            {
                printInfo += "       \r\n       \r\n       \r\n       \r\n       \r\n       ";
            }

            // The appended "\0" marks where the text ends, because the native call receives a byte
            // array with no length.
            printDataByte = System.Text.Encoding.Default.GetBytes(printInfo + "\0");
            try
            {
                // PrintText, BeginPrint and CutPaper run in that order. CutPaper's return value is
                // not checked.
                retPrintText = PrintText(printDataByte, fontSize);
                retPrint = BeginPrint(0);
                CutPaper();

                // A result other than 240 from either PrintText or BeginPrint logs one failure
                // line.
                if ((retPrintText != 240) || (retPrint != 240))
                {
                    Log.WriteLog("WintecAnyPos", "PC电子秤打印失败", null);
                }
            }
            catch (Exception ex)
            {
                // Both codes start at 0, so a 0 shows which call had not returned before the
                // exception; 240 and 0 mean BeginPrint threw.
                string str = string.Format("打印文本执行情况:打印文本设置执行:{0},打印文本打印执行:{1}", retPrintText,retPrint).ToString();
                Log.WriteLog("WintecAnyPos", "ScalePrintInfo " + str + ex.ToString(), null);
            }
        }
    }

}
