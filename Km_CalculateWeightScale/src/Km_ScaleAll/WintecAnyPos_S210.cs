/*
 * Reads a scale through the native pos_ad_dll.dll, whose stdcall exports open and close the port,
 * zero, tare, set a preset tare and return one reading as text. ScaleInit keeps the baud rate and
 * port name. Open turns the port name into a number for OpenADCom, and isOpen makes Open and Close
 * act only when the state changes. GetScaleReturnParams polls read_standard_zk until it gets text.
 * It then reads a leading flag digit, the weight before 'P' and the tare after it, and derives the
 * stable, zero, net, overload and underload flags. Each device method catches its own exceptions
 * and reports through Messages and Returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Timers;
using System.Text;
using System.Runtime.InteropServices;
using Km_CalculateWeightScale;


namespace Km_CalculateWeightScale.Km_ScaleAll
{
    /// <summary>
    /// WintecAnyPos_S210
    /// </summary>
    public class WintecAnyPos_S210 : CalulateWeight
    {
        /// <summary>
        /// 电子秤名称(唯一值)
        /// </summary>
        public static string ScaleNameType = "中科英泰-ACS_S210-计价秤*WintecAnyPos_S210";

       


        /// <summary>
        /// OpenADCom takes the port as a number, not a name; Open treats a true result as an open
        /// port.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("pos_ad_dll.dll", EntryPoint = "OpenADCom_stdcall", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OpenADCom(int port, int baud);

        [System.Runtime.InteropServices.DllImportAttribute("pos_ad_dll.dll", EntryPoint = "CloseADCom_stdcall", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern bool CloseADCom();

        [System.Runtime.InteropServices.DllImportAttribute("pos_ad_dll.dll", EntryPoint = "send_zero_stdcall", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int send_zero_zk();

        [System.Runtime.InteropServices.DllImportAttribute("pos_ad_dll.dll", EntryPoint = "send_tare_stdcall", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int send_tare_zk(string str);
        //预置皮
        [System.Runtime.InteropServices.DllImportAttribute("pos_ad_dll.dll", EntryPoint = "send_tare_pre_stdcall", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int send_tare_prezk(string str);
        //清除预置皮
        [System.Runtime.InteropServices.DllImportAttribute("pos_ad_dll.dll", EntryPoint = "clear_tare_stdcall", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int clear_tare_zk(string str);

        /// <summary>
        /// The reading is written into the caller's StringBuilder, whose capacity sets the buffer
        /// size the library sees: 18 in GetScaleReturnParams.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("pos_ad_dll.dll", EntryPoint = "read_standard_stdcall", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int read_standard_zk(StringBuilder str);

        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、 打印小票请选择打印机“ACS-S210[中科英泰PC秤自带打印机]”\r\n3、 打印机默认端口USB\r\n注意：打印使用指令打印，可根据情况自行选择";

        /// <summary>
        /// Set from OpenADCom's result and cleared by Close; Open and Close check only this flag.
        /// </summary>
        public bool isOpen = false;

        /// <summary>
        /// 默认参数   
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> defaultArguments()
        {
            // A new dictionary is returned on each call, with COM1 at 9600 baud as the defaults.
            return new Dictionary<string, string>
            {
                {"WeighPort","COM1"},{"BaudRate","9600"},{"DataLength", "8"},{"StopLength","1"},{"OddEven","1" }
            };
        }




        /// <summary>
        /// 计价秤页面UI控制
        /// </summary>
        /// <param name="ControlParams"></param>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // The SendZero and SendTare entries are set to false here, while the other weight
            // controls follow the same pattern as the other library-based scale. All keys are
            // added with Add, so each must be new to the dictionary.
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
            ControlParams.Add("btnRefWeight", "false");//可以有返零功能
            ControlParams.Add("SendZero", "false");
            ControlParams.Add("SendTare", "false");
            ControlParams.Add("CleanTare", "false");
            ControlParams.Add("Interval", "300");
        }



        /// <summary>
        /// 初始化配置信息
        /// </summary>
        /// <param name="comParams">配置信息【以*分割：波特率，数据位，串口编号，数据位，停止位，奇偶校验】</param>
        public override void ScaleInit(string[] comParams)
        {
            Messages = "";
            Returns = 1;
            // A null array is flagged here, then comParams[0] throws inside the try, so the catch
            // overwrites Messages and Returns ends at -1.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("WintecAnyPos_S210的ScaleInit：", "初始参数为空");
                Messages = "WintecAnyPos_S210的ScaleInit：初始参数为空";
                Returns = -1;
            }

            try
            {
                // Baud rate, data bits and port name are stored. Entries 3 and 4 are still read,
                // so an array shorter than five throws and is reported in the catch.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string strStopBit = Convert.ToString(comParams[3].ToString());
                string strParity = Convert.ToString(comParams[4].ToString());
                Messages = "";
                Returns = 1;
            }
            catch (System.Exception ex)
            {
                Km_ScaleLog.WriteLog("WintecAnyPos_S210", "ScaleInit: " + ex.ToString());
                Messages = "WintecAnyPos_S210的ScaleInit：" + ex.ToString();
                Returns = -1;
            }

        }





        /// <summary>
        /// 打开
        /// </summary>
        public override void Open()
        {
            // If isOpen is already true, nothing is called and Returns stays 1.
            Messages = "";
            Returns = 1;
            try
            {
                if (!isOpen)
                {
                    int port = 1;
                    // All digits after "COM" are used, so "COM12" opens port 12. A name without
                    // "COM" in any letter case falls back to port 1.
                    if (PortName.ToUpper().IndexOf("COM") >= 0)
                    {
                        // A suffix that is not a number, such as "COMX", makes Convert.ToInt32
                        // throw; the catch reports the failure and isOpen stays false.
                        port = Convert.ToInt32(PortName.Substring(3)) ;
                    }

                    // On success, Messages stays empty and Returns stays 1; only a failure writes
                    // a message.
                    isOpen = OpenADCom(port, BaudRate);
                    Km_ScaleLog.WriteLog("WintecAnyPos_S210", "请求打开端口状态：" + PortName + BaudRate);
                    if (!isOpen)
                    {
                        Messages = "WintecAnyPos_S210请求打开端口失败：" + PortName + BaudRate;
                        Returns = -1;
                    }
                }

            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("WintecAnyPos_S210", "请求打开端口状态异常：" + isOpen.ToString() + ex.Message);
                Messages = "WintecAnyPos_S210请求打开端口状态异常：" + isOpen.ToString() + ex.Message;
                Returns = -1;
            }
            


        }
        /// <summary>
        /// 关闭
        /// </summary>
        public override void Close()
        {
            Messages = "";
            Returns = 1;
            Km_ScaleLog.WriteLog("WintecAnyPos_S210", "CloseBegin");
            try
            {
                // The result of CloseADCom is not checked, so isOpen is cleared whenever the call
                // returns.
                if (isOpen)
                {
                    CloseADCom();
                    isOpen = false;
                    Km_ScaleLog.WriteLog("WintecAnyPos_S210", "Close关闭成功");
                    Messages = "WintecAnyPos_S210请求关闭端口成功";
                    Returns = 1;
                }
            }
            catch (Exception ex)
            {
                // MessageOut is appended to, while Messages and Returns carry the result of this
                // call only.
                MessageOut += "\n请求关闭端口过程出错。\n错误原因：" + ex.Message;
                Km_ScaleLog.WriteLog("WintecAnyPos_S210", "请求关闭端口异常" + ex.Message);
                Messages = "WintecAnyPos_S210请求关闭端口异常：" + ex.Message;
                Returns = -1;
            }
            Km_ScaleLog.WriteLog("WintecAnyPos_S210", "CloseEnd");
        }


       

      


        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            Messages = "";
            Returns = 1;
             // MessageOut is cleared on every reading, so text appended by an earlier failed Close
             // is dropped before ErrorMessage is returned.
             MessageOut = "";
            // Weight starts at -1, so a caller can tell that no reply was parsed in any of the
            // tries.
            decimal TareWeight = 0;
            decimal Weight = -1;
            bool IsStable = false;
            bool IsZero = false;
            bool IsSuttle = false;
            bool IsOverLoad = false;
            bool IsBelowLoad = false;
            // The 18-character capacity is the buffer size the library sees, and the same buffer
            // is passed on every try.
            StringBuilder ReturnValue = new StringBuilder(18);
           
 


            dictParams = new Dictionary<string, string>();

            try
            {

                bool T = true;
                int tries = 0;

                // This reads until the library returns a non-empty string, at most 10 times 50 ms
                // apart. If the scale never answers, Weight stays -1.
                while (T && tries++ < 10)
                {
                    // The int returned by the function is not used; an empty buffer after the call
                    // is what counts as no reply.
                    read_standard_zk(ReturnValue);
                    string strReturnValue = ReturnValue == null? null: ReturnValue.ToString();
                    // Every try logs the raw text, including empty replies.
                    Km_ScaleLog.WriteLog(strReturnValue, "");
                    if (!string.IsNullOrEmpty(strReturnValue))
                    {
                     
                        // "OL" is checked before "UL", so a reply containing both is treated as
                        // overload. Both cases set Weight to 0 without setting IsZero, and the
                        // tare stays 0. Contains is case-sensitive.
                        if(strReturnValue.Contains("OL"))//超载
                        {
                            IsOverLoad = true;
                            Weight = 0;
                        }else if (strReturnValue.Contains("UL"))//欠载
                        {
                            IsBelowLoad = true;
                            Weight = 0;
                        }
                        else
                        {  //01,   2.329kg,    2.993kg,  0.56, ¥11.66
                            // For a reply such as "3  2.500P  0.500", 'P' is at index 8. The
                            // weight is characters 1 to 7, "  2.500", giving 2.500, and the tare
                            // is the 7 characters after 'P', "  0.500", giving 0.500. Without a
                            // 'P', Substring receives length -2 and throws. Fewer than 7
                            // characters after 'P' makes the tare read throw.
                            Weight = Convert.ToDecimal(strReturnValue.Substring(1, strReturnValue.IndexOf('P') - 1).Trim());
                            TareWeight = Convert.ToDecimal(strReturnValue.Substring(strReturnValue.IndexOf('P') + 1, 7).Trim());

                            // The odd flag digits 1, 3, 5 and 7 mark the reading as stable; in the
                            // example, flag "3" sets IsStable to true.
                            string strFlag = strReturnValue.Substring(0, 1);
                            if (strFlag == "1" || strFlag == "3" || strFlag == "5" || strFlag == "7")
                            {
                                IsStable = true;
                            }

                            //清零
                            if (strFlag == "7")
                            {
                                // Flag 7 forces the weight to 0 even when the text held another
                                // number, so IsZero is also set below.
                                Weight = 0;
                            }

                            // IsZero comes from the parsed value, so "  0.000" counts as zero with
                            // any flag.
                            if(Weight==0)
                            {
                                IsZero = true;
                            }

                            //去皮
                            if(Weight>TareWeight)
                            {
                                // IsSuttle is set when the weight exceeds the tare: 2.500 over
                                // 0.500 in the example. With a tare of 0, any positive weight also
                                // sets it.
                                IsSuttle = true;
                            }

 

                          

                        }

                        

                        


                        // Any non-empty reply ends the loop, including overload and underload
                        // replies.
                        T = false;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(50);
                    }


                }
               



            }
            catch (System.Exception ex)
            {
                // An exception leaves the loop at once with no further tries, and values parsed
                // before the failure are still reported below.
                Messages = "WintecAnyPos_S210称重错误:"+ex.Message;
                Km_ScaleLog.WriteLog("WintecAnyPos_S210", "GetWeightFromScale的GetWeight方法，电子秤称重：" + ReturnValue + ex.Message);
                Returns = -1;
            }

            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", Weight.ToString());
            dictParams.Add("TareWeight", TareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
            // This class adds a ninth key holding the raw reply text, which the other two scale
            // classes in this folder do not return.
            dictParams.Add("ReturnValue", ReturnValue.ToString());

        }

        /// <summary>
        /// 向电子秤发送去皮命令
        /// </summary>
        public override void SendTare(string rbuf)
        {
            Messages = "";
            Returns = 1;
            try
            {
                // rbuf is not passed on: the library receives an empty string, and its int result
                // is not checked, so Returns is -1 only when the call throws.
                send_tare_zk("");
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Messages = "WintecAnyPos_S210去皮异常:" + ex.Message.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// 发送预置皮
        /// </summary>
        /// <param name="rbuf"></param>
        public override void SendPreTare(string rbuf)
        {
            Messages = "";
            Returns = 1;
            try
            {
                // send_tare_prezk also receives an empty string rather than rbuf, so no preset
                // value from the caller reaches the library.
                send_tare_prezk("");
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Messages = "WintecAnyPos_S210去皮异常:" + ex.Message.ToString();
                Returns = -1;
            }
        }
        /// <summary>
        /// 向电子秤发送清零命令
        /// </summary>
        public override void SendZero()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // The result of send_zero_zk is not read; only an exception sets Returns to -1.
                send_zero_zk();
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Messages = "WintecAnyPos_S210清零异常:" + ex.Message.ToString();
                Returns = -1;
            }
        }

      

        
    }
}
