/*
 * Drives a scale and its built-in printer through StdCall entry points of the native BiCai.dll,
 * adapting them to the CalulateWeight interface. Open and Close bracket the scale session.
 * GetScaleReturnParams maps the DLL's weight and state code onto the base-class flags, then lets
 * the base class build the result dictionary. SendZero and SendTare forward straight to the DLL.
 * Printing is handled separately: OpenPrinterInit and ClosePrinter wrap InitPrinter and
 * ClosePrinter, and Print passes lines from an XML layout to the DLL and then calls BeginPrint.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace CalculateWeightScale
{
    public class BiCai_XC800 : CalulateWeight
    {
        public static string ScaleNameType = "碧彩-XC-800-PC秤*BiCai_XC800";

        public static string ScaleTip = "1、选择秤即可\r\n        2、其他设置无要求\r\n        注意：打印使用指令打印，可根据情况自行选择";
       

        [System.Runtime.InteropServices.DllImport("BiCai.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "InitScale")]
        public static extern int InitScale();

        [System.Runtime.InteropServices.DllImport("BiCai.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "CloseScale")]
        public static extern int CloseScale();

        [System.Runtime.InteropServices.DllImport("BiCai.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "GetCurrentWeightAndState")]
        public static extern int GetCurrentWeightAndState(ref double curWeight, ref int state);

        [System.Runtime.InteropServices.DllImport("BiCai.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "ZeroScale")]
        public static extern int ZeroScale();

        [System.Runtime.InteropServices.DllImport("BiCai.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "SetTare")]
        public static extern int SetTare();





        [System.Runtime.InteropServices.DllImport("BiCai.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "InitPrinter")]
        public static extern int InitPrinter();

        [System.Runtime.InteropServices.DllImport("BiCai.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "ClosePrinter")]
        public static extern int Close_Printer();

        [System.Runtime.InteropServices.DllImport("BiCai.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "PrintText")]
        public static extern int PrintText(string str, int FontSize);

        [System.Runtime.InteropServices.DllImport("BiCai.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "BeginPrint")]
        public static extern int BeginPrint(int PrintType);


        [System.Runtime.InteropServices.DllImport("BiCai.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "PrintBitmap")]
        public static extern int PrintBitmap(string filePath);

        public BiCai_XC800()
        {

            // Sets the base-class IsPCPrint flag for every instance; the DLL is not touched until
            // Open.
            this.IsPCPrint = true;
        }

        public override void Open()
        {
            try
            {
                if (!IsOpened)
                {
                    int ret = BiCai_XC800.InitScale();
                    // Only a return of 0 marks the scale opened, so a failed InitScale is retried
                    // on the next Open. An exception, such as the DLL failing to load, is logged
                    // and leaves IsOpened unchanged.
                    IsOpened = (ret == 0);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("碧彩-XC-800", "请求打开端口过程出错。错误原因："+ex.Message );
            }
        }

        public override void Close()
        {
            try
            {
                if (IsOpened)
                {
                   // The CloseScale return code is ignored, so IsOpened becomes false even if the
                   // DLL reports a failure.
                   BiCai_XC800.CloseScale();
                   IsOpened = false ;
                }
               
            }
            catch (Exception ex)
            {
                Log.WriteLog("碧彩-XC-800","取重错误。错误原因：\n错误原因：" + ex.Message);
            }
        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
           
              try
            {
                double weight=0;
                int ScaleState=0 ;

                int ScaleResult = BiCai_XC800.GetCurrentWeightAndState(ref weight, ref ScaleState);
                // WeightOut and IsZero are reset before the result is checked. A non-zero return
                // therefore reports weight 0 and not zero, while IsStable, IsBelowLoad and
                // IsOverLoad keep their previous values.
                WeightOut = 0;
                IsZero = false;
                if (ScaleResult == 0)
                {
                    WeightOut = Convert.ToDecimal(weight);
                    // State codes as mapped here: 4 clears stable, 3 sets zero, 2 sets below-load
                    // and 5 sets overload. For example, state 3 gives IsStable true, IsZero true,
                    // IsBelowLoad false and IsOverLoad false.
                    IsStable = (ScaleState != 4);
                    IsZero = (ScaleState == 3);
                    IsBelowLoad = (ScaleState == 2);
                    IsOverLoad = (ScaleState == 5);
                }
             

            }
            catch (Exception ex)
            {
                Log.WriteLog("碧彩-XC-800", "取重错误。错误原因：\n错误原因：" + ex.Message);
            }
              // Runs after the try/catch, so dictParams is built from the current fields even when
              // the DLL call failed or threw.
              base.GetScaleReturnParams(out dictParams);
           
        }


        public override void SendZero()
        {
            // Return codes are ignored and exceptions propagate to the caller.
            BiCai_XC800.ZeroScale();
        }

        public override void SendTare(string  str)
        {
            // The str argument is not used.
            BiCai_XC800.SetTare();
        }

        public override void Print(Dictionary<string, string> printParams)
        {
            // A missing key or non-numeric value throws here, and Print catches nothing, so the
            // caller gets the exception before anything reaches the printer.
            int iCharWidth = int.Parse(printParams["charWidth"].ToString());
            int iPanelWidth = int.Parse(printParams["panelWidth"].ToString());
            string F_printXmlPath = printParams["PrintXmlName"].ToString();


            var xRoot = new XmlDocument();
            xRoot.Load(F_printXmlPath);
            XmlElement Root = xRoot.DocumentElement;
            // Each ele element anywhere under the root is handled in document order.
            XmlNodeList eles = Root.GetElementsByTagName("ele");


            foreach (System.Xml.XmlNode ele in eles)
            {
                string F_Type;
                // An element without a row attribute yields an empty string and falls through to
                // plain text printing.
                F_Type = ((System.Xml.XmlElement)ele).GetAttribute("row");
                string F_Text = ((System.Xml.XmlElement)ele).InnerText;

                if (F_Type == "QRCodeFile")
                {
                    string F_Text_Filename = ((System.Xml.XmlElement)ele).InnerText;
                    if (!string.IsNullOrWhiteSpace(F_Text_Filename))
                    {
                        BiCai_XC800.PrintBitmap(F_Text_Filename);
                    }
                    continue;
                }

                if (F_Type == "br")
                {
                    // A br element prints a line of charWidth spaces; with charWidth 32 that is 32
                    // spaces at font size 8.
                    BiCai_XC800.PrintText(new string(' ', iCharWidth), 8);
                    continue;
                }


                BiCai_XC800.PrintText(F_Text, 8);


            }

            // BeginPrint(0) is called only after every element has been passed to the DLL.
            BiCai_XC800.BeginPrint(0);

            // A second BeginPrint(0) is made only when Print_Cut is exactly "1".
            if (Print_Cut == "1")
            {
                BiCai_XC800.BeginPrint(0);
            }

        }

        public override void OpenPrinterInit()
        {

            int ret = -1;
            try
            {
               ret =  BiCai_XC800.InitPrinter();

                // A non-zero return is only logged, so callers are not told that initialisation
                // failed.
                if (ret != 0)
                {
                    Log.WriteLog("碧彩", "OpenPrinterInit 返回打印状态：失败" + ret);
                }

            }
            catch (Exception ex)
            {
                Log.WriteLog("碧彩", "OpenPrinterInit ："+ex.ToString());
            }
        }

        public override void ClosePrinter()
        {
            int ret = -1;
            try
            {
                // As in OpenPrinterInit, non-zero codes and exceptions are logged and swallowed.
                ret = BiCai_XC800.Close_Printer(); ;

                if (ret != 0)
                {
                    Log.WriteLog("碧彩", "ClosePrinter 返回打印状态：失败" + ret);
                }

            }
            catch (Exception ex)
            {
                Log.WriteLog("碧彩", "ClosePrinter ：" + ex.ToString());
            }
        }


    }
}
