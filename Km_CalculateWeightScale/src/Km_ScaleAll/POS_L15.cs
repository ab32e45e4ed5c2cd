/*
 * Reads a POS_L15 scale through the exports of LabelPSeries.dll. ScaleInit stores baud rate, data
 * bits and port name. Open turns the port name into a number, passes it with the baud rate to
 * sendPort and then selects mode 1 with SetTheModel, stopping at the first call that returns 0.
 * GetScaleReturnParams looks for "ST", "UL" and "OL" markers in ReadWeight's text and, when the
 * reading is stable, parses the number after the colon, returning every result as a string in a
 * dictionary. SendZero and SendTare call the library directly, and each method resets Messages and
 * Returns first and sets Returns to -1 on failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    //命名为：机型编号_厂家名称
    //台衡PC秤系列：PC-LDTK-15KG  PC-LTK-3KG  PC-LDT-15KG PC-LD-15KG  PC-LT-3KG  PC-LTK-3KG  
    //机型代码：对于台衡PC秤其机型代码来源于C#.net提供的串口SDK，没有考虑不同协议。
    //组件：LabelPSeries.dll
    public class POS_L15 : CalulateWeight
    {
        /// <summary>
        ///  磅标的标识 ：磅的型号选择，目前个数为：台衡-POS_L15-计价秤*POS_L15
        /// </summary>
        public static string ScaleNameType = "台衡-POS_L15-计价秤*POS_L15";
        /// <summary>
        /// Help text for the user about the default port and the receipt printer; nothing in this
        /// class reads it.
        /// </summary>
        public static string ScaleTip =
@"1、端口默认为COM1，可根据情况自行选择
2、 打印小票请选择打印机“ACS-S210[台衡PC秤自带打印机]”
3、 打印机默认端口USB
注意：打印使用指令打印，可根据情况自行选择";
        public bool isOpen = false;

        /// <summary>
        /// Each import binds to an export by EntryPoint, using stdcall and ANSI strings. If the DLL
        /// or an export cannot be found, the first call throws, and every caller here catches that.
        /// </summary>
        [DllImport("LabelPSeries.dll", CharSet = CharSet.Ansi, EntryPoint = "SendZero", CallingConvention = CallingConvention.StdCall)]
        public static extern int th_sendzero_15();

        [DllImport("LabelPSeries.dll", CharSet = CharSet.Ansi, EntryPoint = "SendTare", CallingConvention = CallingConvention.StdCall)]
        public static extern int th_sendtare_15();

        [DllImport("LabelPSeries.dll", CharSet = CharSet.Ansi, EntryPoint = "ReadWeight", CallingConvention = CallingConvention.StdCall)]
        public static extern string th_readweight_15();

        [DllImport("LabelPSeries.dll", CharSet = CharSet.Ansi, EntryPoint = "sendPort", CallingConvention = CallingConvention.StdCall)]
        public static extern long th_sendPort_15(long mPort, long mBuadrate);

        [DllImport("LabelPSeries.dll", CharSet = CharSet.Ansi, EntryPoint = "SetTheModel", CallingConvention = CallingConvention.StdCall)]
        public static extern long th_SetTheModel_15(long model);

        public POS_L15()
        {

        }

        /// <summary>
        /// 组件SDK化重构，调用秤的初始化参数信息
        /// </summary>
        /// <returns></returns>
        public new static Dictionary<string, string> defaultArguments()
        {
            // COM1 at 9600 baud with 8 data bits and 1 stop bit, and "OddEven" set to "1".
            Dictionary<string, string> arguments = new Dictionary<string, string>()
            {   { "WeighPort", "COM1" },  {  "BaudRate","9600" },{ "DataLength","8"},{ "StopLength","1"},{"OddEven","1"}  };
            return arguments;
        }

        /// <summary>
        /// 组件SDK化重构，调用秤的UI展示信息
        /// </summary>
        /// <param name="ControlParams"></param>
        /// <returns></returns>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            #region UI控制层级区域
            // Each key is added with Dictionary.Add, which throws on a key that is already
            // present, so the caller must pass a dictionary without these keys. Only the weight
            // and button panels and the scale-weight labels are marked visible.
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
            ControlParams.Add("SendZero", "false");
            ControlParams.Add("SendTare", "false");
            ControlParams.Add("CleanTare", "false");
            #endregion
            #region 扩展区域
            ControlParams.Add("Interval", "300");
            #endregion
        }


        public override void ScaleInit(string[] comParams)  //用于通讯线程，主要进行此项操作
        {
            this.Messages = "";
            this.Returns = 1;

            // A null array records the failure but does not return, so the indexing in the try
            // throws and the catch overwrites the message with the exception text.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("POS_L15的ScaleInit：", "初始参数为空");
                this.Messages = "POS_L15的ScaleInit：初始参数为空";
                this.Returns = -1;
            }

            try
            {
                // The array is read as baud rate, data bits, port name. Elements 3 and 4 are
                // touched only to convert and discard, but an array shorter than five, or
                // non-numeric first or second entries, ends in the catch.
                this.BaudRate = Convert.ToInt32(comParams[0].ToString());    //改
                this.DataBits = Convert.ToInt32(comParams[1].ToString());                          //改
                this.PortName = Convert.ToString(comParams[2].ToString());        //改
                Convert.ToString(comParams[3].ToString());
                Convert.ToString(comParams[4].ToString());
                this.Messages = "";
                this.Returns = 1;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("POS_L15", "ScaleInit: " + ex.ToString());
                this.Messages = "POS_L15的ScaleInit：" + ex.ToString();
                this.Returns = -1;
                return;
            }

        }
        public override void Open()  //用于通讯线程，主要操作
        {
            this.Messages = "";
            this.Returns = 1;
            //获取称重数据
            try
            {
                // Open does not set isOpen on success, so every call runs the sendPort and
                // SetTheModel steps again.
                if (this.isOpen == false)
                {
                    // Defaults to port 1 when the name has no "COM" prefix in any letter case.
                    int port = 1;
                    long result = 0;
                    if (PortName.ToUpper().IndexOf("COM") >= 0)
                    {
                        // All digits after "COM" are read, so "COM12" becomes port 12; "COM"
                        // alone throws and is caught.
                        port = Convert.ToInt32(PortName.Substring(3));
                    }
                    // The int port number and baud rate are widened to long for the library; a
                    // port name "com3" passes 3 and 9600.
                    result = th_sendPort_15(port, this.BaudRate);
                    Km_ScaleLog.WriteLog("POS_L15", "请求打开端口状态：" + PortName + this.BaudRate);
                    // A result of 0 means the connect failed, and Open stops here without setting
                    // the mode.
                    if (result == 0)
                    {
                        this.Messages = "POS_L15请求打开端口失败：" + PortName + this.BaudRate;
                        this.Returns = -1;
                        return;
                    }
                    else
                    {
                        // This success text lasts only until the mode step below overwrites
                        // Messages.
                        this.Messages = "POS_L15请求打开端口成功：" + PortName + this.BaudRate;
                        this.Returns = 1;

                    }
                    // Mode 1 is requested after a successful port call, and its result decides
                    // the final Returns.
                    result = th_SetTheModel_15(1);
                    Km_ScaleLog.WriteLog("POS_L15", "请求设置称重模式状态：" + result);
                    if (result == 0)
                    {
                        this.Messages = "POS_L15请求设置称重模式失败：" + result;
                        this.Returns = -1;
                        return;
                    }
                    else
                    {
                        this.Messages = "POS_L15请求设置称重模式口成功：" + result;
                        this.Returns = 1;

                    }
                }
            }
            catch (Exception ex)
            {
                // A port name whose text after "COM" is not a number, or a library that fails to
                // load, ends up here, and the message includes the isOpen value.
                Km_ScaleLog.WriteLog("POS_L15", "请求打开端口状态异常：" + this.isOpen.ToString() + ex.Message);
                this.Messages = "POS_L15请求打开端口状态异常：" + this.isOpen.ToString() + ex.Message;
                this.Returns = -1;
                return;
            }
        }
        public override void Close()  //用于通讯线程，主要操作
        {
            this.Messages = "";
            this.Returns = 1;
            Km_ScaleLog.WriteLog("POS_L15", "CloseBegin");
            try
            {
                // Close calls nothing in the library; when the flag is set, it only clears it and
                // logs.
                if (isOpen == true)
                {
                    this.isOpen = false;
                    Km_ScaleLog.WriteLog("POS_L15", "Close关闭成功");
                    this.Messages = "POS_L15请求关闭端口成功";
                    this.Returns = 1;
                }
            }
            catch (Exception re)
            {
                this.MessageOut += "\n请求关闭端口过程出错。\n错误原因：" + re.Message;
                Km_ScaleLog.WriteLog("POS_L15", "请求关闭端口异常" + re.Message);
                this.Messages = "POS_L15请求关闭端口异常：" + re.Message;
                this.Returns = -1;
                return;
            }
            Km_ScaleLog.WriteLog("POS_L15", "CloseEnd");

        }
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)  //直接调用
        {
            this.Messages = "";
            this.Returns = 1;
            decimal tempTareWeight = Convert.ToDecimal(0.000);                             //初始化皮重
            // -1 is the sentinel that the check after the try uses to tell that no stable weight
            // was parsed.
            decimal CurrentWeight = Convert.ToDecimal(-1.000);                             //初始化秤重
            bool tempIsStable = false;                                                     //是否稳定初始化
            bool tempIsZero = false;                                                       //是否为零初始化
            bool tempIsSuttle = false;                                                     //是否为净重初始化
            bool tempIsOverLoad = false;                                                   //是否超载初始化
            bool tempIsBelowLoad = false;                                                  //是否低载初始化
            string strTemp = string.Empty;                                                 //电子秤称重
            string strError = string.Empty;                                                //失败文字缓存

            dictParams = new Dictionary<string, string>();
            try
            {
                strTemp = th_readweight_15();
                // An empty reply skips all parsing, so the flags stay false and the weight stays
                // at the sentinel.
                if (strTemp.ToString() != "" && strTemp != null)
                {
                    //拆分状态码
                    tempIsStable = strTemp.Contains("ST");
                    // Underload and overload, like stability above, are substrings found anywhere
                    // in the reply. Zero is never derived from the reply and stays false.
                    tempIsBelowLoad = strTemp.Contains("UL");
                    tempIsOverLoad = strTemp.Contains("OL");

                    //根据判断条件，最后获取重量
                    if (tempIsStable)
                    {
                        // The weight is the text after the first ':' without the reply's last two
                        // characters. For "ST:0.500kg" (10 characters, colon at 2), the first cut
                        // gives "ST:0.500" and Substring(3, 5) gives "0.500", which is 0.500.
                        // Without a ':', IndexOf gives -1, parsing starts at position 0 with the
                        // markers included, and the conversion throws.
                        CurrentWeight = Convert.ToDecimal(strTemp.Substring(0, strTemp.Length - 2).Substring(strTemp.IndexOf(":") + 1, strTemp.Length - 3 - strTemp.IndexOf(":")));
                    }
                }
            }

            catch (Exception ex)
            {
                // Read and parse exceptions are only logged with the raw reply, and the weight
                // stays at -1.
                Km_ScaleLog.WriteLog("POS_L15", "GetWeightFromScale的GetWeight方法，电子秤称重：" + strTemp + ex.Message);
            }

            // When the weight is still -1, the error text is appended to MessageOut, so messages
            // pile up across failed reads until a successful read clears it.
            if (CurrentWeight != Convert.ToDecimal(-1.000))
            {
                this.MessageOut = string.Empty;
            }
            else
            {
                strError = "\n请求获取称重商品重量过程出错，请检查串口连接是否正确或电子秤类型选择正确。";
                this.MessageOut += strError;
                this.Messages = "POS_L15请求获取称重商品重量过程出错，请检查串口连接是否正确或电子秤类型选择正确。";
                this.Returns = -1;
            }

            // The same eight keys are always returned; IsZero, IsSuttle and TareWeight keep their
            // starting values in this class.
            dictParams.Add("IsStable", tempIsStable.ToString());
            dictParams.Add("IsZero", tempIsZero.ToString());
            dictParams.Add("IsSuttle", tempIsSuttle.ToString());
            dictParams.Add("IsOverLoad", tempIsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", tempIsBelowLoad.ToString());
            dictParams.Add("Weight", CurrentWeight.ToString());
            dictParams.Add("TareWeight", tempTareWeight.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
            // The final reset to success means a failed read shows only through Weight -1 and
            // ErrorMessage, not through Returns.
            this.Messages = "";
            this.Returns = 1;

        }
        public override void SendTare(string rbuf)  //去皮
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                // The library's return value is ignored; only an exception from the call marks
                // failure. rbuf is not used.
                th_sendtare_15();
                this.Messages = "";
                this.Returns = 1;
            }
            catch (Exception exception2)
            {
                this.Messages = "POS_L15去皮异常:" + exception2.Message.ToString();
                this.Returns = -1;
            }
        }

        public override void SendZero()  //去零
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                // As with tare, only an exception from the library's SendZero sets Returns to -1;
                // its integer result is discarded.
                th_sendzero_15();
                this.Messages = "";
                this.Returns = 1;
            }
            catch (Exception exception2)
            {
                this.Messages = "POS_L15清零异常:" + exception2.Message.ToString();
                this.Returns = -1;
            }
        }
    }
}
