/*
 * Drives a scale through native functions in ScalesSDK.dll rather than through a SerialPort.
 * ScaleInit parses and logs the settings array, but only PortName reaches the device, as the
 * connect string passed to OPO_Open. Open and Close keep their own isOpen flag, separate from the
 * base-class IsOpened. GetScaleReturnParams asks the library for a comma-separated result string
 * and splits it by position into weight, tare and status flags for the host. SendZero and SendTare
 * forward to the library's zero and tare calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace CalculateWeightScale.Km_ScaleAll
{
    public class OnePlusOne_CP1 : CalulateWeight
    {
        public static string ScaleNameType = "壹佳一C-P1*OnePlusOne_CP1";
        public static string ScaleTip = "1、端口默认为COM2，可根据情况自行选择\r\n2、波特率：115200\r\n3、其他设置无要求";
        public bool isOpen;
        public static OnePlusOne_CP1.OnCallBack OnOPOModule;
        /// <summary>
        /// Each import below loads this library by name on its first call. If the library cannot be
        /// found, that call throws DllNotFoundException, which the surrounding catch blocks log.
        /// </summary>
        private const string dllname = "ScalesSDK.dll";
        public delegate void OnCallBack(string sResult, int sResultLength);
        [DllImport(dllname)]
        public static extern int OPO_SetModuleCallBack(OnePlusOne_CP1.OnCallBack OnOPOMoudle);
        [DllImport(dllname)]
        public static extern int OPO_SetAutoMode();
        [DllImport(dllname)]
        public static extern int OPO_Open(string sConnect);
        [DllImport(dllname)]
        public static extern int OPO_Close();
        /// <summary>
        /// Writes the result text into the caller's StringBuilder; GetScaleReturnParams treats a
        /// nonzero return as data being present.
        /// </summary>
        [DllImport(dllname)]
        public static extern int OPO_GetResult(StringBuilder sWeight);
        [DllImport(dllname)]
        public static extern int OPO_AngleGetResult(StringBuilder sWeight);
        [DllImport(dllname)]
        public static extern int OPO_SendFre(int Value);
        [DllImport(dllname)]
        public static extern int OPO_Zero();
        [DllImport(dllname)]
        public static extern int OPO_Tare();
        [DllImport(dllname)]
        public static extern int OPO_PreTare(int Value);
        [DllImport(dllname)]
        public static extern int OPO_SetUnit(int Value);
        public OnePlusOne_CP1()
        {
        }
        /// <summary>
        /// Defaults for the settings screen. ScaleInit only logs the stop and parity codes, so of
        /// these values only WeighPort reaches the device.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> defaultArgu = new Dictionary<string, string>();
            defaultArgu.Add("WeighPort", "COM2");
            defaultArgu.Add("BaudRate", "115200");
            defaultArgu.Add("DataLength", "7");
            defaultArgu.Add("StopLength", "0");
            defaultArgu.Add("OddEven", "0");
            return defaultArgu;
        }
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            ControlParams.Add("PanelWeightState", "false");
            ControlParams.Add("PanelWeightData", "true");
            ControlParams.Add("PanelWeightButton", "true");
            ControlParams.Add("lblWeightState", "false");
            ControlParams.Add("plStable", "false");
            ControlParams.Add("lblStable", "false");
            ControlParams.Add("plZero", "false");
            ControlParams.Add("lblZero", "false");
            ControlParams.Add("plSuttle", "false");
            ControlParams.Add("lblSuttle", "false");
            ControlParams.Add("lblScaleWeight", "true");
            ControlParams.Add("lblNumScaleWeight", "true");
            ControlParams.Add("lblTareWeight", "false");
            ControlParams.Add("lblNumTareWeight", "false");
            ControlParams.Add("btnRefWeight", "false");
            ControlParams.Add("SendZero", "true");
            ControlParams.Add("SendTare", "true");
            ControlParams.Add("CleanTare", "false");
            // Every value is text, and Add throws if a key is already present in ControlParams.
            ControlParams.Add("Interval", "300");
        }
        public override void ScaleInit(string[] comParams)
        {
            // A null array is only logged; the indexing below then throws, the catch logs it, and
            // the settings stay unchanged.
            if (comParams == null)
            {
                Log.WriteLog("OnePlusOne_CP1的ScaleInit：", "初始参数为空");
            }
            try
            {
                // Baud rate, data bits and port name go to base fields. StopBits and MyParity are
                // never set here; the stop and parity strings are only written to the log.
                this.BaudRate = System.Convert.ToInt32(comParams[0].ToString());
                this.DataBits = System.Convert.ToInt32(comParams[1].ToString());
                this.PortName = System.Convert.ToString(comParams[2].ToString());
                string strStopBits = System.Convert.ToString(comParams[3].ToString());
                string strMyparity = System.Convert.ToString(comParams[4].ToString());
                // Each value is logged as the first argument, with an empty second argument.
                Log.WriteLog(this.BaudRate.ToString(), "");
                Log.WriteLog(this.DataBits.ToString(), "");
                Log.WriteLog(this.PortName.ToString(), "");
                Log.WriteLog(this.BaudRate.ToString(), "");
                Log.WriteLog(strStopBits.ToString(), "");
                Log.WriteLog(strMyparity.ToString(), "");
            }
            catch (System.Exception ex)
            {
                Log.WriteLog("OnePlusOne_CP1", "ScaleInit: " + ex.ToString());
            }
        }
        public override void Open()
        {
            try
            {
                // isOpen stops OPO_Open from being called twice. A return of 1 counts as success;
                // any other value leaves isOpen false, so the next Open tries again.
                if (!this.isOpen)
                {
                    if (OPO_Open(this.PortName) == 1)
                    {
                        this.isOpen = true;
                    }
                    else
                    {
                        this.isOpen = false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.WriteLog("OnePlusOne_CP1", "Open打开异常：" + ex.Message);
            }
        }
        public override void Close()
        {
            try
            {
                if (this.isOpen)
                {
                    // The return value of OPO_Close is ignored, and isOpen is cleared either way.
                    OPO_Close();
                    this.isOpen = false;
                }
            }
            catch (System.Exception ex)
            {
                Log.WriteLog("OnePlusOne_CP1：", "\n请求关闭端口过程出错。\n错误原因：" + ex.Message);
            }
        }
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            System.Decimal translatedValue = new decimal(0);
            // Because the weight starts at -1, a failed read reports Weight as "-1", while the
            // tare defaults to 0.
            System.Decimal resultValue = new decimal(-1);
            bool isStable = false;
            bool isZero = false;
            bool isSuttle = false;
            bool overLoad = false;
            bool belowLoad = false;
            string OutPut_Str = string.Empty;
            string outData = string.Empty;
            dictParams = new Dictionary<string, string>();
            try
            {
                // The library writes the result into this buffer, which starts with room for 100
                // characters.
                StringBuilder str = new StringBuilder(100);
                int iRetu = OPO_GetResult(str);
                // A return of 0 skips parsing, so every flag stays false.
                if (iRetu != 0)
                {
                    string[] binResult = str.ToString().Split(new char[]
					{
						','
					});
                    // Fields are matched by position: 0 "N" sets isSuttle, 1 "S" sets isStable, 2
                    // "->0<-" sets isZero, 3 is not read, 4 is the weight and 5 is the tare. For
                    // example, "N,S,->0<-,x, 1.250, 0.100" gives weight 1.250, tare 0.100 and all
                    // three flags true.
                    for (int i = 0; i < binResult.Length; i++)
                    {
                        if (i == 0 && binResult[i] == "N")
                        {
                            isSuttle = true;
                        }
                        if (i == 1 && binResult[i] == "S")
                        {
                            isStable = true;
                        }
                        if (i == 2 && binResult[i] == "->0<-")
                        {
                            isZero = true;
                        }
                        if (i == 4)
                        {
                            // Convert.ToDecimal throws on non-numeric text. In that case flags
                            // already set keep their values, and the weight stays -1.
                            resultValue = System.Convert.ToDecimal(binResult[i].Trim());
                        }
                        if (i == 5)
                        {
                            translatedValue = System.Convert.ToDecimal(binResult[i].Trim());
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.WriteLog("OnePlusOne_CP1", "取重错误。错误原因：\n错误原因：" + ex.Message);
            }
            dictParams.Add("IsStable", isStable.ToString());
            dictParams.Add("IsZero", isZero.ToString());
            dictParams.Add("IsSuttle", isSuttle.ToString());
            // overLoad and belowLoad are never set in this method, so they report False.
            dictParams.Add("IsOverLoad", overLoad.ToString());
            dictParams.Add("IsBelowLoad", belowLoad.ToString());
            // WeightOut is not updated here; the weight leaves only through the dictionary.
            dictParams.Add("Weight", resultValue.ToString());
            dictParams.Add("TareWeight", translatedValue.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
        }
        public override void SendTare(string rbuf)
        {
            try
            {
                // The library's return code is not checked; only exceptions, such as a missing
                // DLL, are logged.
                OPO_Tare();
            }
            catch (System.Exception ex)
            {
                Log.WriteLog("OnePlusOne_CP1", "SendTare 去皮：" + ex.ToString());
            }
        }
        public override void SendZero()
        {
            try
            {
                // As with taring, the return code is not checked and only exceptions are logged.
                OPO_Zero();
            }
            catch (System.Exception ex)
            {
                Log.WriteLog(" OnePlusOne_CP1", "SendZero 清零：" + ex.ToString());
            }
        }
    }
}
