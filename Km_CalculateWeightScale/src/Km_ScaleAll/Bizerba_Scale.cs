/*
 * Drives a scale with a built-in printer through BizScaleDLL.dll by platform invoke, passing
 * device number 1 on every call. Open initialises the scale and records success in the inherited
 * IsOpened field, which Close and GetScaleReturnParams consult. GetScaleReturnParams reads state,
 * weight and tare in one native call. It maps the state code onto the inherited weight and flag
 * fields and leaves building the result dictionary to the base class. Print walks the ele elements
 * of an XML layout file and sends each one to the printer as text or an image. OpenPrinterInit and
 * ClosePrinter initialise and release the printer separately from the scale.
 */
using OposScale_CCO;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    /// <summary>
    /// 碧彩PC秤RIK系列
    /// </summary>
    public class Bizerba_Scale : CalulateWeight
    {
        /// <summary>
        /// 碧彩PC秤RIK系列
        /// </summary>
        public static string ScaleNameType = "碧彩PC秤RIK系列*Bizerba_Scale";

        public static string ScaleTip = @"1、选择秤即可
        2、其他设置无要求
        注意：打印使用指令打印，可根据情况自行选择";

        /// <summary>
        /// Where callers check the int these imports return, only 0 counts as success.
        /// GetStateWeightTare delivers state, weight and tare through its ref parameters.
        /// </summary>
        [DllImport("BizScaleDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "InitScale")]
        public static extern int InitScale(int devno);

        [DllImport("BizScaleDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CloseScale")]
        public static extern int CloseScale(int devno);

        [DllImport("BizScaleDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "GetStateWeightTare")]
        public static extern int GetStateWeightTare(int devno, ref int state, ref double weight, ref double tare);

        [DllImport("BizScaleDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "Zero")]
        public static extern int Zero(int devno);

        [DllImport("BizScaleDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "Tare")]
        public static extern int Tare(int devno);

        [DllImport("BizScaleDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "InitPrinter")]
        public static extern int InitPrinter(int devno);

        /// <summary>
        /// The C# name differs from the export; EntryPoint binds it to the native ClosePrinter.
        /// </summary>
        [DllImport("BizScaleDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "ClosePrinter")]
        public static extern int Close_Printer(int devno);

        [DllImport("BizScaleDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "PrintText")]
        public static extern int PrintText(int devno, string str, int FontSize, int fonttype, int fontstyle);

        [DllImport("BizScaleDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "PrintImage")]
        public static extern int PrintImage(int devno, string filePath);

        public override void Open()
        {
            Messages = "";
            Returns = 1;
            try
            {
                Km_ScaleLog.WriteLog("Open()", "");
                // InitScale runs only when the scale is not already open, and IsOpened becomes
                // true only on a 0 result, so a failed Open can simply be called again.
                if (!IsOpened)
                {
                    int iret = InitScale(1);
                    IsOpened = (iret == 0);
                }


                if (!IsOpened)
                {
                    Messages = "BizScale打开端口失败！";
                    Returns = -1;
                }
                else
                {
                    Messages = "";
                    Returns = 1;
                }
                Km_ScaleLog.WriteLog("Open() END", "");
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("BizScale", "请求打开端口过程出错。错误原因：" + ex.Message);
                Messages = "BizScale请求打开端口过程出错。错误原因：" + ex.Message;
                Returns = -1;
            }
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public override void Close()
        {
            Messages = "";
            Returns = 1;
            try
            {
                if (IsOpened)
                {
                    // IsOpened is cleared whatever CloseScale returns, so the next Open calls
                    // InitScale again.
                    CloseScale(1);
                    IsOpened = false;
                    Messages = "";
                    Returns = 1;
                }
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("BizScale", "请求关闭端口过程出错。错误原因：" + ex.Message);
                Messages = "BizScale请求关闭端口过程出错。错误原因：" + ex.Message;
                Returns = -1;
            }
        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            Messages = "";
            Returns = 1;
            try
            {
                double w = 0;
                double t = 0;
                int i = 0; ;
                int iret = 0;
                // Until Open has succeeded, every read calls InitScale first. Its result is only
                // logged, and IsOpened is left unchanged.
                if (!IsOpened)
                {
                    Km_ScaleLog.WriteLog("设备未初始化，将重新初始化", "");
                    iret = InitScale(1);
                    Km_ScaleLog.WriteLog("初始化结果：" + iret.ToString(), "");
                }
                iret = GetStateWeightTare(1, ref i, ref w, ref t);
                // All outputs are reset before the result is checked. A non-zero
                // GetStateWeightTare result therefore yields weight 0 with every flag false, not
                // the previous reading's values.
                WeightOut = 0;
                IsZero = false;
                IsStable = false;
                IsBelowLoad = false;
                IsOverLoad = false;
                // State codes map one to one: 2 sets IsBelowLoad, 3 sets IsZero, 5 sets
                // IsOverLoad, and 4 is the only code that leaves IsStable false. For example,
                // state 3 with weight 0.0 gives WeightOut 0 with IsZero and IsStable both true.
                if (iret == 0)
                {
                    WeightOut = Convert.ToDecimal(w);
                    IsStable = (i == 4 ? false : true);
                    IsZero = (i == 3 ? true : false);
                    IsBelowLoad = (i == 2 ? true : false);
                    IsOverLoad = (i == 5 ? true : false);
                }
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("BizScale", "取重错误。错误原因：\n错误原因：" + ex.Message);
                Messages = "BizScale取重错误。错误原因：" + ex.Message;
                Returns = -1;
            }

            // The base call comes after the catch, so it is reached even when reading failed. The
            // fields set above are this override's only input to it.
            base.GetScaleReturnParams(out dictParams);
            Messages = "";
            Returns = 1;
        }

        public override void SendZero()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // Only a 0 result counts as success here and in SendTare.
                if (Zero(1) == 0)
                {
                    Messages = "";
                    Returns = 1;
                }
                else
                {
                    Messages = "置零失败！";
                    Returns = -1;
                }
            }
            catch (Exception ex)
            {
                Messages = "BizScale清零失败:" + ex.Message.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// 去皮
        /// </summary>
        /// <param name="str"></param>
        public override void SendTare(string str)
        {
            Messages = "";
            Returns = 1;
            try
            {
                if (Tare(1) == 0)
                {
                    Messages = "";
                    Returns = 1;
                }
                else
                {
                    Messages = "去皮失败！";
                    Returns = 1;
                }
            }
            catch (Exception ex)
            {
                Messages = "BizScale去皮失败:" + ex.Message.ToString();
                Returns = -1;
            }
        }

        #region 可指令打印
        /// <summary>
        /// Print has no try/catch, unlike the other public methods. A missing printParams key, a
        /// non-integer charWidth or panelWidth, or an unloadable file throws to the caller.
        /// </summary>
        public override void Print(Dictionary<string, string> printParams)
        {
            int charWidth = int.Parse(printParams["charWidth"].ToString());
            int panelWidth = int.Parse(printParams["panelWidth"].ToString());
            string xmlFile = printParams["PrintXmlName"].ToString();
            XmlDocument xml = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities referenced by the
            // file.
            xml.XmlResolver = null;

            xml.Load(xmlFile);  //读取xml文件  

            // Only elements named ele are printed, in document order, and each one's row attribute
            // picks how it is printed.
            var elements = xml.DocumentElement.GetElementsByTagName("ele");
            foreach (XmlNode node in elements)  //查找xml中ele节点 
            {
                string row = (node as XmlElement).GetAttribute("row");
                string name = (node as XmlElement).InnerText;
                // Row "QRCodeFile" prints the element text as an image path, and only if that text
                // is not blank. Row "br" prints charWidth spaces as an empty line, for example 32
                // spaces when charWidth is 32. Any other row value prints the text itself.
                // GetAttribute returns an empty string when the attribute is absent, so those
                // elements fall to the last case.
                if (row == "QRCodeFile")
                {
                    string QRCodeFile = (node as XmlElement).InnerText;
                    if (!string.IsNullOrWhiteSpace(QRCodeFile))
                    {
                        PrintImage(1, QRCodeFile);
                    }
                }
                else
                {
                    if (row == "br")
                    {
                        PrintText(1, (new string(' ', charWidth)), 37, 0, 0);
                    }
                    else
                    {
                        PrintText(1, name, 37, 0, 0);
                    }
                }


            }

        }
        #endregion

        /// <summary>
        /// 碧彩秤初始化打印机
        /// </summary>
        public override void OpenPrinterInit()
        {
            Messages = "";
            Returns = 1;
            int ret = -1;
            try
            {
                //初始化打印设备
                ret = InitPrinter(1);

                // A failure is logged and reported to the caller through Messages and Returns.
                if (ret != 0)
                {
                    Km_ScaleLog.WriteLog("BizScale", "OpenPrinterInit 返回打印状态：失败" + ret);
                    Messages = "BizScaleOpenPrinterInit 返回打印状态：失败" + ret;
                    Returns = -1;
                }
                else
                {
                    Messages = "";
                    Returns = 1;
                }
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("BizScale", "OpenPrinterInit ：" + ex.ToString());
                Messages = "BizScaleOpenPrinterInit:" + ex.Message.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// 碧彩释放通讯打印机
        /// </summary>
        public override void ClosePrinter()
        {
            Messages = "";
            Returns = 1;
            int ret = -1;
            try
            {
                //释放连接的打印机 
                ret = Close_Printer(1);
                // A non-zero result is logged, but Returns ends as 1.
                if (ret != 0)
                {
                    Km_ScaleLog.WriteLog("BizScale", "ClosePrinter 返回打印状态：失败" + ret);
                    Messages = "BizScaleClosePrinter返回打印状态：失败" + ret;
                    Returns = -1;
                }
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("BizScale", "ClosePrinter ：" + ex.ToString());
                Messages = "BizScaleClosePrinter ：" + ex.Message.ToString();
                Returns = -1;
            }
        }
    }
}
