/*
 * Runs a price-computing scale through the native PS1DLL.dll library. Open calls CreateComm and
 * then openport with the port name and baud rate set by ScaleInit, and Close undoes them in
 * reverse order with closeport and destoryComm, both guarded by isOpen. Each GetScaleReturnParams
 * poll reads one weight string from GetWeight, strips unit text, parses it, and reports -1 when it
 * fails. MessageOut holds a single error note while polls fail and is emptied by the next good
 * one. UIControl hides the state panels and the zero and tare buttons, and of the status flags
 * only IsStable is ever set, true on each successful read.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ZenveVia
{
    public class AclasPS1X : CalulateWeight
    {
        /// <summary>
        /// The part after '*' equals the class name AclasPS1X.
        /// </summary>
        public static string ScaleNameType = "顶尖-PS1X-计价秤*AclasPS1X";

        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、其他设置无要求\r\n注意：打印使用指令打印，可根据情况自行选择";

        /// <summary>
        /// HASC区域设备参数  - 爱宝凌云三合一秤
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            // StopLength is "0" here, where the two SensorDll classes use "1".
            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("WeighPort", "COM1");
            args.Add("BaudRate", "9600");
            args.Add("DataLength", "7");
            args.Add("StopLength", "0");
            args.Add("OddEven", "0");

            return args;
        }


        /// <summary>
        /// CreateComm has to run before openport and destoryComm after closeport; Open and Close
        /// keep that order.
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

        //串口打开关闭状态
        public bool isOpen = false;

        /// <summary>
        /// Every state panel and the zero, tare and clean-tare controls get "false", leaving only
        /// the weight data, button panel and scale-weight labels shown; Dictionary.Add throws if
        /// any key is already present.
        /// </summary>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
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

            // A slower polling interval of "500" than the "100" of the SensorDll classes.
            ControlParams.Add("Interval", "500");
        }

        public override void ScaleInit(string[] comParams)
        {
            // A null array is logged and nothing changes.
            if (comParams == null)
            {
                Log.WriteLog("AclasPS1X的ScaleInit：", "初始参数为空");
                return;
            }
            // Entries are read as baud rate, data bits, port name, stop bits and parity at indexes
            // 0 to 4; a short array or non-numeric text throws and is logged, keeping the fields
            // set before the throw.
            try
            {
                //HASC区域设备参数
                BaudRate = Convert.ToInt32(comParams[0].ToString());//波特率
                DataBits = Convert.ToInt32(comParams[1].ToString());//数据位
                PortName = Convert.ToString(comParams[2].ToString());//串口名称
                string stopbits = Convert.ToString(comParams[3].ToString());//停止位
                string parity = Convert.ToString(comParams[4].ToString());//奇偶校验
            }
            catch (Exception ex)
            {
                Log.WriteLog("AclasPS1X", "ScaleInit: " + ex.ToString());
            }
        }
        /// <summary>
        /// 执行打开
        /// </summary>
        public override void Open()
        {
            try
            {
                // If openport returns false, isOpen stays false and the next Open call repeats
                // both CreateComm and openport.
                if (!isOpen)
                {
                    CreateComm();
                    isOpen = openport(PortName, BaudRate);
                    Log.WriteLog("AclasPS1X", "请求打开端口状态：" + PortName + BaudRate.ToString());
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("AclasPS1X", "请求打开端口状态：" + isOpen.ToString() + ex.Message);
            }
        }

        /// <summary>
        /// 执行关闭
        /// </summary>
        public override void Close()
        {
            // The begin and end markers are logged whether or not the port was open.
            Log.WriteLog("AclasPS1X", "CloseBegin");
            try
            {
                if (isOpen)
                {
                    closeport();
                    destoryComm();
                    isOpen = false;
                    Log.WriteLog("AclasPS1X", "Close关闭成功");

                }
            }
            catch (Exception e)
            {
                // A failure goes into MessageOut rather than the log, so it shows in the
                // ErrorMessage of the next poll unless that poll reads a weight and clears
                // MessageOut.
                MessageOut += "\n请求关闭端口过程出错。\n错误原因：" + e.Message;
            }
            Log.WriteLog("AclasPS1X", "CloseEnd");
        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            decimal tareWeight = 0;
            // -1 marks failure: it stays -1 when GetWeight returns null or empty or when parsing
            // throws, and a real reading of exactly -1 is treated the same way.
            decimal nWeight = -1;

            bool IsStable = false;
            bool IsZero = false;
            bool IsSuttle = false;
            bool IsOverLoad = false;
            bool IsBelowLoad = false;
            //错误的话，应该返回-1
            string MessageBoxStr = string.Empty;
            string resstr = string.Empty;

            dictParams = new Dictionary<string, string>();

            try
            {
                resstr = GetWeight();
                if (resstr != "" && resstr != null)
                {
                    // Commas become dots before parsing, so "1,250" becomes "1.250".
                    if (resstr.Contains(","))
                    {
                        resstr = resstr.Replace(",", ".");
                    }
                    // "KG" and "kg" are removed before the lone "G"; the other way round,
                    // "1.250KG" would lose only its G and leave "1.250K", which does not parse.
                    // Trace: "0,500kg" becomes "0.500kg", then "0.500", then 0.500.
                    if (resstr.Contains("KG"))
                    {
                        resstr = resstr.Replace("KG", "");
                    }
                    if (resstr.Contains("kg"))
                    {
                        resstr = resstr.Replace("kg", "");
                    }
                    if (resstr.Contains("G"))
                    {
                        resstr = resstr.Replace("G", "");
                    }
                    // Convert.ToDecimal follows the current culture's number format.
                    nWeight = Convert.ToDecimal(resstr.Trim());
                    // Any successful parse counts as stable, because no stability mark is read
                    // from the reply.
                    IsStable = true;
                }
            }
            catch (Exception e)
            {
                Log.WriteLog("AclasPS1X", "GetWeightFromScale的GetWeight方法，电子秤称重：" + resstr + e.Message);
            }

            // A good reading empties MessageOut entirely, including notes that Close appended.
            if (nWeight != -1)
            {
                MessageOut = "";
            }
            else
            {
                MessageBoxStr = "\n请求获取称重商品重量过程出错，请检查串口连接是否正确或电子秤类型选择正确。";
                // The error is added once across failed polls, and the next successful poll clears it.
                if (!(MessageOut ?? "").Contains(MessageBoxStr))
                    MessageOut += MessageBoxStr;
            }
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            // Default ToString is used rather than "f3", so the text keeps the parsed digits, a
            // failure shows "-1" and TareWeight is always "0".
            dictParams.Add("Weight", nWeight.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", MessageOut);
        }

        public override void SendTare(string rbuf)
        {
            // Runs even though UIControl hides the SendTare control.
            Peelskin();
        }

        public override void SendZero()
        {
            // Likewise runs even though the SendZero control is hidden.
            ClearZero();
        }
    }
}
