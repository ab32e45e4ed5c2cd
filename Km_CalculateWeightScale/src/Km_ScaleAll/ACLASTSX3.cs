/*
 * Drives a price-computing scale through the OPOS scale control held in field s, overriding the
 * CalulateWeight members for init, open, read, tare, zero and close. ScaleInit stores the port
 * settings. Open opens the logical device "unitScale", then claims and enables it. Close undoes
 * those steps in reverse order, and isOpen records which of the two states the device is in.
 * GetScaleReturnParams reads the live weight and returns it with the flag values as strings in a
 * dictionary. Outcomes are reported through the inherited Messages and Returns fields rather than
 * by throwing, with -1 marking failure.
 */
using OposScale_CCO;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    /// <summary>
    /// 顶尖-TSX3-计价秤
    /// </summary>
    public class ACLASTSX3 : CalulateWeight
    {
        /// <summary>
        /// 顶尖-TSX3-计价秤
        /// </summary>
        public static string ScaleNameType = "顶尖-TSX3-计价秤*ACLASTSX3";

        /// <summary>
        /// Setup help for the OPOS driver. The logical name it tells the user to create, unitScale,
        /// is the exact string Open passes to s.Open, so the two must stay in step.
        /// </summary>
        public static string ScaleTip = @"1. 安装软件目录下的OPOS驱动: acscaleopos-setup.exe
  2. 运行SetupOPOS.exe，选择Scale, 鼠标右击, 设置New Physical Device
  设置Select Device Class : OS2
      New Device Name : devOS2
      New Logic Name : unitScale
  3. Next, 秤如果是串口接口的选择RS232
  如果USB接口的选择USB,设置Select USB Device为当前USB设备
  4. 退出SetupOPOS.exe";

        /// <summary>
        /// True only after Open has opened, claimed and enabled the device. Open does nothing while
        /// it is true, and Close does nothing while it is false.
        /// </summary>
        public bool isOpen = false;

        /// <summary>
        /// The one OPOS control instance used by every device call in this class. It is created
        /// with the object, then opened, claimed, released and closed in place rather than
        /// replaced.
        /// </summary>
        public OPOSScaleClass s = new OPOSScaleClass();
        /// <summary>
        /// 默认参数
        /// </summary>
        /// <returns></returns>
        new public static Dictionary<string, string> defaultArguments()
        {
            // A new dictionary is built on each call, so callers may change the result freely. The
            // method is static and declared with new, so which version runs depends on the type it
            // is called through.
            return new Dictionary<string, string>
            {
                { "WeighPort", "COM1" },
                { "BaudRate", "9600" },
                { "DataLength", "8" },
                { "StopLength", "1" },
                { "OddEven", "0" }
            };
        }

        /// <summary>
        /// UI控件
        /// </summary>
        /// <param name="ControlParams"></param>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Dictionary.Add throws ArgumentException on a key that is already present, so
            // ControlParams must arrive without any of these keys. Values are the strings "true"
            // and "false" rather than bools.
            ControlParams.Add("PanelWeightState", "false");//是否显示秤显示面板
            ControlParams.Add("PanelWeightData", "true");//是否解析秤重数据
            ControlParams.Add("PanelWeightButton", "true");//是否显示调零和去皮按钮面板
            ControlParams.Add("lblWeightState", "false");//是否显示秤重状态标签
            ControlParams.Add("plStable", "false");//是否显示称重稳定标志
            ControlParams.Add("lblStable", "false");//是否显示称重稳定标志文本
            ControlParams.Add("plZero", "false");//是否显示称重归零
            ControlParams.Add("lblZero", "false");//是否显示称重归零文本
            ControlParams.Add("plSuttle", "false");//是否显示净重标志
            ControlParams.Add("lblSuttle", "false");//是否显示净重文本
            ControlParams.Add("lblScaleWeight", "true");//是否显示秤重标签
            ControlParams.Add("lblNumScaleWeight", "true");//是否显示秤重数值
            ControlParams.Add("lblTareWeight", "false");//是否显示皮重标签
            ControlParams.Add("lblNumTareWeight", "false");//是否显示皮重数值
            ControlParams.Add("btnRefWeight", "false");//是否显示刷新按钮
            ControlParams.Add("SendZero", "false");//是否显示调零按钮
            ControlParams.Add("SendTare", "false");//是否显示去皮按钮
            ControlParams.Add("CleanTare", "false");//是否显示清除皮重按钮
            ControlParams.Add("Interval", "300");//刷新时间，单位：ms
        }

        /// <summary>
        /// 初始化方法
        /// </summary>
        /// <param name="comParams"></param>
        public override void ScaleInit(string[] comParams)
        {
            Messages = "";
            Returns = 1;
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("ACLASTSX3的ScaleInit：", "初始参数为空");
                Messages = "ACLASTSX3的ScaleInit：初始参数为空";
                Returns = -1;
            }
            try
            {
                // Positions are fixed: element 0 is the baud rate, 1 the data bits and 2 the port
                // name, an order that differs from the keys in defaultArguments. For
                // {"9600","8","COM1","1","0"} this sets BaudRate 9600, DataBits 8 and PortName
                // "COM1".
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                // An array shorter than five elements throws IndexOutOfRangeException here or
                // above, and the catch turns that into Returns -1.
                Convert.ToString(comParams[3].ToString());
                Convert.ToString(comParams[4].ToString());
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                // ex.ToString includes the stack trace, so both the log and Messages carry the
                // full exception text.
                Km_ScaleLog.WriteLog("ACLASTSX3", "ScaleInit: " + ex.ToString());
                Messages = "ACLASTSX3的ScaleInit：" + ex.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// 打开串口方法
        /// </summary>
        public override void Open()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // A second Open while already open skips the device calls entirely and returns
                // success with an empty Messages.
                if (!isOpen)
                {
                    //初始化秤
                    if (s.Open("unitScale") == 0)
                    {
                        // OPOS methods return 0 on success. ClaimDevice waits up to 2000 ms for
                        // exclusive access before failing.
                        if (s.ClaimDevice(2000) == 0)
                        {
                            // Status notification is set before enabling, and DeviceEnabled is read back below, because
                            // setting it does not by itself prove the device accepted it.
                            s.StatusNotify = 2;
                            s.DeviceEnabled = true;
                            s.AsyncMode = true;
                            s.ZeroValid = true;
                            // isOpen is set true here, and the branch below clears it again if
                            // enabling did not take effect.
                            isOpen = true;
                            if (!s.DeviceEnabled)
                            {
                                // Releasing and closing returns the control to its unopened state,
                                // so a later Open can start again from s.Open.
                                s.ReleaseDevice();
                                s.Close();
                                // Each failure path shows a modal message box, so Open does not
                                // return until the user dismisses it.
                                MessageBox.Show("DeviceEnabled failed");
                                isOpen = false;
                            }
                        }
                        else
                        {
                            // The control is still closed here because s.Open had already
                            // succeeded.
                            s.Close();
                            MessageBox.Show("ClaimDevice failed");
                            isOpen = false;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Open failed");
                        isOpen = false;
                    }
                    // PortName and BaudRate appear only in the log and message text. The device
                    // itself is chosen by the logical name passed to s.Open.
                    Km_ScaleLog.WriteLog("ACLASTSX3", "请求打开端口状态：" + PortName + BaudRate);
                    if (!isOpen)
                    {
                        Messages = "ACLASTSX3请求打开端口失败：" + PortName + BaudRate;
                        Returns = -1;
                    }
                    else
                    {
                        Messages = "ACLASTSX3请求打开端口成功：" + PortName + BaudRate;
                        Returns = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("ACLASTSX3", "请求打开端口状态异常：" + isOpen + ex.Message);
                Messages = "ACLASTSX3请求打开端口状态异常：" + isOpen + ex.Message;
                Returns = -1;
            }
        }

        /// <summary>
        /// 关闭串口方法
        /// </summary>
        public override void Close()
        {
            Messages = "";
            Returns = 1;

            Km_ScaleLog.WriteLog("ACLASTSX3", "CloseBegin");
            try
            {
                // When the device is not open, only the begin and end log lines are written and
                // the method reports success.
                if (isOpen)
                {
                    //秤失能
                    if (s == null)
                    {
                        return;
                    }
                    // Steps run in the reverse of Open: disable, release the claim, then close the
                    // control.
                    s.DeviceEnabled = false;
                    s.ReleaseDevice();
                    //秤关闭 同OpenScale相对应
                    s.Close();
                    isOpen = false;
                    Km_ScaleLog.WriteLog("ACLASTSX3", "Close关闭成功");
                    Messages = "ACLASTSX3请求关闭端口成功";
                    Returns = 1;
                }

            }
            catch (Exception ex)
            {
                // MessageOut accumulates text with +=, unlike Messages, which is replaced.
                MessageOut += "\n请求关闭端口过程出错。\n错误原因：" + ex.Message;
                Km_ScaleLog.WriteLog("ACLASTSX3", "请求打开端口异常" + ex.Message);
                Messages = "ACLASTSX3请求打开端口异常：" + ex.Message;
                Returns = -1;
            }
            Km_ScaleLog.WriteLog("ACLASTSX3", "CloseEnd");
        }

        /// <summary>
        /// 取秤重默认方法
        /// </summary>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            Messages = "";
            Returns = 1;

            decimal TareWeight;
            TareWeight = 0;
            // Weight starts at -1 and changes only when a reading parses, so the check after the
            // try can tell failure from success. Nothing below changes TareWeight or any flag but
            // IsStable, so they are returned as 0 and False.
            decimal Weight = -1;
            Boolean IsStable = false;
            Boolean IsZero = false;
            Boolean IsSuttle = false;
            Boolean IsOverLoad = false;
            Boolean IsBelowLoad = false;
            string rs = string.Empty;
            string Message;
            int TimeoutMsec = 0;
            dictParams = new Dictionary<string, string>();
            try
            {
                //秤状态读取
                s.ReadWeight(out TimeoutMsec, 50);
                //秤重量
                rs = Convert.ToString(s.ScaleLiveWeight * 0.001);

                // The live weight is scaled by 0.001 before parsing: a raw value of 1250 becomes
                // the string "1.25" and then Weight 1.25. IsStable becomes true whenever a value
                // parses, not from a device flag.
                if (rs != "" && rs != null)
                {
                    Weight = Convert.ToDecimal(rs.Trim());
                    IsStable = true;
                }
            }
            catch (Exception ex)
            {
                // A read or parse exception is only logged. Weight keeps -1, and the branch below
                // reports the failure.
                Km_ScaleLog.WriteLog("ACLASTSX3", "GetWeightFromScale的GetWeight方法，电子秤称重：" + rs + ex.Message);
            }

            //判断并取得重量 直接取值不好做判断，只有去读稳定状态和获得的值
            if (Weight != -1)
            {
                // A good reading clears MessageOut, so error text from earlier failed reads does
                // not carry over into ErrorMessage.
                MessageOut = string.Empty;
            }
            else
            {
                Message = "\n请求获取称重商品重量过程出错，请检查串口连接是否正确或电子秤类型选择正确。";
                MessageOut += Message;
                Messages = "ACLASTSX3请求获取称重商品重量过程出错，请检查串口连接是否正确或电子秤类型选择正确。";
                Returns = -1;
            }

            // The dictionary always has the same eight keys. Bools appear as "True" or "False",
            // and after a failed read Weight appears as "-1".
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", Weight.ToString());
            dictParams.Add("TareWeight", TareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
            Messages = "";
            Returns = 1;
        }

        /// <summary>
        /// 去皮函数
        /// </summary>
        public override void SendTare(string rbuf)
        {
            int TimeoutMsec = 0;
            Messages = "";
            Returns = 1;
            try
            {
                s.ReadWeight(out TimeoutMsec, 50);
                // Each call toggles the tare. With no tare set, the current ScaleLiveWeight
                // becomes the tare; with a tare set, it is cleared to 0. Two calls in a row
                // therefore set and then clear it.
                if (s.TareWeight == 0)
                {
                    s.TareWeight = s.ScaleLiveWeight;
                }
                else
                {
                    s.TareWeight = 0;
                }
                s.ReadWeight(out TimeoutMsec, 50);
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Messages = "ACLASTSX3去皮异常:" + ex.Message.ToString();
                Returns = -1;
            }
        }

        /// <summary>
        /// 清零函数
        /// </summary>
        public override void SendZero()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // Returns becomes -1 only when ZeroScale throws.
                s.ZeroScale();
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Messages = "ACLASTSX3清零异常:" + ex.Message.ToString();
                Returns = -1;
            }
        }
    }
}
