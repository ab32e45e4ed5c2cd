/*
 * Controls a price-computing scale through pcboxdllv1.dll, which opens a port by its number and
 * returns weights as integers along with a status code. ScaleInit stores the port name and baud
 * rate, Open turns the port name into a number and opens the port, and Close closes it. The isOpen
 * field decides whether Open and Close do anything. GetScaleReturnParams divides the integer net
 * and tare values by 1000 and maps status 3 to overload. SendTare and SendZero call the native
 * tare and zero commands.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;



namespace Km_CalculateWeightScale.Km_ScaleAll
{
    public class RongDa_PC : CalulateWeight
    {


        public static string ScaleNameType = "容大-计价秤*RongDa_PC";

        public static string ScaleTip = "1、端口默认为COM4，可根据情况自行选择\r\n2、波特率：9600\r\n3、其他设置无要求\r\n注意：打印使用指令打印，可根据情况自行选择";
        
        #region 构造Form动态参数字典
        //构造Form动态界面参数字典
        public static Dictionary<string, string> defaultArguments()
        {
            // Open turns the "WeighPort" text into a port number, so it must start with three
            // characters followed by digits, as in "COM4". The baud rate is logged but never
            // passed to the native library.
            Dictionary<string, string> arguments = new Dictionary<string, string>();
            //端口
            arguments.Add("WeighPort", "COM4");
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
        //打开端口 
        [DllImport("pcboxdllv1.dll")]
        public static extern int pcbox_InitAndOpenComm(int comn);
        //关闭端口 
        [DllImport("pcboxdllv1.dll")]
        public static extern int pcbox_CloseComm();
        //去皮 
        [DllImport("pcboxdllv1.dll")]
        public static extern void pcbox_tare();
        //清零  
        [DllImport("pcboxdllv1.dll")]
        public static extern void pcbox_zero();
        //清皮  
        [DllImport("pcboxdllv1.dll")]
        public static extern void pcbox_reset();
        //读取电子秤重量信息
        [DllImport("pcboxdllv1.dll")]
        public static extern int pcbox_GetWeight(
            ref int NetWeight, //净重
            ref int TareWeight, //皮重
            ref int IsStable,   //是否稳定
            ref int AtZero,     //是否零位
            ref int AtTare      //是否去皮
            );
       
        /// <summary>
        /// Records whether pcbox_InitAndOpenComm succeeded. It is separate from the inherited
        /// IsOpened, which this class does not update.
        /// </summary>
        public bool isOpen = false;
		#endregion

        public RongDa_PC()
        { }

        #region 重载内容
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
            // state panel and flag labels are disabled, even though stable and overload values are
            // reported. The button panel is shown, but each of its buttons is disabled.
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
            // catch sets Returns to -1.
            if (comParams == null)
            {
                Km_ScaleLog.WriteLog("RongDa_PC的ScaleInit：", "初始参数为空", null);
                Messages = "RongDa_PC的ScaleInit：初始参数为空";
                Returns = -1;
            }
          
            try
            {
				BaudRate = System.Convert.ToInt32(comParams[0].ToString());
                DataBits = System.Convert.ToInt32(comParams[1].ToString());
                PortName = System.Convert.ToString(comParams[2].ToString());
                // These converted values are discarded. Still, an array with fewer than five
                // entries throws here and sets Returns to -1.
                System.Convert.ToString(comParams[3].ToString());
                System.Convert.ToString(comParams[4].ToString());
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("RongDa_PC", "ScaleInit: " + ex.ToString(), null);
                Messages = "RongDa_PC的ScaleInit：" + ex.ToString();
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
                if (!isOpen)
                {
                    // The characters after the first three become the port number: "COM4" gives 4
                    // and "COM10" gives 10. A name with no digits there throws a FormatException
                    // into the catch.
                    int IsStable = Convert.ToInt32(PortName.Substring(3));
                    // Only a return value of exactly 1 counts as open. Any other value leaves
                    // isOpen false, so a later Open call tries again.
                    isOpen = pcbox_InitAndOpenComm(IsStable) == 1 ? true : false;
                   
                    Km_ScaleLog.WriteLog("RongDa_PC", "请求打开端口状态：" + PortName + BaudRate, null);
                    if (!isOpen)
                    {
                        Messages = "RongDa_PC请求打开端口失败：" + PortName+BaudRate;
                        Returns = -1;
                    }
                    else
                    {
                        Messages = "RongDa_PC请求打开端口成功：" + PortName+BaudRate;
                        Returns = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("RongDa_PC", "请求打开端口状态异常：" + isOpen.ToString() + ex.Message, null);
                Messages = "RongDa_PC请求打开端口状态异常：" + isOpen.ToString() + ex.Message;
                Returns = -1;
            }
        }



        //关闭
        public override void Close()
        {
            Messages = "";
            Returns = 1;
            Km_ScaleLog.WriteLog("RongDa_PC", "CloseBegin", null);
            try
            {
                // The return value of pcbox_CloseComm is not read, so isOpen is cleared whenever
                // the call does not throw.
                if (isOpen == true)
                {
                    pcbox_CloseComm();
                    isOpen = false;
                    Km_ScaleLog.WriteLog("RongDa_PC", "Close关闭成功", null);
                    Messages = "RongDa_PC请求关闭端口成功";
                    Returns = 1;
                }
            }
            catch (Exception ex)
            {
                this.MessageOut += "\n请求关闭端口过程出错。\n错误原因：" + ex.Message;
                Km_ScaleLog.WriteLog("RongDa_PC", "请求打开端口异常" + ex.Message, null);
                Messages = "RongDa_PC请求打开端口异常：" + ex.Message;
                Returns = -1;
            }

            Km_ScaleLog.WriteLog("RongDa_PC", "CloseEnd", null);
        }



        //取重
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            Messages = "";
            Returns = 1;
            decimal outOfweight = 0.000M;
            // Every completed native call overwrites decWeight, so -1 remains only when an
            // exception is thrown before that point.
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
                int intNetWeight = 0; //当前的净重值
                int outWeightOfSkin = 0; //当前的皮重值
                int outWeightOfStable = 0; //是否稳定
                int TAtZero = 0; //是否零位
                int TAtTare = 0; //是否去皮
                int intCommandStatus = 0; //命令返回的结果
                intCommandStatus = pcbox_GetWeight(
                    ref intNetWeight, 
                    ref outWeightOfSkin, 
                    ref outWeightOfStable,
                    ref TAtZero, 
                    ref TAtTare
                    );

                // Status 1 means the integers are valid, in thousandths. For example, a net of
                // 1250 and a tare of 200 give 1.25 and 0.2.
                if (intCommandStatus == 1)
                {
                    decWeight = Convert.ToDecimal(intNetWeight) / 1000;
                    outOfweight = Convert.ToDecimal(outWeightOfSkin) / 1000;
                    // Stable comes from the native stable flag. The native zero and tare
                    // flags are read but not passed on.
                    blIsStable = outWeightOfStable != 0;
                }
                else
                {
                    // Any other status reports a weight of 0 and a tare of 0. Status 3 also sets
                    // the overload flag.
                    decWeight = 0.000M;
                    if (intCommandStatus == 3)
                    {
                        blIsOverLoad = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("RongDa_PC", "GetScaleReturnParams方法电子秤称重："+ strTrueWeight + ex.Message, null);
                Messages = "RongDa_PCGetScaleReturnParams方法，电子秤称重：" + strTrueWeight + ex.Message;
                Returns = -1;
            }
            // The zero, net and below-load flags stay false on every path.
            dictParams.Add("IsStable", blIsStable.ToString());
            dictParams.Add("IsZero", blIsZero.ToString());
            dictParams.Add("IsSuttle", blIsSuttle.ToString());
            dictParams.Add("IsOverLoad", blIsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", blIsBelowLoad.ToString());
            dictParams.Add("Weight", decWeight.ToString());
            dictParams.Add("TareWeight", outOfweight.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
        }



        //去皮
        public override void SendTare(string rbuf)
        {
            Messages = "";
            Returns = 1;
            try
            {
                // The rbuf argument is not sent. The native call returns nothing, so Returns
                // becomes -1 only when it throws.
                pcbox_tare();
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Messages = "RongDa_PC去皮异常:" + ex.Message.ToString();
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
                // Like tare, the zero command returns nothing, and Returns reflects only whether
                // the call threw.
                pcbox_zero();
                Messages = "";
                Returns = 1;
            }
            catch (Exception ex)
            {
                Messages = "RongDa_PC清零异常:" + ex.Message.ToString();
                Returns = -1;
            }
        }
        #endregion
    }
}
