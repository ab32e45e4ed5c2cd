/*
 * Controls a price-computing scale through native functions in PS1DLL.dll rather than a .NET
 * serial port. ScaleInit records the port name and baud rate. Open creates the native
 * communication object and opens the port with those values. Close closes the port and then
 * destroys that object, and the isOpen field stops Open and Close from repeating those steps.
 * GetScaleReturnParams parses a text weight that carries a "KG" unit, while SendTare and SendZero
 * forward to the scale's own tare and zero commands.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    public class Aclas_PS1 : CalulateWeight
    {

        public static string ScaleNameType = "顶尖-ACLAS-PS1-计价秤*Aclas_PS1";

        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、其他设置无要求\r\n注意：打印使用指令打印，可根据情况自行选择";
        
        #region 构造Form动态参数字典
        //构造Form动态界面参数字典
        public static Dictionary<string, string> defaultArguments()
        {
            // Only the port name and baud rate reach openport. ScaleInit keeps the data bits but
            // passes them nowhere in this class, and it does not store the stop bits or parity
            // values.
            Dictionary<string, string> arguments = new Dictionary<string, string>();
            //端口
            arguments.Add("WeighPort", "COM1");
            //波特
            arguments.Add("BaudRate", "9600");
            //数据位
            arguments.Add("DataLength", "7");
            //停止位
            arguments.Add("StopLength", "0");
            //校验位
            arguments.Add("OddEven", "0");
            return arguments;
        }
        #endregion

        #region DLL引用
        /// <summary>
        /// These declarations use default P/Invoke marshalling: strings are passed as ANSI text,
        /// and a bool return is read as a four-byte Windows BOOL.
        /// </summary>
        [DllImport("PS1DLL.dll")]
        public static extern void CreateComm();

        [DllImport("PS1DLL.dll")]
        public static extern void destoryComm();

        [DllImport("PS1DLL.dll")]
        public static extern void closeport();

        [DllImport("PS1DLL.dll")]
        public static extern bool openport(string iCom, int iBaud);
        
        [DllImport("PS1DLL.dll")]
        public static extern string GetWeight();

        [DllImport("PS1DLL.dll")]
        public static extern string GetAllValue();

        [DllImport("PS1DLL.dll")]
        public static extern bool Peelskin();

        [DllImport("PS1DLL.dll")]
        public static extern bool ClearZero();

        [DllImport("PS1DLL.dll")]
        public static extern bool SendPrice(double price);

        [DllImport("PS1DLL.dll")]
        public static extern string GetKeyAndWeight();

        [DllImport("PS1DLL.dll")]
        public static extern string GetTotalValue();

        [DllImport("PS1DLL.dll")]
        public static extern bool DownLoadPlu(string fileName);

        [DllImport("PS1DLL.dll")]
        public static extern bool UpLoadPlu(string fileName);
        #endregion

        #region 成员申明
		/// <summary>
		/// Records whether openport succeeded. It is separate from the inherited IsOpened, which
		/// this class does not update.
		/// </summary>
		public bool isOpen = false;
        #endregion

        #region 重载内容

        public Aclas_PS1()
        {}
        

        //显示UI控件显示内容
        /*
         * true  ：可用；
         * false ：禁用；
         * Text  ：内容 
         * Interval ：循环读数时间（毫秒）
         */
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Keys are added with Add, so the caller's dictionary must not already hold them. The
            // state panel and all flag labels are disabled, which matches GetScaleReturnParams: it
            // never sets the zero, net or overload flags. The button panel is shown, but every
            // button in it is disabled.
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
            ControlParams.Add("Interval", "300");
        }



        //电子秤初始化
        /*
         comParams[0]：波特率
         comParams[1]：数据位
         comParams[2]：端口
         comParams[3]：停止位
         comParams[4]：校验位
        */
        public override void ScaleInit(string[] comParams)
        {
            Messages = "";
            Returns = 1;
            // A null array still goes on into the try block. Indexing it there throws, so the
            // catch logs the error and Returns ends as -1.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("Aclas_PS1的ScaleInit：", "初始参数为空", null);
                Messages = "Aclas_PS1的ScaleInit：初始参数为空";
                Returns = -1;
            }
            
            try
            {
				BaudRate = System.Convert.ToInt32(comParams[0].ToString());
                DataBits = System.Convert.ToInt32(comParams[1].ToString());
                PortName = System.Convert.ToString(comParams[2].ToString());
                // These converted values are discarded. Still, indexing [3] and [4] means that an
                // array with fewer than five entries throws into the catch and sets Returns to -1.
                System.Convert.ToString(comParams[3].ToString());
                System.Convert.ToString(comParams[4].ToString());
                Messages = "";
                Returns = 1;

            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("Aclas_PS1", "ScaleInit: " + ex.ToString(), null);
                Messages = "Aclas_PS1的ScaleInit：" + ex.ToString();
                Returns = -1;
            }
        }



        //打开
        public override void Open()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // When the port is already open, no native call is made and the reset Messages and
                // Returns report success.
                if (!isOpen)
                {

                    // CreateComm runs before every openport attempt while isOpen is false, so a
                    // failed open followed by a retry calls CreateComm again.
                    CreateComm();
                    // PortName is passed as its full text, such as "COM1", not as a number.
                    isOpen = openport(PortName,BaudRate);
                    Km_ScaleLog.WriteLog("Aclas_PS1", "请求打开端口状态：" + PortName + BaudRate, null);
                    if (!isOpen)
                    {
                        Messages = "Aclas_PS1请求打开端口失败：" + PortName + BaudRate;
                        Returns = -1;
                    }
                    else
                    {
                        Messages = "Aclas_PS1请求打开端口成功：" + PortName + BaudRate;
                        Returns = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("AclasPS1X", "请求打开端口状态异常：" + isOpen.ToString() + ex.Message, null);
                Messages = "AclasPS1X请求打开端口状态异常：" + isOpen.ToString() + ex.Message;
                Returns = -1;
            }
        }



        //关闭
        public override void Close()
        {
            Messages = "";
            Returns = 1;
            Km_ScaleLog.WriteLog("Aclas_PS1", "CloseBegin", null);
            try
            {
                // When the port is not open, the call only logs and reports success.
                if (isOpen == true)
                {
                    // The port is closed before destoryComm releases the object that CreateComm
                    // made, which is the reverse of the order used in Open.
                    closeport();
                    destoryComm();
                    // Clearing isOpen lets a later Open run CreateComm and openport again.
                    isOpen = false;
                    Km_ScaleLog.WriteLog("Aclas_PS1", "Close关闭成功", null);
                    Messages = "Aclas_PS1请求关闭端口成功";
                    Returns = 1;
                }
            }
            catch (Exception ex)
            {
                this.MessageOut += "\n请求关闭端口过程出错。\n错误原因：" + ex.Message;
                Km_ScaleLog.WriteLog("Aclas_PS1", "请求打开端口异常" + ex.Message, null);
                Messages = "Aclas_PS1请求打开端口异常："+ex.Message;
                Returns = -1;
            }

            Km_ScaleLog.WriteLog("Aclas_PS1", "CloseEnd", null);
        }


        
        //取重
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            Messages = "";
            Returns = 1;
            decimal outWeight = 0.000M;
            // decWeight starts at -1 and is replaced only when a reply containing "KG" parses. So
            // the Weight entry is "-1" for an empty, null or unitless reply, and also after a
            // parse failure.
            decimal decWeight = -1M;
            bool blIsStable = false;
            bool blIsZero = false;
            bool blIsSuttle = false;
            bool blIsOverLoad = false;
            bool blIsBelowLoad = false;
            string strTrueWeight = string.Empty;
            dictParams = new Dictionary<string, string>();
            try
            {
                strTrueWeight = GetWeight(); 
                if (strTrueWeight != "" && strTrueWeight != null && strTrueWeight.Contains("KG"))
                {
                    // The text before the first "KG" is trimmed and parsed with the current
                    // culture. For example, " 1.235KG" gives 1.235, and the reading is marked
                    // stable.
                    strTrueWeight = strTrueWeight.Substring(0, strTrueWeight.IndexOf("KG"));
                    decWeight = Convert.ToDecimal(strTrueWeight.Trim());
                    blIsStable = true;
                }
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("Aclas_PS1", "GetScaleReturnParams方法电子秤称重："+strTrueWeight + ex.Message, null);
                Messages = "Aclas_PS1GetScaleReturnParams方法，电子秤称重：" + strTrueWeight + ex.Message;
                Returns = -1;
            }
            dictParams.Add("IsStable", blIsStable.ToString());
            dictParams.Add("IsZero", blIsZero.ToString());
            dictParams.Add("IsSuttle", blIsSuttle.ToString());
            dictParams.Add("IsOverLoad", blIsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", blIsBelowLoad.ToString());
            dictParams.Add("Weight", decWeight.ToString());
            // The tare is always reported as 0, and the zero, net, overload and below-load flags
            // are always false.
            dictParams.Add("TareWeight", outWeight.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
        }



        //去皮
        public override void SendTare(string rbuf)
        {
            Messages = "";
            Returns = 1;
            try
            {
                // The rbuf argument is not sent to the scale. The bool that Peelskin returns does
                // not affect Returns, so Returns becomes -1 only when the call throws.
                Peelskin();
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Messages = "Aclas_PS1去皮异常:" + ex.Message.ToString();
                Returns = -1;
            }
        }

        //清零
        public override void SendZero()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // As with tare, the bool result of ClearZero is ignored, and Returns becomes -1
                // only on an exception.
                ClearZero();
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Messages = "Aclas_PS1清零异常:" + ex.Message.ToString();
                Returns = -1;
            }
        }
        #endregion
    }
}
