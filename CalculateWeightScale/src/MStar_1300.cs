/*
 * Reads a scale through a native library called by P/Invoke rather than through a SerialPort. Open
 * turns PortName into a zero-based port index, opens the device and runs InitImplement when that
 * succeeds. Each GetScaleReturnParams call asks ReadWeight for a value and marks it stable only
 * when it matches the previous poll's reading, kept in oldWeight. SendTare and SendZero pass
 * straight through to the library.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CalculateWeightScale
{
    public class MStar_1300 : CalulateWeight
    {
        [DllImport("ElectronBalance.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool OpenDeviceEx(int WgType, int PortName, int ComBaund);
        [DllImport("ElectronBalance.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool CloseDevice();
        [DllImport("ElectronBalance.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int InitImplement();
        [DllImport("ElectronBalance.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReadWeight(ref double fWeight, ref int iWeightStatus);
        [DllImport("ElectronBalance.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int PutZero();
        [DllImport("ElectronBalance.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int PeelOff(ref double fWeight);

        public static string ScaleNameType = "安仕达-MS-1300-PC秤*MStar_1300";
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、其他设置无要求\r\n注意：打印使用指令打印，可根据情况自行选择";

        /// <summary>
        /// Holds WeightOut from the previous poll. It starts at 0, so a first successful reading of
        /// 0 already counts as stable.
        /// </summary>
        public decimal oldWeight;


        /// <summary>
        /// 打开端口
        /// </summary>
        public override void Open()
        {
            try
            {
                if (!IsOpened)
                {
                    Int32 Port = 0;
                    string _port = PortName.ToUpper();
                    // Only COM1 to COM4 are mapped, to 0 to 3. Any other name, such as "COM5",
                    // leaves Port at 0 and so opens the same port as COM1. A null PortName throws
                    // in ToUpper and is logged.
                    switch (_port)
                    {
                        case "COM1":
                            {
                                Port = 0;
                                break;
                            }
                        case "COM2":
                            {
                                Port = 1;
                                break;
                            }
                        case "COM3":
                            {
                                Port = 2;
                                break;
                            }
                        case "COM4":
                            {
                                Port = 3;
                                break;
                            }
                    }
                    
                    Boolean isOpen = OpenDeviceEx(2, Port, BaudRate);

                    if (isOpen)
                    {
                        InitImplement();                        
                    }
                    // Follows the OpenDeviceEx result, so a failed open leaves IsOpened false and
                    // a later Open tries again.
                    IsOpened = isOpen;
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("\n请求打开端口过程出错。\n错误原因：" + ex.Message, "", null);
            }
        }

        /// <summary>
        /// 关闭端口
        /// </summary>
        public override void Close()
        {
            try
            {
                if (IsOpened)
                {
                    CloseDevice();
                    // Cleared without checking what CloseDevice returned.
                    IsOpened = false;
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("\n请求关闭端口过程出错。\n错误原因：" + ex.Message, "", null);
            }
        }

        /// <summary>
        /// 读取重量
        /// </summary>
        /// <param name="dictParams"></param>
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
            try
            {
                double dWeight = 0;
                Int32 iWeightStatus = 0;

                int iret = ReadWeight(ref dWeight, ref iWeightStatus);
                // 240 is the success code. On any other return WeightOut keeps its last value, so
                // a failed read repeats the old weight but is not reported as stable.
                if (iret == 240)
                {
                    WeightOut = Convert.ToDecimal(dWeight);
                }
                //返回数据是否是稳定状态
                if (iret == 240 && oldWeight == WeightOut)
                {
                    bStable = true;
                }
                else
                {
                    bStable = false;
                }
                // Updated on every poll, failed ones included. Reads of 1.250 then 1.250 give
                // unstable then stable, while 1.250 then 1.260 stay unstable.
                oldWeight = WeightOut;
                // Weight is reported from this copy, so if ReadWeight throws before this line, 0
                // is reported.
                newWeight = WeightOut;
                //返回数据是否是0
                bIsZero = WeightOut == 0;
            }
            catch (Exception ex)
            {
                Log.WriteLog("MStar", "取重错误。错误原因：\n错误原因：" + ex.Message, null);
            }

            dictParams.Add("IsStable", bStable.ToString());
            dictParams.Add("IsZero", bIsZero.ToString());
            // Suttle, overload and below-load are always false here, and tare is always 0.
            dictParams.Add("IsSuttle", bSuttle.ToString());
            dictParams.Add("IsOverLoad", bOverLoad.ToString());
            dictParams.Add("IsBelowLoad", bBelowLoad.ToString());
            dictParams.Add("Weight", newWeight.ToString());
            dictParams.Add("TareWeight", TareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }

        /// <summary>
        /// 去皮
        /// </summary>
        public override void SendTare(string rbuf)
        {
            // The current weight is passed by reference, but any value the library writes back is
            // dropped, and rbuf is not used. There is no try/catch, so a failure in the native
            // call reaches the caller.
            Double dValue = Convert.ToDouble(WeightOut);

            PeelOff(ref dValue);
        }

        /// <summary>
        /// 清零
        /// </summary>
        public override void SendZero()
        {
            // There is no try/catch and the library's return code is not checked.
            PutZero();
        }
    }// End Class
}
