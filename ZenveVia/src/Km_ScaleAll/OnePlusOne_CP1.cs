/*
 * Drives a scale through static P/Invoke calls into ScalesSDK.dll. Open passes PortName to
 * OPO_Open and records success in isOpen; Close calls OPO_Close and clears it. ScaleInit fills
 * BaudRate, DataBits and PortName from a string array. GetScaleReturnParams asks OPO_GetResult for
 * a comma-separated text record and turns its fields into the shared string dictionary. SendZero
 * and SendTare call OPO_Zero and OPO_Tare directly. Native failures and parse errors are logged,
 * not thrown.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Runtime.InteropServices;
using ZenveVia;

namespace ZenveVia.Km_ScaleAll
{
    /// <summary>
    /// 壹佳一C-P1
    /// </summary>
    public class OnePlusOne_CP1 : CalulateWeight
    {
        /// <summary>
        /// The runtime loads this library on the first OPO_ call. If it cannot be loaded, that call
        /// throws, and each caller here catches the exception and logs it.
        /// </summary>
        private const string dllname = "ScalesSDK.dll";

        public delegate void OnCallBack(string sResult, int sResultLength);
        public static OnCallBack OnOPOModule;

        [DllImport(dllname, EntryPoint = "OPO_SetModuleCallBack")]
        public static extern int OPO_SetModuleCallBack(OnCallBack OnOPOMoudle);
        [DllImport(dllname, EntryPoint = "OPO_SetAutoMode")]
        public static extern int OPO_SetAutoMode();
        [DllImport(dllname, EntryPoint = "OPO_Open")]
        public static extern int OPO_Open(string sConnect);
        [DllImport(dllname, EntryPoint = "OPO_Close")]
        public static extern int OPO_Close();
        /// <summary>
        /// Writes the record into the caller's StringBuilder, which GetScaleReturnParams sizes to
        /// 100 characters.
        /// </summary>
        [DllImport(dllname, EntryPoint = "OPO_GetResult")]
        public static extern int OPO_GetResult(StringBuilder sWeight);
        [DllImport(dllname, EntryPoint = "OPO_AngleGetResult")]
        public static extern int OPO_AngleGetResult(StringBuilder sWeight);
        [DllImport(dllname, EntryPoint = "OPO_SendFre")]
        public static extern int OPO_SendFre(int Value);
        [DllImport(dllname, EntryPoint = "OPO_Zero")]
        public static extern int OPO_Zero();
        [DllImport(dllname, EntryPoint = "OPO_Tare")]
        public static extern int OPO_Tare();
        [DllImport(dllname, EntryPoint = "OPO_PreTare")]
        public static extern int OPO_PreTare(int Value);
        [DllImport(dllname, EntryPoint = "OPO_SetUnit")]
        public static extern int OPO_SetUnit(int Value);


        /// <summary>
        /// The text after '*' is this class's name.
        /// </summary>
        public static string ScaleNameType = "壹佳一C-P1*OnePlusOne_CP1";
        public static string ScaleTip = "1、端口默认为COM2，可根据情况自行选择\r\n" +
                                        "2、波特率：115200\r\n" +
                                        "3、其他设置无要求";

        /// <summary>
        /// True only after OPO_Open returned 1, until Close. It keeps Open from reopening and Close
        /// from closing twice.
        /// </summary>
        public bool isOpen = false;       
        public OnePlusOne_CP1()
        {
        }
        /// <summary>
        /// Returns a new dictionary on each call. BaudRate 115200 matches ScaleTip.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> arguments = new Dictionary<string, string>();
            arguments.Add("WeighPort", "COM2");
            arguments.Add("BaudRate", "115200");
            arguments.Add("DataLength", "7");
            arguments.Add("StopLength", "0");
            arguments.Add("OddEven", "0");
            return arguments;
        }
        /// <summary>
        /// 控制放在panel里面的秤的控件的是否可见
        /// </summary>
        /// <param name="ControlParams"></param>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Uses Dictionary.Add, so the caller must pass a dictionary without these keys; an
            // existing key throws ArgumentException. The state panel and its lights are hidden,
            // leaving the weight display and the zero and tare buttons.
            ControlParams.Add("PanelWeightState", "false");     //秤数据的panel的状态
            ControlParams.Add("PanelWeightData", "true");      //秤数据的panel的状态
            ControlParams.Add("PanelWeightButton", "true");    //秤数据的panel的状态

            ControlParams.Add("lblWeightState", "false");        //秤的重量状态的总的label,
            ControlParams.Add("plStable", "false");             //秤重量状态的判断稳定的灯
            ControlParams.Add("lblStable", "false");             //秤重量状态的判断稳定的灯的label具体文字信息
            ControlParams.Add("plZero", "false");                //秤重量状态的判断 0 的灯
            ControlParams.Add("lblZero", "false");               //秤重量状态的判断 0 的灯的label具体文字信息
            ControlParams.Add("plSuttle", "false");              //秤的重量状态的判断 净重量 的灯
            ControlParams.Add("lblSuttle", "false");             //秤的重量状态的判断 净重量 的灯的label具体文字信息

            ControlParams.Add("lblScaleWeight", "true");       //重量label
            ControlParams.Add("lblNumScaleWeight", "true");    //秤的读数重量 的label
            ControlParams.Add("lblTareWeight", "false");        //秤的皮重 的label
            ControlParams.Add("lblNumTareWeight", "false");     //秤的皮重显示的label，需要在textboc里面加参数，用于显示皮重， 

            ControlParams.Add("btnRefWeight", "false");         //取重的button显示
            ControlParams.Add("SendZero", "true");              //清零的btn
            ControlParams.Add("SendTare", "true");              //去皮的btn
            ControlParams.Add("CleanTare", "false");            //清除皮重的btn

            ControlParams.Add("Interval", "300");               //读取数据的频率
        }
        /// <summary>
        /// 初始化 
        /// </summary>
        public override void ScaleInit(string[] comParams)
        {
            // When comParams is null, nothing is assigned and the previous port settings stay in
            // place.
            if (comParams == null)
            {
                Log.WriteLog("OnePlusOne_CP1的ScaleInit：", "初始参数为空");
            }
            else
            {
                try
                {
                    // Expected order: [0] baud rate, [1] data bits, [2] port name, [3] stop bits,
                    // [4] parity; the last two are only logged. If there are fewer than five
                    // entries or a number is malformed, the exception is caught after the earlier
                    // fields were assigned. For example, a bad DataBits leaves the new BaudRate in
                    // place.
                    this.BaudRate = Convert.ToInt32(comParams[0].ToString());
                    this.DataBits = Convert.ToInt32(comParams[1].ToString());
                    this.PortName = Convert.ToString(comParams[2].ToString());
                    string StopBits = Convert.ToString(comParams[3].ToString());
                    string Parity = Convert.ToString(comParams[4].ToString());

                    Log.WriteLog(this.BaudRate.ToString());
                    Log.WriteLog(this.DataBits.ToString());
                    Log.WriteLog(this.PortName.ToString());
                    Log.WriteLog(this.BaudRate.ToString()); 
                    Log.WriteLog(StopBits.ToString());
                    Log.WriteLog(Parity.ToString());
                }
                catch (Exception ex)
                {
                    Log.WriteLog("OnePlusOne_CP1", "ScaleInit: " + ex.ToString());
                }
            }
        }
        /// <summary>
        /// 端口打开 
        /// </summary>
        public override void Open()
        {
            try
            {
                // Skips the native call while already open. A return other than 1 leaves isOpen
                // false, so the next Open tries again.
                if (isOpen == false)
                {
                    if (OPO_Open(PortName) == 1) isOpen = true; else isOpen = false;
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("OnePlusOne_CP1", "Open打开异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 端口关闭 
        /// </summary>
        public override void Close()
        {
            try
            {
                // isOpen is cleared only after OPO_Close returns. If it throws, the flag stays
                // true and Close can be retried.
                if (isOpen == true)
                {
                    OPO_Close();
                    isOpen = false;
                }
            }
            catch (Exception em)
            {
                Log.WriteLog("OnePlusOne_CP1：", "\n请求关闭端口过程出错。\n错误原因：" + em.Message);
            }
        }
        /// <summary>
        /// 从秤上取的数据，返回到字典里面，键 值：
        /// 键 值：
        ///     IsStable            重量值稳定
        ///     IsZero              重量值为零 0:为零、1:开关称时:不为零
        ///     IsSuttle            重量值是否为净重
        ///     IsOverLoad          是否超载
        ///     IsBelowLoad         是否低于量程
        ///     Weight              重量
        ///     TareWeight          皮重
        ///     ErrorMessage        异常信息
        /// </summary>
        /// <param name="dictParams"></param>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // These are locals, so each call starts from these defaults. Weight stays -1 when
            // OPO_GetResult returns 0 or the record has no field 4.
            decimal tareWeight = 0;
            decimal weight = -1M;
            Boolean IsStable = false;
            Boolean IsZero = false;
            Boolean IsSuttle = false;
            Boolean IsOverLoad = false;
            Boolean IsBelowLoad = false;
            string myerrorMessage = string.Empty;
            string errorM = string.Empty;

            dictParams = new Dictionary<string, string>();
            try
            {
                StringBuilder result = new StringBuilder(100);
                // A zero return skips parsing; any other value parses the text.
                if (OPO_GetResult(result) != 0)
                {
                    string[] str = result.ToString().Split(',');
                    // Fields are read by position: 0 equal to "N" sets net, 1 equal to "S" sets
                    // stable, 2 equal to "->0<-" sets zero, 4 is the weight and 5 the tare; field
                    // 3 is not read. For example, "N,S,->0<-,?,1.250,0.100" gives IsSuttle,
                    // IsStable and IsZero true, Weight 1.250 and TareWeight 0.100, parsed with the
                    // current culture.
                    for (int i = 0; i < str.Length; i++)
                    {
                        if (i == 0 && str[i] == "N") IsSuttle = true;
                        if (i == 1 && str[i] == "S") IsStable = true;
                        if (i == 2 && str[i] == "->0<-") IsZero = true;
                        // If this conversion throws, the catch leaves the loop: flags from fields
                        // 0 to 2 are already set, and tare stays 0.
                        if (i == 4) weight = Convert.ToDecimal(str[i].Trim());
                        if (i == 5) tareWeight = Convert.ToDecimal(str[i].Trim());
                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteLog("OnePlusOne_CP1", "取重错误。错误原因：\n错误原因：" + e.Message);
            }
            //--------------------------------------------------------------------------
            dictParams.Add("IsStable", IsStable.ToString());
            // IsOverLoad and IsBelowLoad are never set from the record, so they always report
            // "False". Weight uses the default decimal format, giving "-1" when nothing was
            // parsed.
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", weight.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
        }
        /// <summary>
        /// 去皮功能函数
        /// </summary>
        /// <param name="rbuf"></param>
        public override void SendTare(string rbuf)
        {
            try
            {
                // Called regardless of isOpen. Only a thrown exception is logged; the SDK's return
                // value changes nothing here.
                int ret = OPO_Tare();
            }
            catch (Exception ex)
            {
                Log.WriteLog("OnePlusOne_CP1", "SendTare 去皮：" + ex.ToString());
            }
        }
        /// <summary>
        /// 清零功能函数
        /// </summary>
        public override void SendZero()
        {
            try
            {
                // As in SendTare, this is called regardless of isOpen, and only an exception is
                // logged.
                int ret = OPO_Zero();
            }
            catch (Exception ex)
            {
                Log.WriteLog(" OnePlusOne_CP1", "SendZero 清零：" + ex.ToString());
            }      
        }

    }
}
