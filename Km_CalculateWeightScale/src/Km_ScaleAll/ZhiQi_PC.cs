/*
 * Drives a weighing scale through native functions from ZQEBSDK.dll, keeping the results in
 * inherited state such as WeightOut, tareWeight, IsStable and IsOverLoad. Open connects with
 * PortName and BaudRate and Close disconnects. SendZero and SendTare call the SDK's zero and
 * net-weight functions. GetScaleReturnParams polls EB_GetWeight, parses the returned text and
 * packs the flags and values into a string dictionary. Each operation first resets Messages to ""
 * and Returns to 1, and sets Returns to -1 with a message when it fails. SendDataToScale writes
 * raw bytes through SerialPortCurrentInstance instead of the SDK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Data;
using SdlSerialPort;
using System.Runtime.InteropServices;
namespace Km_CalculateWeightScale.Km_ScaleAll
{
    public class ZhiQi_PC : CalulateWeight
    {
        #region 参数说明
        /// <summary>
        /// 端口
        /// </summary>
        public static string ScaleNameType = "智崎-PC秤*ZhiQi_PC";

        /// <summary>
        /// Setup hint text whose serial settings match the defaults that defaultArguments returns.
        /// </summary>
        public static string ScaleTip = @"1、端口默认为COM2，可根据情况自行选择
                                            2、波特率：9600
                                            3、数据位：8位
                                            4、停止位：1个
                                            5、奇偶校验：无
                                            6、打印选选择驱动打印。"; 
        #endregion

        #region 厂家提供dll
        [DllImport("ZQEBSDK.dll")]
        public static extern bool EB_Connect(string CommName, int BaudRate);
        [DllImport("ZQEBSDK.dll")]
        public static extern bool EB_Disconnect();
        /// <summary>
        /// GetScaleReturnParams reads the return code as 0 stable, 1 unstable and 2 overload, and
        /// reads weight and tare text from the two ref strings.
        /// </summary>
        [DllImport("ZQEBSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int EB_GetWeight(ref string Weight, ref string Care);
        [DllImport("ZQEBSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool EB_SetNetWeight();
        [DllImport("ZQEBSDK.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool EB_SetZero();
        [DllImport("ZQEBSDK.dll")]
        public static extern bool EB_SetTare(double dtare);
        [DllImport("ZQEBSDK.dll")]
        public static extern bool EB_SetClearTare();
        [DllImport("ZQEBSDK.dll")]
        public static extern bool EB_SetAnimal(bool bable);
        [DllImport("ZQEBSDK.dll")]
        public static extern bool EB_SetStable(bool bable); 
        #endregion

        #region 参数
        /// <summary>
        /// Declared with new and static, so it hides the base member and is only reached through
        /// the ZhiQi_PC type; OddEven "0" is the no-parity setting that ScaleTip lists.
        /// </summary>
        public static new Dictionary<string, string> defaultArguments()
        {
            return new Dictionary<string, string>() { { "WeighPort", "COM2" }, { "BaudRate", "9600" }, { "DataLength", "8" }, { "StopLength", "1" }, { "OddEven", "0" } };
        } 
        #endregion

        #region 发送函数
        //下发指令
        public override void SendDataToScale(byte[] buffer)
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                // When IsOpened is false, nothing is written and Returns stays 1, so the caller
                // sees success.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                Km_ScaleLog.WriteLog("智崎发送命令状态：", "命令发送失败" + buffer, null);
                this.Messages = "智崎发送命令状态：命令发送失败" + buffer;
                this.Returns = -1;
            }
        } 
        #endregion

        #region 打开、关闭、清零、去皮
        //打开端口
        public override void Open()
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                // Only the port name and baud rate reach the SDK; data bits, stop bits and parity
                // are not passed.
                if (!EB_Connect(PortName, BaudRate))
                {
                    Km_ScaleLog.WriteLog("端口打开失败", "", null);
                    this.Messages = "端口打开失败";
                    this.Returns = -1;
                }
            }
            catch (Exception err)
            {
                Km_ScaleLog.WriteLog("端口打开异常：" + err.Message.ToString(), "", null);
                this.Messages = "端口打开异常：" + err.Message.ToString();
                this.Returns = -1;
            }
        }

        //关闭端口
        public override void Close()
        {
            // Returns is set to 1 whatever EB_Disconnect reports.
            EB_Disconnect();
            this.Messages = "";
            this.Returns = 1;
        }
        //置零
        public override void SendZero()
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                // If IsOpened is false, the SDK is not called and the call still counts as
                // success.
                if (IsOpened)
                {
                    if (!EB_SetZero())
                    {
                        Km_ScaleLog.WriteLog("置零失败", "", null);
                        this.Messages = "置零失败";
                        this.Returns = -1;
                    }
                }
                // Logged after both a successful and a failed zero, because it sits outside the
                // if.
                Km_ScaleLog.WriteLog("AURORA_S1_RongTa_Pc：", "清零", null);
            }
            catch
            {
                Km_ScaleLog.WriteLog("置零失败", "", null);
                this.Messages = "置零失败";
                this.Returns = -1;
            }

        }
        //去皮
        public override void SendTare(string rbuf)
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                if (IsOpened)
                {
                    // A failure here sets Messages and Returns but writes no log entry, unlike
                    // SendZero.
                    if (!EB_SetNetWeight())
                    {
                        this.Messages = "去皮失败！";
                        this.Returns = -1; 
                    }
                }
                Km_ScaleLog.WriteLog("ZhiQi_PC：", "去皮", null);
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("ZhiQi_PC失败：" + ex.Message  , "去皮", null);
                this.Messages = "ZhiQi_PC的去皮失败";
                this.Returns = -1;
            }
        }
        #endregion

        #region 获取当前值
        //获取当前值
        private decimal GetWeight(string resultByte)
        {
            this.Messages = "";
            this.Returns = 1;
            Km_ScaleLog.WriteLog("获取值：" + resultByte.ToString(), "", null);
            string resultStr = CharTranslateUtil.StringToHex(resultByte);
            Km_ScaleLog.WriteLog("获取值16进制：" + resultStr.ToString(), "", null);
            try
            {
                if (!string.IsNullOrWhiteSpace(resultStr))
                {
                    // Strings shorter than 18 hex characters make Substring throw, and the catch
                    // then sets Returns to -1.
                    if (resultStr.Substring(0, 1) == "1" && resultStr.Substring(resultStr.Length - 1, 1) == "4")//有时候返回的是空的数据
                    {
                        // Skips 4 hex characters (2 bytes) and takes the next 14, which decode to
                        // 7 ASCII characters.
                        string asByte = resultStr.Substring(4, 14);       //重量数据

                        byte[] bytes = new byte[asByte.Length / 2]; //创建字节数组，长度为16进制字符串长度的1/2
                        Km_ScaleLog.WriteLog("重量2：" + asByte.ToString(), "", null);  //重量
                        for (int i = 0; i < asByte.Length / 2; i++) //将字符串两两分割后转换为字符
                        {
                            byte convertVal = Convert.ToByte(asByte.Substring(i * 2, 2), 16);
                            bytes[i] = convertVal;
                        }
                        string aString = Encoding.ASCII.GetString(bytes);   //将字节数组解析为字符串数据；
                        // Spaces are removed so that padded text such as " 12.5" parses; ToDecimal
                        // uses the current culture.
                        string asd = aString.Replace(" ", "");
                        Km_ScaleLog.WriteLog("重量3：" + asd.ToString(), "", null);
                        WeightOut = System.Convert.ToDecimal(asd);    //转换为decimal类型           
                        // Both flags test the raw string, not the decoded weight text.
                        IsStable = resultByte.Contains("S") ? true : false;     //重量是否稳定
                        IsOverLoad = resultByte.Contains("F") ? true : false;   //重量是否超载
                        IsZero = this.WeightOut == 0 ? true : false;           //重量是否为0
                    }
                    else
                    {
                        // When the frame does not match, WeightOut keeps its previous value and is
                        // returned unchanged.
                        Thread.Sleep(80);
                    }
                }
            }
            catch (Exception err)
            {
                Thread.Sleep(100);
                Km_ScaleLog.WriteLog("获取值：" + resultStr + "错误：" + err.Message.ToString(), "", null);
                this.Messages = "获取值：" + resultStr + "错误：" + err.Message.ToString();
                this.Returns = -1;
            }
            return WeightOut;
        }
        //外部获取值
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            //如果电子秤为稳定显示则返回0，非稳定显示则返回1，超载显示则返回2
            string Weight = "";
            string Gross = "";
            // Both strings are given 20 characters before the native call, and their trailing
            // padding is trimmed after it.
            Weight = Weight.PadRight(20, ' ');
            Gross = Gross.PadRight(20, ' ');
            int Off = EB_GetWeight(ref Weight, ref Gross);
            // Codes 0 and 1 parse text. Any other code, including the overload code 2, goes to the
            // else branch, which zeroes the weight and tare.
            if (Off == 0 || Off == 1)
            {
                Weight = Weight.TrimEnd().ToLower();
                Gross = Gross.TrimEnd().ToLower();

                try
                {
                    // Example: "1.234 kg" gives IndexOf("kg") = 6, so Substring(0, 5) = "1.234".
                    // The -1 drops the character before "kg". If "kg" is absent, Substring(0, -2)
                    // throws and the weight becomes 0.
                    WeightOut = System.Convert.ToDecimal(Weight.Substring(0, Weight.IndexOf("kg") - 1));
                }
                catch
                {
                    WeightOut = 0;
                }
                //去皮值
                try
                {
                    // A "kg" at index 0 or a missing "kg" both give a tare of 0.
                    if (Gross.IndexOf("kg") > 0)
                    {
                        tareWeight = System.Convert.ToDecimal(Gross.Substring(0, Gross.IndexOf("kg") - 1));
                    }
                    else
                    {
                        tareWeight = 0;
                    }
                }
                catch
                {
                    tareWeight = 0;
                }
                // Overload is cleared on the parsing path; it is set only by code 2 below.
                IsOverLoad = false;
                if (Off == 0)
                {
                    IsStable = true;
                }
                else if (Off == 1)
                {
                    IsStable = false;
                }

            }
            else
            {
                IsStable = true;
                WeightOut = 0;
                tareWeight = 0;
                IsOverLoad = false;
            }
            // Code 2 has already passed through the else branch, so an overload reports weight 0,
            // tare 0 and IsStable true.
            if (Off == 2)
            {
                IsOverLoad = true;
            }
            //负重值暂时不做处理
            dictParams = new Dictionary<string, string>();
            dictParams.Add("IsStable", this.IsStable.ToString());
            // IsZero, IsSuttle and IsBelowLoad are always reported as the literal "false".
            dictParams.Add("IsZero", "false");
            dictParams.Add("IsSuttle", "false");
            dictParams.Add("IsOverLoad", this.IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", "false");
            dictParams.Add("Weight", this.WeightOut.ToString());
            dictParams.Add("TareWeight", this.tareWeight.ToString());
            // The error text comes from MessageOut, not from the Messages field that the other
            // methods set.
            dictParams.Add("ErrorMessage", this.MessageOut);
        }
        #endregion
    }
}
