/*
 * Runs a price-computing scale through the native SensorDll.dll library. ScaleInit fills the
 * base-class baud rate, data bits and port name from a string array, and then Open and Close call
 * __Open and __Close. The isOpen field ensures the native open happens only while closed and the
 * native close only while open. Each GetScaleReturnParams poll reads one comma-separated reply
 * from __GetWeight, derives the stable flag, the weight and the net flag from fields 0, 1 plus 2,
 * and 4, and returns them as strings in a fresh dictionary, copying the weight into WeightOut.
 * SendZero and SendTare pass straight through to the native zero and tare routines.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ZenveVia
{
    public class AclasPB_615C : CalulateWeight
    {
        /// <summary>
        /// Callback signature that __SetCallBackFunc accepts; parameter order and types have to
        /// match the native caller.
        /// </summary>
        public delegate void SensorInfo(
            double NetWeight,//谨慎取重
            double Tare,//皮重
            double Grossweight,//毛重净重
            int Mode,//模式0 3快速稳重
            int DecimalDigit,//小数点
            int UnitChar,//重量单位
            int OldAd,//此取重非零显示重量
            int FilterAd,//可以显示重量
            int ZeroAd,//零点标识
            int WeightAd,//稳定标识
            int flag);//是否保存P

        /// <summary>
        /// The text after '*' equals the class name AclasPB_615C.
        /// </summary>
        public static string ScaleNameType = "顶尖-PB-615C-计价秤*AclasPB_615C";

        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、其他设置无要求\r\n注意：打印使用指令打印，可根据情况自行选择";

        /// <summary>
        /// HASC区域设备参数  - 爱宝底层三十秤
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            // Every call returns a new dictionary of text values, so edits by one caller do not
            // reach the next; BaudRate is "9600" and must be parsed before use.
            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("WeighPort", "COM1");
            args.Add("BaudRate", "9600");
            args.Add("DataLength", "7");
            args.Add("StopLength", "1");
            args.Add("OddEven", "0");

            return args;
        }

        /// <summary>
        /// Sixteen unit names, index 0 to 15.
        /// </summary>
        string[] WeithUnit = { "公克", "公斤", "公吨", "分(香港)", "钱(香港)", "两(香港)", "斤(香港)", "担(香港)", "分(台湾)", "钱(台湾)", "两(台湾)", "斤(台湾)", "担(台湾)", "盎司", "磅", "千磅" };

        /// <summary>
        /// With no CallingConvention set, the platform default is used, which on Windows is StdCall
        /// like the imports below that set it.
        /// </summary>
        [DllImport("SensorDll.dll")]
        public static extern bool __Open(string CommName, int BaudRate);

        [DllImport("SensorDll.dll")]
        public static extern bool __Close();

        /// <summary>
        /// The reply is split on commas and fields 0, 1, 2 and 4 are indexed in
        /// GetScaleReturnParams, so a reply with fewer than five fields throws there.
        /// </summary>
        [DllImport("SensorDll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern string __GetWeight();

        [DllImport("SensorDll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int __udeTare();

        [DllImport("SensorDll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool __uCleart();

        //相应电子秤事件
        [DllImport("SensorDll.dll")]
        public static extern void __SetCallBackFunc(string funcId, SensorInfo funcInfo);

        //串口打开关闭状态
        public bool isOpen = false;

        public string SaveData = "";
        //皮重
        public decimal tareWeight = 0;
        //电子秤状态显示 if(电子锁可用)()否则 false
        public bool IsStable = false;
        public bool IsZero = false;
        public bool IsSuttle = false;
        public bool IsOverLoad = false;
        public bool IsBelowLoad = false;

        /// <summary>
        /// Each key is added with Dictionary.Add, so a dictionary that already contains one of them
        /// makes this throw ArgumentException.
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
            
            ControlParams.Add("lblTareWeight", "false");
            ControlParams.Add("lblNumTareWeight", "false");
            ControlParams.Add("btnRefWeight", "false");
            ControlParams.Add("SendZero", "true");
            ControlParams.Add("SendTare", "true");
            ControlParams.Add("CleanTare", "false");

            // Polling interval as text, "100".
            ControlParams.Add("Interval", "100");
        }

        public override void ScaleInit(string[] comParams)
        {
            // With a null array the call logs and returns, leaving PortName, BaudRate and DataBits
            // untouched.
            if (comParams == null)
            {
                Log.WriteLog("AclasPB_615C的ScaleInit：", "初始参数为空");
                return;
            }
            // Index 0 is the baud rate, 1 the data bits, 2 the port name, 3 stop bits and 4
            // parity. Fewer than five entries, or text that is not an integer at 0 or 1, throws,
            // the error is logged, and fields already assigned keep their new values.
            try
            {
                //HASC区域设备参数
                BaudRate = Convert.ToInt32(comParams[0].ToString());//波特率
                DataBits = Convert.ToInt32(comParams[1].ToString());//数据位
                PortName = Convert.ToString(comParams[2].ToString());//串口名称
                string stopbits = Convert.ToString(comParams[3].ToString());//停止位
                string parity = Convert.ToString(comParams[4].ToString());//奇偶校验
            }
            catch (Exception ex)
            {
                Log.WriteLog("AclasPB_615C", "ScaleInit: " + ex.ToString());
            }
        }
        /// <summary>
        /// 执行打开
        /// </summary>
        public override void Open()
        {
            try
            {
                // Does nothing when isOpen is true; a false result from __Open leaves isOpen
                // false, so the next Open repeats the attempt.
                if (!isOpen)
                {
                    isOpen = __Open(PortName, BaudRate);
                    Log.WriteLog("AclasPB_615C", "请求打开端口状态：" + isOpen.ToString() + PortName + BaudRate.ToString());
                }
            }
            catch(Exception ex)
            {
                Log.WriteLog("AclasPB_615C", "请求打开端口状态问题：" + isOpen.ToString() + ex.Message);
            }
        }

        /// <summary>
        /// 执行关闭
        /// </summary>
        public override void Close()
        {
            try
            {
                // Only an open port reaches __Close, and isOpen is reset straight after, so
                // repeating Close is harmless.
                if (isOpen)
                {
                    __Close();
                    isOpen = false;
                    Log.WriteLog("AclasPB_615C", "Close关闭成功");

                }
            }
            catch(Exception ex)
            {
                Log.WriteLog("AclasPB_615C", "请求关闭端口状态问题：" + isOpen.ToString() + ex.Message);
            }
        }



        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            decimal tareWeight = 0;
            decimal nWeight = 0;

            // Same names as the fields, so the fields are hidden and stay unchanged; results leave
            // only through the dictionary and WeightOut, and the local tareWeight always reports
            // "0.000".
            bool IsStable = false;
            bool IsZero = false;
            bool IsSuttle = false;
            bool IsOverLoad = false;
            bool IsBelowLoad = false;
            string MessageBoxStr = string.Empty;

            dictParams = new Dictionary<string, string>();

            string weightstr = "";

            try
            {
                weightstr = __GetWeight();
                // With a null or empty reply nothing is parsed, and the poll reports 0 and false
                // for every flag.
                if (!string.IsNullOrEmpty(weightstr))
                {
                    string[] arr = weightstr.Split(',');
                    // The comparison ignores spaces, so " S " is stable too.
                    if (arr[0].Replace(" ", "").ToString() == "S")//"S"稳定
                    {
                        IsStable = true;
                    }
                    else
                    {
                        IsStable = false;
                    }

                    //毛重
                    nWeight = Convert.ToDecimal(arr[1].Replace(" ", "").ToString() + arr[2].Replace(" ", "").ToString());
                    // The weight is fields 1 and 2 concatenated without spaces: a reply such as
                    // "S, -, 0.800, x, 10" yields "-0.800", parsed as -0.8, with IsZero false and
                    // IsSuttle false; only an exact 0 sets IsZero.
                    if (nWeight == 0)
                    {
                        IsZero = true;
                    }
                    else
                    {
                        IsZero = false;
                    }

                    // Field 4 has to equal "30" after removing spaces to set IsSuttle.
                    if (arr[4].Replace(" ", "").ToString() == "30")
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
                // Missing fields or non-numeric text land here; the raw reply is logged and
                // anything assigned before the throw is still reported.
                string upErrorMes = "异常:" + ex.Message.ToString();
                string showLog = "GetWeightFromScale 返回取重完整数据：" + weightstr + upErrorMes;
                Log.WriteLog("AclasPB_615C", showLog);
            }

            // WeightOut always receives nWeight, which is 0 or the value parsed before a throw
            // when parsing fails.
            WeightOut = nWeight;
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            // "f3" formats with three decimals, so 2 becomes "2.000"; IsOverLoad and IsBelowLoad
            // are never set in this method and stay False, and MessageOut is passed on unchanged.
            dictParams.Add("Weight", nWeight.ToString("f3"));
            dictParams.Add("TareWeight", tareWeight.ToString("f3"));
            dictParams.Add("ErrorMessage", MessageOut);
        }

        public override void SendZero()
        {
            // Goes straight to the native zero routine, with no isOpen check in this method.
            __uCleart();
        }

        public override void SendTare(string rbuf)
        {
            // Goes straight to the native tare routine; tareWeight is not updated from its return
            // value.
            __udeTare();
        }
    }
}
