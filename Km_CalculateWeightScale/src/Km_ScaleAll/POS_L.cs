/*
 * Reads a POS_L pricing scale through PosLSeries.dll, whose ReadWeight, SendZero and SendTare
 * exports do the device work. ScaleInit copies baud rate, data bits and port name into the base
 * fields, but none of them is passed to the library. GetScaleReturnParams calls ReadWeight and
 * decodes a status digit from the 20-character reply. When the reply shows a stable reading, it
 * also takes fixed-position weight and tare fields, and it returns every result as a string in a
 * dictionary. SendZero and SendTare call the library directly, Close only clears the isOpen flag,
 * and each method resets Messages and Returns to "" and 1 before setting Returns to -1 on failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    //命名为：机型编号_厂家名称
    //  对于台衡PC秤其机型代码来源于C#.net提供的串口SDK，没有考虑不同协议。
    // 采用SeriesPort.dll 属实在方法不妥。
    public class POS_L : CalulateWeight
    {
        /// <summary>
        /// 磅标的标识 ：磅的型号选择，目前个数为：台衡-POS_L-计价秤*POS_L
        /// </summary>
        public static string ScaleNameType = "台衡-POS_L-计价秤*POS_L";
        public bool isOpen = false;

        /// <summary>
        /// The imports bind to the library's exports by EntryPoint, using stdcall and ANSI strings.
        /// A missing DLL or export raises an exception on the first call, which each caller below
        /// catches.
        /// </summary>
        [DllImport("PosLSeries.dll", CharSet = CharSet.Ansi, EntryPoint = "SendZero", CallingConvention = CallingConvention.StdCall)]
        public static extern int th_sendzero();

        [DllImport("PosLSeries.dll", CharSet = CharSet.Ansi, EntryPoint = "SendTare", CallingConvention = CallingConvention.StdCall)]
        public static extern int th_sendtare();

        /// <summary>
        /// The runtime marshals ReadWeight's result as an ANSI string, and GetScaleReturnParams
        /// accepts it only when it is exactly 20 characters long.
        /// </summary>
        [DllImport("PosLSeries.dll", CharSet = CharSet.Ansi, EntryPoint = "ReadWeight", CallingConvention = CallingConvention.StdCall)]
        public static extern string th_readweight();
        

        public POS_L()
        {

        }

        /// <summary>
        /// 组件SDK化重构，通过config文件调用秤的配置信息
        /// </summary>
        public new static Dictionary<string, string> defaultArguments()
        {
            // COM1 at 9600 baud with 8 data bits and 1 stop bit, and "OddEven" set to "1".
            Dictionary<string, string> arguments = new Dictionary<string, string>()
            {   { "WeighPort", "COM1" },  {  "BaudRate","9600" },{ "DataLength","8"},{ "StopLength","1"},{"OddEven","1"}  };
            return arguments;
        }

        /// <summary>
        /// 组件SDK化重构，通过config文件调用秤的UI展示信息
        /// </summary>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            #region UI控制层级区域
            // Dictionary.Add throws when a key is already present, so the caller must pass a
            // dictionary that holds none of these keys. This scale shows the weight panel, the
            // button panel and the scale-weight labels, and hides the state, stability, zero, net
            // and tare items and every command entry.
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

            // A null array sets the failure status, but execution then enters the try block, where
            // indexing the array throws and the catch replaces the message with the exception
            // text.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("POS_L的ScaleInit：", "初始参数为空");
                this.Messages = "POS_L的ScaleInit：初始参数为空";
                this.Returns = -1;
            }

            try
            {
                // The array order is baud rate, data bits, port name. Elements 3 and 4 are
                // converted and discarded, but reading them still needs at least five elements; a
                // shorter array, or non-numeric baud or data-bit text, sends control to the catch.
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
                Km_ScaleLog.WriteLog("POS_L", "ScaleInit: " + ex.ToString());
                this.Messages = "POS_L的ScaleInit：" + ex.ToString();
                this.Returns = -1;
                return;
            }

        }
        public override void Close()  //用于通讯线程，主要操作
        {
            this.Messages = "";
            this.Returns = 1;
            Km_ScaleLog.WriteLog("POS_L", "CloseBegin");
            try
            {
                // Closing makes no library call; when the flag is set, it only clears it, logs and
                // sets the success message.
                if (isOpen == true)
                {
                    
                    this.isOpen = false;
                    Km_ScaleLog.WriteLog("POS_L", "Close关闭成功");
                    this.Messages = "POS_L请求关闭端口成功";
                    this.Returns = 1;
                }
            }
            catch (Exception re)
            {
                this.MessageOut += "\n请求关闭端口过程出错。\n错误原因：" + re.Message;
                Km_ScaleLog.WriteLog("POS_L", "请求关闭端口异常" + re.Message);
                this.Messages = "POS_L请求关闭端口异常：" + re.Message;
                this.Returns = -1;
                return;
            }
            Km_ScaleLog.WriteLog("POS_L", "CloseEnd");

        }
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)  //直接调用
        {
            this.Messages = "";
            this.Returns = 1;
            // CurrentWeight starts at the sentinel -1, and the check after the try uses it to tell
            // whether a stable weight was read.
            decimal tempTareWeight = Convert.ToDecimal(0.000);                             //初始化皮重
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
                // A reply of any length other than 20 is ignored and the sentinel weight stays. A
                // null reply throws at the Length check, and the catch logs it.
                strTemp = th_readweight();
                if (strTemp.Length == 20)
                {
                    if (strTemp.ToString() != "" && strTemp != null)
                    {
                        //拆分状态码
                        string tempZt = strTemp.Substring(4, 1);
                        // Padding with "000" before taking the last four binary digits ensures a
                        // one-bit value such as 1 still gives "0001".
                        tempZt = "000" + Convert.ToString(Convert.ToInt32(tempZt), 2);
                        // Takes the last four padded bits; for digit 5, "101" pads to "000101"
                        // and the four kept are "0101".
                        tempZt = tempZt.Substring(tempZt.Length - 4, 4);
                        // Stable is the fourth kept bit and zero is the third; with "0101" zero is
                        // false and stable is true.
                        tempIsStable = tempZt.Substring(3, 1) == "1";
                        tempIsZero = tempZt.Substring(2, 1) == "1";

                        //判断拆分后奇偶
                        //拆骗定义：去皮、滤波、稳定、零点、净重、过载、欠载、超时
                        //电子秤上状态码00000001    -----  0  0  0  0   0   0   0   1   拆分后4346151230404480
                        //电子秤上状态码00110101--去皮  0  0  1  1——0-0  0  0  0  0   拆分后4346151230404480  电子秤重量&&&&&A+00005.6 P+0000.30
                        //电子秤上状态码00000111----皮重  0  0  0  0|   0  0  0  1——1  1  拆分后4346151230404480  电子秤重量&&&&&A+00025.3 P+0000.30
                        //电子秤上状态码00000101--稳定  0  0  0  0   0  "1" 0  1   拆分后4346151230404480  电子秤重量TBA=  12.0G P=  0000.00
                        //电子秤上状态码00001101  稳定  0  0  0  0   0   1   0   1   去皮  0  0  1  1  拆分后4346151230404480
                        //电子秤上状态码00000010--零点  0  0  0  0   0   0  "1" 0   拆分后4346151230404480  电子秤&转第一个点&起始地址
                        //电子秤上状态码00001110  零点  0  0  0  0   0   1   0   1   去皮  0  0  1  1  拆分后4346151230404480
                        //超载01000001      0  1  0  0   0   0  0   1           拆分后4346151230404476  电子秤重量A+-0000.8 P+0000.00 状态码0001--41
                        //电子秤上状态码00100001  超载  0  0  1  0——0-0  0  0  0  1  拆分后4347151230404476
                        //电子秤上状态码00100001  欠载   0  0  1  0-- 拆分后
                        //原状态码解析失误，更正状态码不变，拆分后状态码：超载（0100 0001）和欠载（0010 0001）。
                        //净重00000001--      0   0   0   0——0-0   0  0  0   1   拆分后4346151230404480        电子秤重量&&&&&A+00005.6 P+0000.30
                        //去皮00110101--      0   0   1   1——0-0   0  0  0   0   拆分后4346151230404480        电子秤重量&&&&&A+00005.6 P+0000.30

                        //根据判断条件，最后获取重量
                        if (tempIsStable)
                        {
                            // Weight is the six characters at positions 5 to 10, just after the
                            // status digit at position 4, so "+005.6" there gives 5.6. The weight
                            // is assigned before the tare is parsed, so an exception on the tare
                            // line is logged while the weight that was read stays.
                            CurrentWeight = Convert.ToDecimal(strTemp.Substring(5, 6));

                            tempTareWeight = Convert.ToDecimal(strTemp.Substring(strTemp.IndexOf('P'), 6));
                        }

                        //异常情况分析
                        //拆分状态码00100001  稳定  0  0  1  0——0-0  0  0  0  1  拆分后4347151230404476

                    }
                }
            }

            catch (Exception ex)
            {
                // Any exception while reading or parsing is only logged together with the raw
                // reply; the sentinel check below then turns a missing weight into the error text.
                Km_ScaleLog.WriteLog("POS_L", "GetWeightFromScale的GetWeight方法，电子秤称重：" + strTemp + ex.Message);
            }

            // When no stable weight was read, CurrentWeight is still -1 here. The error text is
            // appended to MessageOut, so repeated failures pile up until a successful read empties
            // it.
            if (CurrentWeight != Convert.ToDecimal(-1.000))
            {
                this.MessageOut = string.Empty;
            }
            else
            {
                strError = "\n请求获取称重商品重量过程出错，请检查串口连接是否正确或电子秤类型选择正确。";
                this.MessageOut += strError;
                this.Messages = "POS_L请求获取称重商品重量过程出错，请检查串口连接是否正确或电子秤类型选择正确。";
                this.Returns = -1;
            }

            // The dictionary always carries these eight keys. IsSuttle, IsOverLoad and IsBelowLoad
            // are never changed in this method and stay "False", and Weight is the sentinel -1
            // when nothing stable was read.
            dictParams.Add("IsStable", tempIsStable.ToString());
            dictParams.Add("IsZero", tempIsZero.ToString());
            dictParams.Add("IsSuttle", tempIsSuttle.ToString());
            dictParams.Add("IsOverLoad", tempIsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", tempIsBelowLoad.ToString());
            dictParams.Add("Weight", CurrentWeight.ToString());
            dictParams.Add("TareWeight", tempTareWeight.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
            // Messages and Returns are reset to success at the end, so a caller learns of a failed
            // read only through Weight -1 and ErrorMessage.
            this.Messages = "";
            this.Returns = 1;

        }
        public override void SendTare(string rbuf)  //去皮
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                // The library's integer result is not checked; only an exception from the call,
                // such as a missing DLL or export, sets Returns to -1. rbuf is not used here.
                th_sendtare();
                this.Messages = "";
                this.Returns = 1;
            }
            catch (Exception exception2)
            {
                this.Messages = "POS_L去皮异常:" + exception2.Message.ToString();
                this.Returns = -1;
            }
        }

        public override void SendZero()  //去零
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                // As in SendTare, the result of the library's SendZero is discarded, and only an
                // exception marks failure.
                th_sendzero();
                this.Messages = "";
                this.Returns = 1;
            }
            catch (Exception exception2)
            {
                this.Messages = "POS_L清零异常:" + exception2.Message.ToString();
                this.Returns = -1;
            }
        }
    }
}
