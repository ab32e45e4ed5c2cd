/*
 * Drives a scale over a System.IO.Ports.SerialPort by sending a text request and cutting the
 * weight out of the reply. ScaleInit stores the baud rate, data bits, port name, stop bits and
 * parity from a string array. Open builds the SerialPort from those settings, so it has to run
 * after ScaleInit. GetScaleReturnParams writes the request through SendDataToScale, waits, and
 * parses a fixed slice of whatever has arrived. IsOpened is shared by Open, Close and
 * SendDataToScale, and every operation reports through Messages and Returns.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;



namespace Km_CalculateWeightScale.Km_ScaleAll
{
    public class ACS_ECO_ASIA : CalulateWeight
    {

        public static string ScaleNameType = "碧彩-ACS-ECO-ASIA*ACS_ECO_ASIA";

        public static string ScaleTip = "该电子称需在称上设置操作才可正常使用，设置如下：\r\n-开机自检按<扣重>键，输入密码，按<扣重>键进入参数设定，进入参数设置后按数字键2及00键，\r\n   显示F12，按<扣重>键查看串口方式，按<保存>键修改串口开关方式，再次<扣重>键，回到设定\r\n   状态，按<归零>键退出待本机重新自检后可开始正常称重。\r\n-串口输出模式\r\n   BIZERB:碧彩自定义模式,称重稳定后等待POS给出“eco00000”指令，接到指令后输出净重值。\r\n   PRINT:打印机模式，支持LP50打印机输出。\r\n   EASY:简化模式，电子称称重稳定时，自动输出净重量，零值不输出。";
        #region 构造Form动态参数字典
        //构造Form动态界面参数字典
        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> arguments = new Dictionary<string, string>();
            //端口
            arguments.Add("WeighPort", "COM1");
            //波特
            arguments.Add("BaudRate", "9600");
            //数据位
            arguments.Add("DataLength", "8");
            //停止位
            arguments.Add("StopLength", "1");
            //校验位
            arguments.Add("OddEven", "0");
            return arguments;
        }
        #endregion

        #region 成员申明
        public byte[] SaveData = new byte[1];
        #endregion

        #region 重载内容
        public ACS_ECO_ASIA ()
        { }

        //显示UI控件显示内容
        /*
         * true  ：可用；
         * false ：禁用；
         * Text  ：内容 
         * Interval ：循环读数时间（毫秒）
         */
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Every key is added with Add, so the caller must pass a dictionary that does not
            // already hold these keys, or an ArgumentException is thrown. The weight state panels
            // are enabled and the zero, tare and refresh buttons are disabled. Interval "300" asks
            // for a reading every 300 ms.
            ControlParams.Add("PanelWeightState", "true");
            ControlParams.Add("PanelWeightData", "true");
            ControlParams.Add("PanelWeightButton", "false");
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
            // catch logs the exception and Returns ends as -1.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("ACS_ECO_ASIA的ScaleInit：", "初始参数为空", null);
                Messages = "ACS_G310的ScaleInit：初始参数为空";
                Returns = -1;
            }
     
            try
            {
                // The array must hold at least five entries in the order listed above. A missing
                // entry, or a baud rate or data bits value that is not a number, throws into the
                // catch.
                BaudRate = System.Convert.ToInt32(comParams[0].ToString());
                DataBits = System.Convert.ToInt32(comParams[1].ToString());
                PortName = System.Convert.ToString(comParams[2].ToString());
                string strSb = System.Convert.ToString(comParams[3].ToString());
                string strJy = System.Convert.ToString(comParams[4].ToString());


                // Unknown codes fall to the default branch instead of failing. For example, "5"
                // for stop bits gives None, and "9" for parity gives None.
                switch (strSb)
                {
                    case "0":
                        StopBits = System.IO.Ports.StopBits.None;
                        break;
                    case "1":
                        StopBits = System.IO.Ports.StopBits.One;
                        break;
                    case "2":
                        StopBits = System.IO.Ports.StopBits.Two;
                        break;
                    case "3":
                        StopBits = System.IO.Ports.StopBits.OnePointFive;
                        break;
                    default:
                        StopBits = System.IO.Ports.StopBits.None;
                        break;
                }

                switch (strJy)
                {
                    case "0":
                        MyParity = System.IO.Ports.Parity.None;
                        break;
                    case "1":
                        MyParity = System.IO.Ports.Parity.Odd;
                        break;
                    case "2":
                        MyParity = System.IO.Ports.Parity.Even;
                        break;
                    case "3":
                        MyParity = System.IO.Ports.Parity.Mark;
                        break;
                    case "4":
                        MyParity = System.IO.Ports.Parity.Space;
                        break;
                    default:
                        MyParity = System.IO.Ports.Parity.None;
                        break;
                }
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("ACS_ECO_ASIA", "ScaleInit: " + ex.ToString(), null);
                Messages = "ACS_ECO_ASIAScaleInit:" + ex.ToString();
                Returns = -1;
            }
        }



        //扩展的功能:给电子称发送数据
        /*
         * 其中：buffer是需要发送的数据
         */
        public override void SendDataToScale(string buffer)
        {
            Messages = "";
            Returns = 1;
            try
            {
                // When the port is not open, nothing is written and the call still reports
                // success.
                if (IsOpened == true)
                {
                    // Write(string) encodes the text with the port's Encoding and adds no line
                    // ending.
                    this.SerialPortCurrentInstance.Write(buffer);
                }
                Messages = "";
                Returns = 1;
            }
            catch
            {
                Km_ScaleLog.WriteLog("ACS_ECO_ASIA的发送命令状态：", "命令发送失败" + buffer, null);
                Messages = "ACS_ECO_ASIA的发送命令状态：命令发送失败" + buffer;
                Returns = 1;
            }
        }



        //打开
        public override void Open()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // A new SerialPort is built from the current settings when the port is not open.
                // It must come after ScaleInit so the port name and line settings
                // are filled.
                if (!IsOpened)
                {
                    // The SerialPort constructor takes name, baud rate, parity, data bits and stop
                    // bits in that order, which is why MyParity comes before DataBits here.
                    SerialPortCurrentInstance = new System.IO.Ports.SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    this.SerialPortCurrentInstance.Open();
                    this.IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                // This check also covers the case where IsOpened was already true on entry:
                // nothing is rebuilt and success is reported.
                if (!IsOpened)
                {
                    Messages = "ACS_ECO_ASIA请求打开端口失败：" + PortName + BaudRate;
                    Returns = -1;
                }
                else
                {
                    Messages = "ACS_ECO_ASIA请求打开端口成功：" + PortName + BaudRate;
                    Returns = 1;
                }
                Km_ScaleLog.WriteLog("ACS_ECO_ASIA", "请求打开端口状态：" + IsOpened.ToString()+" "+ PortName + " " + BaudRate + " " + MyParity + " "+DataBits+ " "+StopBits, null);
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("ACS_ECO_ASIA", "Open打开异常：" + ex.Message, null);
                Messages = "ACS_ECO_ASIAOpen打开异常：" + IsOpened.ToString() + ex.Message;
                Returns = -1;
            }
        }



        //关闭
        public override void Close()
        {
            Messages = "";
            Returns = 1;
            try
            {
                // The port is closed only when IsOpened is true. IsOpened is then read back from
                // the port rather than set to false directly.
                if (IsOpened == true)
                {
                    this.SerialPortCurrentInstance.Close();
                    this.IsOpened = SerialPortCurrentInstance.IsOpen;
                    Messages = "";
                    Returns = 1;
                }
            }
            catch
            {
                Km_ScaleLog.WriteLog("ACS_ECO_ASIA的关闭串口：", IsOpened.ToString(), null);
                Messages = "ACS_ECO_ASIA的关闭串口：" + IsOpened.ToString();
                Returns = -1;
            }
        }



        //取重
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            decimal outWeight = 0.000M;
            this.IsStable = false;
            dictParams = new Dictionary<string, string>();
            try
            {
                // The scale answers only after this request. SendDataToScale skips the write when
                // IsOpened is false, but the reply is still read afterwards.
                string strcmd = "eco000000";
                SendDataToScale(strcmd);
                System.Threading.Thread.Sleep(100);

                // ReadExisting returns only what has already arrived, without waiting, so the pause
                // above gives the scale time to answer. A reply that has not come yet shows up as
                // empty and is reported as 0, not stable.
                string strR = SerialPortCurrentInstance.ReadExisting();
                Km_ScaleLog.WriteLog("ACS_ECO_ASIA", "读取返回值: " + strR, null);

                if (!string.IsNullOrEmpty(strR))
                {
                    // The weight is the eight characters starting at index 14 of the reply. For a
                    // 30-character reply, characters 14 to 21 are parsed. A reply shorter than 22
                    // characters, or one whose slice is not a number, throws into the catch, and
                    // Returns becomes -1.
                    string str_1 = strR.Substring(14, 8);
                    outWeight = Convert.ToDecimal(str_1);
                    // WeightOut changes only when a parse succeeds, and the Weight entry below
                    // comes from outWeight, not from WeightOut.
                    this.WeightOut = outWeight;
                    this.IsStable = true;
                }
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("ACS_ECO_ASIA", "GetScaleReturnParams: " + ex.ToString(), null);
                Messages = "ACS_ECO_ASIAGetScaleReturnParams:" + ex.ToString();
                Returns = -1;
            }
            dictParams.Add("IsStable", this.IsStable.ToString());
            dictParams.Add("IsZero", this.IsZero.ToString());
            dictParams.Add("IsSuttle", this.IsSuttle.ToString());
            dictParams.Add("IsOverLoad", this.IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", this.IsBelowLoad.ToString());
            // outWeight is 0 and IsStable is false unless this call parsed a reply.
            // A failed read therefore reports 0 as not stable.
            dictParams.Add("Weight", outWeight.ToString());
            // Unlike Weight, the tare comes from the inherited tareWeight field, which this class
            // does not set.
            dictParams.Add("TareWeight", this.tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }
        #endregion
    }
}
