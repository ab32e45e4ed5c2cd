/*
 * Reads an i_PS pricing scale through dlltest.dll, whose openport, closeport, setzero, settare,
 * setdigittare and read_standard_C exports do the device work. Open calls openport with no
 * arguments, so the port name and baud rate that ScaleInit stores appear only in log and status
 * messages. GetScaleReturnParams reads integer weight and tare through ref parameters, with -1
 * meaning nothing was written, and returns every result as a string in a dictionary. SendZero,
 * SendTare and SendPreTare forward to the library, and Close calls closeport only while isOpen is
 * set; each method resets Messages and Returns first and sets Returns to -1 on failure.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    //命名为：机型编号_秤厂家名称
    //i_PS是石田品牌合肥工厂生产的一款计价秤，其串口通讯参数和ACS_X3秤完全一致，测试ACS_X3的电子秤时，可以用该电子秤替代以便于节省资源
    // 对于该电子秤的命名方式为：
    //       机型代码_厂家名称.cs
    public class i_PS : CalulateWeight
    {
        /// <summary>
        /// 磅标的标识 ：磅的型号选择，目前个数为：石田-i_PS-计价秤*i_PS
        /// </summary>
        public static string ScaleNameType = "石田-i_PS-计价秤*i_PS";
        /// <summary>
        /// Set by this class's Open from the result of openport and cleared by Close; it is not
        /// read back from the library later.
        /// </summary>
        public bool isOpen = false;

        /// <summary>
        /// The bindings use stdcall and ANSI strings, matched by EntryPoint. A missing DLL or
        /// export throws on the first call, and the calling method catches it.
        /// </summary>
        [DllImport("dlltest.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "openport")]
        public static extern int st_openport();

        [DllImport("dlltest.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "closeport")]
        public static extern void st_closeport();

        [DllImport("dlltest.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "setzero")]
        public static extern int st_setzero();

        [DllImport("dlltest.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "settare")]
        public static extern int st_settare();

        [DllImport("dlltest.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "setdigittare")]
        public static extern int st_setdigittare(int digitare);

        /// <summary>
        /// Both arguments are passed by reference, so the library writes weight and tare straight
        /// into the caller's variables; this class does not use the int result.
        /// </summary>
        [DllImport("dlltest.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "read_standard_C")]
        public static extern int st_read_standard_C(ref int Pweight, ref int Ptare);

        public i_PS()
        {

        }

        /// <summary>
        /// 组件SDK化重构，通过config文件调用秤的配置信息
        /// </summary>
        public new static Dictionary<string, string> defaultArguments()
        {
            // COM1 at 9600 baud with 8 data bits and 1 stop bit, with "OddEven" set to "0".
            Dictionary<string, string> arguments = new Dictionary<string, string>()
            {   { "WeighPort", "COM1" },  {  "BaudRate","9600" },{ "DataLength","8"},{ "StopLength","1"},{"OddEven","0"}  };
            return arguments;
        }

        /// <summary>
        /// 组件SDK化重构，通过config文件调用秤的UI展示信息
        /// </summary>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {      
            #region UI控制层级区域
            // Dictionary.Add rejects duplicate keys with an exception, so the caller must pass a
            // dictionary that has none of these keys yet. Only the weight and button panels and
            // the scale-weight labels are set to "true".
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

            // This branch records the failure but falls through, so the indexing in the try then
            // throws and the catch replaces the message with the exception text.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("i_PS的ScaleInit：", "初始参数为空");
                this.Messages = "i_PS的ScaleInit：初始参数为空";
                this.Returns = -1;
            }

            try
            {
                // Entries are read in the order baud rate, data bits, port name. Entries 3 and 4
                // are converted and discarded but must exist, so an array shorter than five goes
                // to the catch.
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
                Km_ScaleLog.WriteLog("i_PS", "ScaleInit: " + ex.ToString());
                this.Messages = "i_PS的ScaleInit：" + ex.ToString();
                this.Returns = -1;
                return;
            }

        }
        public override void Open()
        {
            this.Messages = "";
            this.Returns = 1;
            //获取称重数据
            try
            {
                // When isOpen is already true, nothing is done and the status keeps its reset
                // success values.
                if (this.isOpen == false)
                {
                    // The library's openport reports success as 1; any other value leaves isOpen
                    // false and takes the failure branch below.
                    this.isOpen = st_openport() == 1;
                    // The log names PortName and BaudRate even though openport was called without
                    // them.
                    Km_ScaleLog.WriteLog("i_PS", "请求打开端口状态：" + PortName + this.BaudRate);
                    if (this.isOpen == false)
                    {
                        this.Messages = "i_PS请求打开端口失败：" + PortName + this.BaudRate;
                        this.Returns = -1;
                        return;
                    }
                    else
                    {
                        this.Messages = "i_PS请求打开端口成功：" + PortName + this.BaudRate;
                        this.Returns = 1;
                        return;

                    }
                }
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("i_PS", "请求打开端口状态异常：" + this.isOpen.ToString() + ex.Message);
                this.Messages = "i_PS请求打开端口状态异常：" + this.isOpen.ToString() + ex.Message;
                this.Returns = -1;
                return;
            }
        }
        public override void Close()  //用于通讯线程，主要操作
        {
            this.Messages = "";
            this.Returns = 1;
            Km_ScaleLog.WriteLog("i_PS", "CloseBegin");
            try
            {
                // closeport is called only after Open recorded success, and the flag is cleared
                // after the call, so an exception from closeport leaves isOpen true.
                if (isOpen == true)
                {
                    st_closeport();
                    this.isOpen = false;
                    Km_ScaleLog.WriteLog("i_PS", "Close关闭成功");
                    this.Messages = "i_PS请求关闭端口成功";
                    this.Returns = 1;
                }
            }
            catch (Exception re)
            {
                this.MessageOut += "\n请求关闭端口过程出错。\n错误原因：" + re.Message;
                Km_ScaleLog.WriteLog("i_PS", "请求关闭端口异常" + re.Message);
                this.Messages = "i_PS请求关闭端口异常：" + re.Message;
                this.Returns = -1;
                return;
            }
            Km_ScaleLog.WriteLog("i_PS", "CloseEnd");

        }
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)  //直接调用
        {
            this.Messages = "";
            this.Returns = 1;
            decimal tempTareWeight = Convert.ToDecimal(0.000);                             //初始化皮重
            decimal CurrentWeight = Convert.ToDecimal(-1.000);                             //初始化秤重
            // Both values start at -1 so that an unwritten result can be detected after the call;
            // a library value of exactly -1 looks the same as no reading.
            int Pweight = -1;                        //电子秤称重变量初始化
            int Ptare = -1;                           //电子秤皮重变量初始化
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
                //从电子秤取重
                st_read_standard_C(ref Pweight, ref Ptare); //ref 不能掉
                // This branch runs only when the native call wrote a weight over the -1 sentinel,
                // and then stability is reported true.
                if (Pweight != -1)
                {
                    // The integers are converted without scaling, so a library weight of 1250 is
                    // returned as 1250.
                    CurrentWeight = Convert.ToDecimal(Pweight);
                    tempTareWeight = Convert.ToDecimal(Ptare);
                    tempIsStable = true;

                }
            }

            catch (Exception ex)
            {
                // strTemp is never assigned in this method, so the log carries only the exception
                // message.
                Km_ScaleLog.WriteLog("i_PS", "GetWeightFromScale的GetWeight方法，电子秤称重：" + strTemp + ex.Message);
            }

            // When the weight is still -1, the error text is appended to MessageOut, so failures
            // pile up until a successful read clears it.
            if (CurrentWeight != Convert.ToDecimal(-1.000))
            {
                this.MessageOut = string.Empty;
            }
            else
            {
                strError = "\n请求获取称重商品重量过程出错，请检查串口连接是否正确或电子秤类型选择正确。";
                this.MessageOut += strError;
                this.Messages = "i_PS请求获取称重商品重量过程出错，请检查串口连接是否正确或电子秤类型选择正确。";
                this.Returns = -1;
            }

            // The eight keys are always present; zero, net, overload and underload stay "False"
            // because this method never changes them.
            dictParams.Add("IsStable", tempIsStable.ToString());
            dictParams.Add("IsZero", tempIsZero.ToString());
            dictParams.Add("IsSuttle", tempIsSuttle.ToString());
            dictParams.Add("IsOverLoad", tempIsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", tempIsBelowLoad.ToString());
            dictParams.Add("Weight", CurrentWeight.ToString());
            dictParams.Add("TareWeight", tempTareWeight.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
            // Messages and Returns end at success whatever happened above, so callers detect a
            // failed read through Weight -1 and ErrorMessage.
            this.Messages = "";
            this.Returns = 1;

        }
        public override void SendTare(string rbuf)  //去皮
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                // settare's integer result is discarded and rbuf is unused; only an exception from
                // the call marks failure.
                st_settare();
                this.Messages = "";
                this.Returns = 1;
            }
            catch (Exception exception2)
            {
                this.Messages = "i_PS去皮异常:" + exception2.Message.ToString();
                this.Returns = -1;
            }
        }
        public override void SendPreTare(string rbuf)  //去皮
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                // rbuf must be integer text: "1500" sends 1500, a null string converts to 0, and
                // "1.5" throws FormatException, which the catch turns into Returns -1.
                st_setdigittare(Convert.ToInt32(rbuf));
                this.Messages = "";
                this.Returns = 1;
            }
            catch (Exception exception2)
            {
                this.Messages = "ACS_S210去皮异常:" + exception2.Message.ToString();
                this.Returns = -1;
            }
        }

        public override void SendZero()  //去零
        {
            this.Messages = "";
            this.Returns = 1;
            try
            {
                // setzero's integer result is discarded, and only an exception from the call sets
                // Returns to -1.
                st_setzero();
                this.Messages = "";
                this.Returns = 1;
            }
            catch (Exception exception2)
            {
                this.Messages = "i_PS清零异常:" + exception2.Message.ToString();
                this.Returns = -1;
            }
        }
    }

}
