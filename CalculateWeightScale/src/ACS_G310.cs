/*
 * Drives a serial-port scale by polling. The caller builds the defaults from defaultArguments,
 * passes the values to ScaleInit to set the inherited port settings, then calls Open, which builds
 * and opens SerialPortCurrentInstance from those settings. After that, each call to
 * GetScaleReturnParams writes "$", waits, reads the reply and parses it as a decimal weight. The
 * weight is stored in both the returned dictionary and the inherited WeightOut. IsOpened gates
 * every write and close, so ScaleInit and Open must run before polling gives a weight.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace CalculateWeightScale
{
   public class ACS_G310 : CalulateWeight
    {
        /// <summary>
        /// The text before '*' is the display name and the text after it is this class's name.
        /// </summary>
        public static string ScaleNameType = "迪宝-ACS-G310-计价秤*ACS_G310";
        /// <summary>
        /// The serial settings in this tip match the values returned by defaultArguments.
        /// </summary>
        public static string ScaleTip = @"1、端口默认为COM1，可根据情况自行选择
2、波特率：9600
3、数据位：8位
4、停止位：1个
5、奇偶校验：无
注意：打印使用指令打印，可根据情况自行选择";
        /// <summary>
        /// GetScaleReturnParams reports these fields as they stand. Only IsStable is assigned in
        /// this class, so the others keep their defaults (0 and false) unless other code sets them.
        /// </summary>
        public Decimal tareWeight;
        public bool IsStable;
        public bool IsZero;
        public bool IsSuttle;
        public bool IsOverLoad;
        public bool IsBelowLoad;
        //设置
        public Byte[] SaveData = new Byte[1];
        //初始化
        public ACS_G310()
        {

        }
        /// <summary>
        /// Returns a new dictionary on each call with the keys WeighPort, BaudRate, DataLength,
        /// StopLength and OddEven. "0" for OddEven maps to Parity.None in ScaleInit.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            var defaultPara = new Dictionary<string, string>();
            defaultPara.Add("WeighPort", "COM1");
            defaultPara.Add("BaudRate", "9600");
            defaultPara.Add("DataLength", "8");
            defaultPara.Add("StopLength", "1");
            defaultPara.Add("OddEven", "0");

            return defaultPara;
        }
        /// <summary>
        /// Uses Dictionary.Add, so the caller must pass a dictionary without any of these keys, or
        /// ArgumentException is thrown on the first duplicate. For this scale the button panel, the
        /// tare labels and the zero/tare commands are turned off.
        /// </summary>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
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
        /// <summary>
        /// 初始化串口 ；
        /// </summary>
        /// <param name="comParams">串口参数,0,波特率,1,数子位,2,串口,3,停止位,4：奇偶校验</param>
        public override void ScaleInit(string[] comParams)
        {
            if (comParams == null)
            {
                Log.WriteLog("ACS_G310的ScaleInit：", "初始参数为空");
            }
            try
            {
                // Fields are assigned in array order. For example, {"9600","8","COM1","1","0"}
                // gives 9600 baud, 8 data bits, COM1, StopBits.One and Parity.None. A non-numeric
                // baud rate or data-bit count throws before later fields change, and the fields
                // already set keep their new values.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string stop = Convert.ToString(comParams[3].ToString());
                string odd = Convert.ToString(comParams[4].ToString());
                // Stop-bit codes: 1 One, 2 Two, 3 OnePointFive; 0 (None, which SerialPort
                // rejects) and anything else map to One.
                switch (stop)
                {
                    case "0":
                        StopBits = System.IO.Ports.StopBits.One;
                        break;
                    case "1":
                        StopBits = System.IO.Ports.StopBits.One;
                        break;
                    case "2":
                        StopBits = System.IO.Ports.StopBits.Two;
                        break;
                    case "3":
                        StopBits = StopBits.OnePointFive;
                        break;
                    default:
                        StopBits = System.IO.Ports.StopBits.One;
                        break;
                }
                // Parity codes: 0 None, 1 Odd, 2 Even, 3 Mark, 4 Space. Any other text falls back
                // to None, as the stop-bit switch does.
                switch (odd)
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
            }
            catch (System.Exception e)
            {
                // Covers a null array and a short array (IndexOutOfRangeException) as well as bad
                // numbers. The error is only logged, and Open then uses whatever settings were in
                // place.
                Log.WriteLog("ACS_G310", "ScaleInit: " + e.ToString());
            }
        }
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="buffer">数据</param>
        public override void SendDataToScale(string buffer)
        {
            try
            {
                // When the port is not open, nothing is written and nothing is logged, so the
                // caller gets no sign that the command was dropped.
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Write(buffer);
                }
            }
            catch
            {
                Log.WriteLog("ACS_G310的发送命令状态：","命令发送失败"+buffer );
            }
        }
        public override void Open()
        {
            try
            {
                // A new SerialPort is created and opened only when no port is open yet.
                if (!IsOpened)
                {
                    // If Open throws, IsOpened stays false, and SerialPortCurrentInstance still
                    // refers to the new, unopened port.
                    SerialPortCurrentInstance = new System.IO.Ports.SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                // Logged on every call, including when the port was already open, together with
                // the settings in use.
                Log.WriteLog("ACS_G310", "请求打开端口状态：" + IsOpened + " " + PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits);
            }
            catch (System.Exception e)
            {
                Log.WriteLog("ACS_G310", "Open打开异常：" + e.Message);
            }
        }
        public override void Close()
        {
            try
            {
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    // Reading IsOpen back normally leaves IsOpened false, so a later Open builds a
                    // fresh SerialPort.
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
            }
            catch
            {
                Log.WriteLog("ACS_G310的关闭串口：", IsOpened.ToString());
            }
        }
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // Stays 0 when there is no reply or parsing fails, so "Weight" reads "0" in those
            // cases.
            Decimal WeightIn = 0;
            string msg = string.Empty;
            dictParams = new Dictionary<string, string>();            
            try
            {
                // "$" asks the scale for a reading; the reply is read 100 ms later with
                // ReadExisting.
                string b = "$";
                SendDataToScale(b);
                System.Threading.Thread.Sleep(100);
                // ReadExisting returns only what has arrived within the 100 ms wait. An empty
                // reply leaves WeightOut and IsStable as they were.
                string sReturn = SerialPortCurrentInstance.ReadExisting();
                if (!string.IsNullOrEmpty(sReturn))
                {
                    // Convert.ToDecimal uses the current culture. A reply of "1.250" sets both
                    // Weight and WeightOut to 1.250, while text that is not a number throws into
                    // the catch below.
                    WeightIn = WeightOut = Convert.ToDecimal(sReturn);
                    // IsStable is set when a reply parses and cleared in the catch below when one
                    // does not. IsZero and the tare are never updated here.
                    IsStable = true;
                }
            }
            catch (System.Exception e)
            {
                Log.WriteLog("ACS_G310", "GetScaleReturnParams: " + e.ToString());
                IsStable = false;
            }

            // Always adds these eight keys, whether or not the read succeeded, so the caller gets
            // a full dictionary even after a failure.
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", WeightIn.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }
    }
}
