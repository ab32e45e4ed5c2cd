/*
 * Reads a scale through a .NET SerialPort and parses its byte stream in managed code. Open builds
 * and opens the port from PortName and BaudRate. Each GetScaleReturnParams poll takes whatever
 * text ReadExisting has buffered, converts it to bytes and hands it to GetWeight, whose result
 * goes to both WeightOut and the returned dictionary. GetWeight joins the bytes left over from the
 * previous poll (SaveData) with the new ones, scans backwards for the latest 15-byte frame with
 * fixed marker bytes, and sets the status fields from it, so those fields and SaveData carry state
 * from one poll to the next. SendZero and SendTare write fixed five-byte commands through
 * SendDataToScale.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace ZenveVia
{
    public class Aclas_os2x : CalulateWeight
    {
        public static string ScaleNameType = "爱宝-PC秤*Aclas_os2x";

        public static string ScaleTip = "1、端口默认为COM2\r\n2、波特率：9600\r\n3、数据位：无\r\n4、停止位：无\r\n5、奇偶校验：无\r\n注意：打印使用驱动打印，可根据情况自行选择";

        /// <summary>
        /// HASC区域设备参数  - 爱宝 
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {

            // DataLength is "8" here, against "7" in the native-library scale classes.
            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("WeighPort", "COM2");
            args.Add("BaudRate", "9600");
            args.Add("DataLength", "8");
            args.Add("StopLength", "1");
            args.Add("OddEven", "0");

            return args;
        }

        /// <summary>
        /// Leftover bytes carried between polls and put in front of the next read; it starts as a
        /// single zero byte, which is prepended to the first read.
        /// </summary>
        public byte[] SaveData = new byte[1];
        //皮重
        public decimal tareWeight = 0;
        //电子秤状态显示 if(电子锁可用)()否则 false
        public bool IsStable = false;
        /// <summary>
        /// These status flags are instance fields written by GetWeight, so each keeps its last
        /// value until a later frame changes it; an empty read clears only IsStable, IsZero and
        /// IsSuttle.
        /// </summary>
        public bool IsZero = false;
        public bool IsSuttle = false;
        public bool IsOverLoad = false;
        public bool IsBelowLoad = false;

        /// <summary>
        /// 执行打开
        /// </summary>
        public override void Open()
        {
            try
            {
                // A new SerialPort is built only when IsOpened is false, so a port that is already
                // open stays in use.
                if (!IsOpened)
                {
                    // Only the port name and baud rate are passed, so data bits, parity and stop
                    // bits keep the SerialPort defaults of 8, none and one.
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate);
                    SerialPortCurrentInstance.Open();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                Log.WriteLog("Aclas_os2x", "请求打开端口状态：" + IsOpened.ToString() + " " + PortName + " " + BaudRate.ToString() + " ");
            }
            catch (Exception ex)
            {
                Log.WriteLog("Aclas_os2x", "Open打开异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 执行关闭
        /// </summary>
        public override void Close()
        {
            try
            {
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();

                    // IsOpened is read back from the port after Close rather than set to false
                    // directly.
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
            }
            catch
            {
                // The catch logs only the IsOpened state, not the exception.
                Log.WriteLog("Aclas_os2x的关闭串口：", IsOpened.ToString());
            }
        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            decimal nWeight = decimal.Zero;

            string MessageBoxStr = string.Empty;

            dictParams = new Dictionary<string, string>();

            try
            {
                // ReadExisting returns what has arrived so far without waiting, so a frame can be
                // split across two polls, and GetWeight rejoins it through SaveData; if anything
                // here throws, the error is logged and Weight reports 0 while WeightOut keeps its
                // old value.
                string sBuffer = SerialPortCurrentInstance.ReadExisting();

                byte[] resultByte = CharTranslateUtil.StrToAsciiByte(sBuffer);
              
                // The chained assignment puts the same value in WeightOut and nWeight.
                nWeight = WeightOut = GetWeight(resultByte);
            }
            catch (Exception ex)
            {
                Log.WriteLog("Aclas_os2x", "GetScaleReturnParams: " + ex.ToString());
            }
            // These read the instance fields, so they reflect the last frame GetWeight parsed, not
            // necessarily one from this poll.
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", nWeight.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }

        /// <summary>
        /// 获取电子秤数据
        /// </summary>
        /// <param name="resultByte"></param>
        /// <returns></returns>
        private decimal GetWeight(byte[] resultByte)
        {
            // Keeps the last reading when no complete frame is found, so a poll with no full frame
            // reports the weight of the last one.
            decimal result = WeightOut;
            byte[] outputbuff;
            string strMsg = CharTranslateUtil.BytesToString(resultByte);
            // An empty read does not return early: the scan below still runs over SaveData, and
            // IsOverLoad and IsBelowLoad keep their values.
            if (String.IsNullOrEmpty(strMsg))
            {
                Log.WriteLog("Aclas_os2x的GetWeight.resultByte.ToString", "电子秤返回数据有问题" + strMsg);
                IsStable = false; IsZero = false; IsSuttle = false;
            }
            try
            {
                // SaveData is copied first and resultByte after it, so 3 saved bytes and 12 new
                // ones give a 15-byte buffer with the saved bytes at indexes 0 to 2.
                if (SaveData.Length != 0)
                {
                    outputbuff = new byte[SaveData.Length + resultByte.Length];

                    for (int i = 0; i < outputbuff.Length; i++)
                    {
                        if (i < SaveData.Length)
                        {
                            outputbuff[i] = SaveData[i];
                        }
                        else
                        {
                            outputbuff[i] = resultByte[i - SaveData.Length];
                        }
                    }
                }
                else
                {
                    outputbuff = resultByte;
                }

                // Scanning from the end finds the newest complete frame first, and break stops
                // there, so older frames in the same buffer are skipped. A frame spans indexes
                // i-14 to i, with marker value 1 at i-14, 2 at i-13, 3 at i-1 and 4 at i; buffers
                // shorter than 15 bytes never match.
                for (int i = outputbuff.Length - 1; i >= 0; i--)
                {
                    if (i - 14 >= 0 && outputbuff[i] == 4 && outputbuff[i - 1] == 3 && outputbuff[i - 13] == 2 && outputbuff[i - 14] == 1)
                    {
                        byte[] nSta = new byte[1];
                        // Byte i-12 is the status character, and "S" in either case sets IsStable.
                        nSta[0] = outputbuff[i - 12];
                        string paramString = System.Text.Encoding.Default.GetString(nSta, 0, 1);
                        if (paramString.ToUpper() == "S")
                            IsStable = true;
                        else
                            IsStable = false;

                        // Bytes i-10 to i-5 are the six weight characters.
                        byte[] buffweight = new byte[6];
                        buffweight[0] = outputbuff[i - 10];
                        buffweight[1] = outputbuff[i - 9];
                        buffweight[2] = outputbuff[i - 8];
                        buffweight[3] = outputbuff[i - 7];
                        buffweight[4] = outputbuff[i - 6];
                        buffweight[5] = outputbuff[i - 5];
                        string d1 = System.Text.Encoding.Default.GetString(buffweight, 0, 6);
                        // Six dashes set IsBelowLoad; that text then fails Convert.ToDecimal
                        // below, so the catch returns 0.
                        if (d1 == "------")
                        {
                            IsBelowLoad = true;
                            IsStable = false;
                        }
                        else IsBelowLoad = false;
                        byte[] nFlag = new byte[1];
                        // Byte i-11 is read into nSta as a sign character; "-" sets IsOverLoad,
                        // and the weight is parsed from the six characters alone, without this
                        // sign.
                        nSta[0] = outputbuff[i - 11];
                        string paramString2 = System.Text.Encoding.Default.GetString(nSta, 0, 1);
                        if (paramString2 == "-")
                        {
                            IsOverLoad = true; IsStable = false;
                        }
                        else IsOverLoad = false;
                        // Six characters such as " 1.250" parse to 1.250 under the current
                        // culture.
                        if (!String.IsNullOrEmpty(d1))
                            result = Convert.ToDecimal(d1);

                        // IsZero is true only for an exact 0.
                        if (result == 0)
                            IsZero = true;
                        else
                            IsZero = false;
                        // Any matched frame sets IsSuttle to true.
                        IsSuttle = true;

                        // Bytes after the frame are kept for the next poll. For example, a 20-byte
                        // buffer with a frame ending at index 17 keeps bytes 18 and 19 as a
                        // two-byte SaveData, replacing the last-14-byte copy set during the passes
                        // at 19 and 18.
                        if (outputbuff.Length - i > 1)
                        {
                            SaveData = new byte[outputbuff.Length - i - 1];
                            int j = 0;
                            for (int k = i + 1; k < outputbuff.Length; k++)
                            {
                                SaveData[j] = outputbuff[k];
                                j++;
                            }
                        }
                        break;
                    }
                    else
                    {
                        // Every position that fails the match resets SaveData to the last 14 bytes
                        // of the buffer, enough to hold the start of a split frame.
                        int keep = Math.Min(outputbuff.Length, 14);
                        SaveData = new byte[keep];
                        Array.Copy(outputbuff, outputbuff.Length - keep, SaveData, 0, keep);
                    }
                }
                // With no match, result is the earlier WeightOut and SaveData ends as the last 14
                // bytes.
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteLog("Aclas_os2x的GetWeight:", "电子秤返回数据有问题" + ex.ToString());
                // On any exception zero is returned, and GetScaleReturnParams then stores it in
                // WeightOut.
                return decimal.Zero;
            }
        }

        public override void SendZero()
        {
            // The fixed command bytes are written as they are, and nothing is read back to confirm
            // them.
            byte[] hnd_return = new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 };
            SendDataToScale(hnd_return);

        }
        
        public override void SendTare(string rbuf)
        {
            // A fixed five-byte command of the same length as the zero command, sent the same way.
            byte[] hnd_return = new byte[] { 0x3C, 0x54, 0x4B, 0x3E, 0x09 };
            SendDataToScale(hnd_return);
        }

        public override void SendDataToScale(byte[] buffer)
        {
            try
            {
                if (IsOpened)
                {
                    // Writes only while IsOpened is true; when the port is closed the command is
                    // dropped without a log entry.
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                // On a write error the command bytes are logged as text through
                // CharTranslateUtil.BytesToString.
                string value = CharTranslateUtil.BytesToString(buffer);
                Log.WriteLog("VivaScale的发送命令状态：", "命令发送失败" + value);
            }
        }
    }
}
