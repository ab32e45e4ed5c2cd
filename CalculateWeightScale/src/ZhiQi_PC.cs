/*
 * Polls the scale over a serial port by request and reply. GetScaleReturnParams writes a one-byte
 * request through SendDataToScale, reads whatever text is already buffered and hands it to
 * GetWeight. GetWeight checks the frame, extracts an ASCII weight and updates WeightOut, IsStable,
 * IsOverLoad and IsZero. Those base-class fields persist between calls, so an empty or rejected
 * reply reports the previous reading. Every write is gated on the IsOpened flag that Open sets, so
 * commands are not sent until Open succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;

namespace CalculateWeightScale
{
    public class ZhiQi_PC : CalulateWeight
    {
        
        /// <summary>
        /// 智崎-PC秤
        /// </summary>
        public static string ScaleNameType = "智崎-PC秤*ZhiQi_PC";
        /// <summary>
        /// 电子秤说明
        /// </summary>
        public static string ScaleTip = @"1、端口默认为COM2，可根据情况自行选择
                                            2、波特率：9600
                                            3、数据位：8位
                                            4、停止位：1个
                                            5、奇偶校验：无
                                            6、打印选选择驱动打印。";

        public ZhiQi_PC()
            : base()
        {
        }

        public static Dictionary<string, string> defaultArguments()
        {
            return new Dictionary<string, string>()
            {
                { "WeighPort", "COM2" },
                { "BaudRate", "9600" },
                { "DataLength", "8" },
                { "StopLength", "1" },
                { "OddEven", "0" }
            };
        }


        #region 秤提供接口函数
        public override void SendDataToScale(byte[] buffer)
        {
            try
            {
                // Writes only after a successful Open; otherwise the buffer is discarded without
                // any log entry.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                Log.WriteLog("智崎发送命令状态：", "命令发送失败" + @"" + buffer, null);
            }
        }

        public override void Open()
        {

            try
            {
                // A new SerialPort is built only when IsOpened is false; an open port is kept.
                if (!IsOpened)
                {
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    // IsOpened mirrors the port's real state, so if SerialPort.Open throws it
                    // stays false and the next call builds a fresh port.
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                Log.WriteLog("打开端口,端口状态：" + SerialPortCurrentInstance.IsOpen.ToString(), "", null);
            }
            catch (Exception ex)
            {
                Log.WriteLog("端口打开异常：" + ex.Message.ToString(), "", null);
            }
        }


        public override void SendZero()
        {
            try
            {
                if (IsOpened)
                {
                    // Zeroing is sent as the text ZK plus CRLF; the log line below is written even
                    // when the port is closed and nothing was sent.
                    SerialPortCurrentInstance.Write("ZK" + "\r\n");
                }
                Log.WriteLog("AURORA_S1_RongTa_Pc：", "清零", null);
            }
            catch
            {
                Log.WriteLog("AURORA_S1_RongTa_Pc的发送命令状态：", "命令发送失败ZK", null);
            }
        }



        public override void SendTare(string rbuf)
        {
            // Tare is sent as this raw byte sequence rather than as text; on failure the bytes are
            // rendered with CharTranslateUtil for the log.
            byte[] buffer = { 0x3C, 0x3E, 0x54, 0x4B, 0x09 };
            try
            {
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
                Log.WriteLog("AURORA_S1_RongTa_Pc：", "去皮", null);
            }
            catch
            {
                string tareStrs = CharTranslateUtil.BytesToString(buffer);
                Log.WriteLog("AURORA_S1_RongTa_Pc的发送命令状态：", "命令发送失败" + tareStrs, null);
            }
        }

        private decimal GetWeight(string resultByte)
        {
            Log.WriteLog("获取值：" + resultByte.ToString(), "", null);

            string resultHex = CharTranslateUtil.StringToHex(resultByte);

            Log.WriteLog("获取值16进制：" + resultHex.ToString(), "", null);

            try
            {

                if (!string.IsNullOrWhiteSpace(resultHex))
                {

                    // A reply is accepted only when its hex form starts with 1 and ends with 4;
                    // otherwise the method waits 80 ms and leaves the previous values.
                    if (resultHex.Substring(0, 1) == "1" && resultHex.Substring(resultHex.Length - 1, 1) == "4")
                    {

                        // Skips the first four hex characters and takes the next 14 as seven
                        // bytes, decoded as ASCII with spaces removed; pairs 20 20 31 2E 32 35 30
                        // give 1.250. A hex form shorter than 18 characters throws here and is
                        // caught.
                        string weightHex = resultHex.Substring(4, 14);
                        byte[] buffer = new byte[weightHex.Length / 2];
                        Log.WriteLog("重量2：" + weightHex.ToString(), "", null);
                        for (int i = 0; i < (weightHex.Length / 2); i++)
                        {
                            byte charByte = Convert.ToByte(weightHex.Substring(i * 2, 2), 0x10);
                            buffer[i] = charByte;
                        }
                        string missstr = System.Text.Encoding.ASCII.GetString(buffer);
                        missstr = missstr.Replace(" ", "");
                        Log.WriteLog("重量3：" + missstr.ToString(), "", null);
                        WeightOut = Convert.ToDecimal(missstr);
                        // Stability and overload come from the raw reply text, not the decoded
                        // weight: any S sets IsStable and any F sets IsOverLoad.
                        IsStable = resultByte.Contains("S") ? true:false;
                        IsOverLoad = resultByte.Contains("F") ? true : false;
                        IsZero = WeightOut == 0 ? true : false;
                    }
                    else
                    {
                       
                        Thread.Sleep(80);
                    }

                }

            }
            catch (Exception ex)
            {
                // After a parse error it waits 100 ms and logs; the value returned is whatever
                // WeightOut already held.
                Thread.Sleep(100);
                Log.WriteLog("获取值：" + resultHex + "错误：" + ex.Message.ToString(), "", null);
            }
            return WeightOut;
        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {

            byte[] bufSend = { 0x11 };
            SendDataToScale(bufSend);
            // ReadExisting returns only bytes already buffered and does not wait, so the parsed
            // text can belong to an earlier request; with no open port the read is skipped and
            // treated as empty.
            string resultByte = (SerialPortCurrentInstance != null && SerialPortCurrentInstance.IsOpen) ? SerialPortCurrentInstance.ReadExisting() : "";
            if (!string.IsNullOrWhiteSpace(resultByte))
            {
                WeightOut = GetWeight(resultByte);
            }
            else {
                // An empty read pauses 50 ms and keeps the last reading.
                Thread.Sleep(50);
            }
            

            //存储返回值及属性变量
            dictParams = new Dictionary<string, string>();
            dictParams.Add("IsStable", IsStable.ToString());//是否稳定
            dictParams.Add("IsZero", "false");//是否归零
            dictParams.Add("IsSuttle", "false");//是否净重
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());//是否超载
            dictParams.Add("IsBelowLoad", "false");//是否欠载
            // Weight uses the default decimal format here, not three fixed decimals.
            dictParams.Add("Weight", WeightOut.ToString());//重量
            dictParams.Add("TareWeight", "0");//皮重
            dictParams.Add("ErrorMessage", MessageOut);//预留
        }

        #endregion
    }



}
