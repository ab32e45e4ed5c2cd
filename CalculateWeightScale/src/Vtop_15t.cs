/*
 * Drives the scale through an imported native library instead of a managed serial port. Open and
 * Close wrap the library's open and close calls and track the result in IsOpened.
 * GetScaleReturnParams polls the library for one comma-separated reading per call. The parsed
 * values live in base-class fields, so an empty or failed read reports the previous stable, zero,
 * net and weight state. SendZero and SendTare forward straight to native commands and ignore their
 * results.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace CalculateWeightScale
{
    public class Vtop_15t : CalulateWeight
    {
        public static string ScaleNameType = "唯拓-Vtop-15t-PC秤*Vtop_15t";
        public static string ScaleTip = @"1、端口默认为COM1，可根据情况自行选择
2、波特率：9600
3、其他设置无要求
注意：打印使用指令打印，可根据情况自行选择";


        private string[] WeithUnit = new string[] { "公克", "公斤", "公吨", "分(香港)", "钱(香港)", "两(香港)", "斤(香港)", "担(香港)", "分(台湾)", "钱(台湾)", "两(台湾)", "斤(台湾)", "担(台湾)", "盎司", "磅", "千磅" };

        /// <summary>
        /// Default port settings for this scale; a fresh dictionary is built on each call, so
        /// callers may change it without affecting later calls.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            return new Dictionary<string, string>()
            {
                { "WeighPort", "COM1" },
                { "BaudRate", "9600" },
                { "DataLength", "7" },
                { "StopLength", "1" },
                { "OddEven", "0" }
            };
        }


        /// <summary>
        /// Entry points are resolved at their first call, so a library that cannot be loaded throws
        /// then; in Open and Close that exception is caught and logged.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("SensorDll.dll")]
        public static extern bool __Open(string CommName, int BaudRate);
        [System.Runtime.InteropServices.DllImport("SensorDll.dll")]
        public static extern bool __Close();
        [System.Runtime.InteropServices.DllImport("SensorDll.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern string __GetWeight();
        [System.Runtime.InteropServices.DllImport("SensorDll.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int __udeTare();
        [System.Runtime.InteropServices.DllImport("SensorDll.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern bool __uCleart();

        public delegate void SensorInfo(double NetWeight, double Tare, double Grossweight, Int32 Mode, Int32 DecimalDigit, Int32 UnitChar, Int32 OldAd, Int32 FilterAd, Int32 ZeroAd, Int32 WeightAd, Int32 flag);
        [System.Runtime.InteropServices.DllImport("SensorDll.dll")]
        public static extern void __SetCallBackFunc(string funcId, SensorInfo funcInfo);

        #region 秤提供接口函数
        public override void Open()
        {
            try
            {
                if (!IsOpened)
                {
                   
                    // IsOpened stores the native result, so a failed open leaves it false and the
                    // next Open call tries again.
                    IsOpened = __Open(PortName, BaudRate);
                    Log.WriteLog("维拓Vtop_15t", "请求打开端口状态：" + IsOpened.ToString() + PortName + BaudRate, null);

                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("维拓Vtop_15t", "请求打开端口状态问题：" + IsOpened.ToString() + ex.Message, null);
            }

        }
        public override void Close()
        {
            try
            {
                if (IsOpened)
                {
                    __Close();
                    // Reset after the native close so that a later Open reopens the port.
                    IsOpened = false;
                    Log.WriteLog("维拓Vtop_15t", "Close关闭成功", null);
                }

            }
            catch (Exception ex)
            {
                Log.WriteLog("维拓Vtop_15t", "请求关闭端口状态问题：" + IsOpened.ToString() + ex.Message, null);

            }
        }


        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            dictParams = new Dictionary<string, string>();
            string resultByte = "";

            try
            {
                resultByte = __GetWeight();

                if (!string.IsNullOrEmpty(resultByte))
                {
                    // Field 0 is the stability marker, fields 1 and 2 form the weight and field 4
                    // is the net marker; a reply too short for an index throws there, so flags set
                    // before that point are kept and later ones keep their old values.
                    string[] splitstr = resultByte.Split(new char[] { ',' });
                    if (splitstr[0].Replace(" ", "").ToString() == "S")
                    {
                        IsStable = true;
                    }
                    else
                    {
                        IsStable = false;
                    }
                    // Fields 1 and 2 are joined with spaces removed before parsing, so " - " and "
                    // 0.500" give -0.500.
                    weightOut = Convert.ToDecimal(splitstr[1].Replace(" ", "").ToString() + splitstr[2].Replace(" ", "").ToString());

                    if (weightOut == 0)
                    {
                        IsZero = true;
                    }
                    else
                    {
                        IsZero = false;
                    }

                    // Only the exact text "30", after spaces are removed, marks a net reading.
                    if (splitstr[4].Replace(" ", "").ToString() == "30")
                    {
                        IsSuttle = true;
                    }
                    else
                    {
                        IsSuttle = false;
                    }

                }
            }
            catch (Exception ex)
            {
                string Exceptionstr = "异常:" + ex.Message.ToString();
                string Eststr = "GetWeightFromScale 返回取重完整数据：" + resultByte + Exceptionstr;
                Log.WriteLog("维拓Vtop_15t", Eststr, null);
            }

            // Publishes the parsed value to WeightOut; weight and tare are reported with three
            // decimals, so 1.25 becomes "1.250", and tareWeight comes from base state because this
            // method never sets it.
            WeightOut = weightOut;
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());//是否净重
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", weightOut.ToString("f3"));
            dictParams.Add("TareWeight", tareWeight.ToString("f3"));
            dictParams.Add("ErrorMessage", MessageOut);
        }


        public override void SendZero()
        {
            __uCleart();
        }



        public override void SendTare(string rbuf)
        {
            __udeTare();
        }
        #endregion
    }

}
