/*
 * Drives a PC scale through the shared ScaleProvider, opened by the device name "unitScale",
 * rather than through a serial port. GetScaleReturnParams reads net and tare weight from the
 * provider, derives the status flags and keeps WeightOut as the previous reading. Stability
 * therefore depends on two polls in a row returning the same value. The static isGetWeight flag
 * pauses polling while a tare or clear-tare command runs, so weight reads and tare commands do not
 * overlap. Open must succeed before the provider calls are expected to work.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace CalculateWeightScale
{
   public class AclasTsx3 : CalulateWeight
    {
        
        public static string ScaleNameType = "顶尖-AclasTsx3-PC秤*AclasTsx3";
        public static string ScaleTip = @"1、设置无要求，选秤即可
注意：打印使用驱动打印，可根据情况自行选择";
       
       /// <summary>
       /// Static, so it is shared by every instance and pauses polling across all of them.
       /// </summary>
       public static bool isGetWeight = true;
        //初始化
        public AclasTsx3()
        {

        }
        /// <summary>
        /// Same shape as the serial scales' defaults, but with 7 data bits. Open never uses these
        /// values.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            var defaultPara = new Dictionary<string, string>();
            defaultPara.Add("WeighPort", "COM1");
            defaultPara.Add("BaudRate", "9600");
            defaultPara.Add("DataLength", "7");
            defaultPara.Add("StopLength", "1");
            defaultPara.Add("OddEven", "0");

            return defaultPara;
        }
        /// <summary>
        /// The tare labels and the clear-tare button are hidden, although CleanTare is implemented
        /// below.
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
            ControlParams.Add("Interval", "200");
        }
        public override void Open()
        {
            try 
            {
                if (!IsOpened)
                {
                    // IsOpened is set only when the provider reports success. A false return
                    // leaves it false and logs nothing.
                    bool b = ScaleProvider.Open("unitScale");
                    if (b)
                    {
                        IsOpened = true;
                        Log.WriteLog("AclasTsx3:", "请求打开：" + IsOpened.ToString());
                    }
                }
            }
            catch(System.Exception e)
            {
                Log.WriteLog("AclasTsx3", "从 HKLM\\SOFTWARE\\OLEforRetail\\ServiceOPOS\\Scale 注册表查找有效的设备名称 unitScale 失败,请安装驱动后再尝试。请求打开：" + IsOpened.ToString() + e.Message);
            }
        }
        public override void Close()
        {
            try
            {
                if (IsOpened)
                {
                    // The flag is cleared before the provider call, so if ScaleProvider.Close
                    // throws, IsOpened is already false.
                    IsOpened = false;
                    ScaleProvider.Close();
                    Log.WriteLog("AclasTsx3", "Close关闭成功");
                }
            }
            catch (System.Exception e)
            {
                Log.WriteLog("AclasTsx3", "请求关闭端口状态问题：" + IsOpened.ToString()+e.Message);
            }
        }
             
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            Decimal TareWeight = 0;
            Decimal WeightIn = 0;
            string msg = string.Empty;
            string str = string.Empty;
            dictParams = new Dictionary<string, string>();            
            try
            {
                // The early return skips every Add below, so the caller receives an empty
                // dictionary during a tare or clear-tare.
                if (!isGetWeight)
                {
                    return;
                }
                str = string.Empty;
                 msg = string.Empty;
                    // Both values come back through out parameters. If the call throws, both stay
                    // 0 and the previous flags are kept.
                    ScaleProvider.ReadWeight(out WeightIn, out TareWeight);
                     IsZero = ScaleProvider.IsZero;
                    // WeightOut still holds the previous reading here. For example, 1.250 followed
                    // by 1.250 is stable, while 1.250 followed by 1.255 is not.
                    IsStable = WeightOut == WeightIn;
                    // A non-zero tare counts as tare present, and this flag feeds the IsSuttle
                    // entry.
                    IsSuttle = TareWeight != 0;
                   
                    WeightOut = WeightIn;
                
            }
            catch (System.Exception e)
            {
                Log.WriteLog("AclasTsx3", "GetWeightFromScale 返回取重完整数据：" + e.Message.ToString() );
            }

            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            // "f3" always gives three decimals, so 1.25 is reported as "1.250".
            dictParams.Add("Weight", WeightIn.ToString("f3"));
            dictParams.Add("TareWeight", TareWeight.ToString("f3"));
            dictParams.Add("ErrorMessage", MessageOut);
        }

        /// <summary>
        /// 清零
        /// </summary>
        public override void SendZero()
        {
            try
            {
                ScaleProvider.SendZero();
                Log.WriteLog("AclasTsx3", "清零:SendZero");
            }
            catch (System.Exception e)
            {
                Log.WriteLog("AclasTsx3清零:SendZero：" + e.ToString(), "");
            }
        }

        /// <summary>
        /// 去皮
        /// </summary>
        /// <param name="rbuf"></param>
        public override void SendTare(string rbuf)
        {
            try
            {
                // Polling is paused before the provider call so no read runs while the tare is
                // applied.
                isGetWeight = false;
                ScaleProvider.SendTare();
                Log.WriteLog("AclasTsx3", "去皮:SendTare");
            }
            catch (System.Exception e)
            {
                Log.WriteLog("AclasTsx3去皮:SendTare：" + e.ToString(), "");
            }
            finally
            {
                // The finally block restores polling even if SendTare throws. Without it, every
                // later poll would return an empty dictionary.
                isGetWeight = true;
            }
        }

        /// <summary>
        /// 清皮
        /// </summary>
        /// <param name="rbuf"></param>
        public override void CleanTare(string rbuf)
        {
            try
            {
                isGetWeight = false;
                ScaleProvider.CleanTare();
                Log.WriteLog("AclasTsx3", "清皮:CleanTare");
            }
            catch (System.Exception e)
            {
                Log.WriteLog("AclasTsx3清皮CleanTare：" + e.ToString(), "");
            }
            finally
            {
                isGetWeight = true;
            }
        }
    }
}
