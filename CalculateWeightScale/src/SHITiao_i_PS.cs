/*
 * Weighs through native functions in ShiTiaoPS.dll and uses a plain SerialPort only for a receipt
 * printer. Open and Close call openport and closeport and track the result in IsOpened.
 * GetScaleReturnParams calls read_standard_C, which fills integer weight and tare and returns a
 * status code that decides the sign and the stability, zero, underload and overload flags.
 * SendZero, SendTare and CleanTare call the library's zero and tare functions. Printing is a
 * separate sequence: OpenPrinterInit opens COM4 into SerialPortCurrentInstance, Print writes the
 * rows of an XML layout file to it, and ClosePrinter closes it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO.Ports;
using System.Xml;
namespace CalculateWeightScale
{
    public class SHITiao_i_PS : CalulateWeight 
    {
        public static string ScaleNameType = "石田-i-PS-PC秤*SHITiao_i_PS";
        public static string ScaleTip = "1、对设置项无要求，选秤即可,默认的取重为：COM2\r\n注意：打印使用指令打印，选择COM4";
        #region 变量 dll与C#的数据交换

        /*****************************************************************
*函数名称 :read_standard_C
*函数功能 :C#测试读取重量数据（标定重量）
*输入参数 :Pweight, indata[2]
*输出参数 :
*返 回 值 : value[1]
*备   注 : kg，去皮值
******************************************************************/
        [DllImport("ShiTiaoPS.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int read_standard_C(ref int Pweight, ref int Ptare);

        /*****************************************************************
        *函数名称 :openport
        *函数功能 :打开设备端口
        *输入参数 :无
        *输出参数 :无
        *返 回 值 : 0：失败，1：成功
        *备   注 :
        ******************************************************************/
        [DllImport("ShiTiaoPS.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int openport();

        /*****************************************************************
        *函数名称 :closeport
        *函数功能 :关闭称端口
        *输入参数 :无
        *输出参数 :无
        *返 回 值 : 无
        *备   注 :
        ******************************************************************/
        [DllImport("ShiTiaoPS.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void closeport();

        /*****************************************************************
        *函数名称 :setzero
        *函数功能 :称设置零位
        *输入参数 :无
        *输出参数 :无
        *返 回 值 : 0：失败，1：成功
        *备   注 :
        ******************************************************************/
        [DllImport("ShiTiaoPS.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int setzero();

        /*****************************************************************
        *函数名称 :settare
        *函数功能 :称去皮
        *输入参数 :无
        *输出参数 :无
        *返 回 值 :0：失败，1：成功
        *备   注 :
        ******************************************************************/
        [DllImport("ShiTiaoPS.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int settare();

        /*****************************************************************
        *函数名称 :start_adcheck
        *函数功能 :开始校准
        *输入参数 :无
        *输出参数 :无
        *返 回 值 :0：失败，1：成功
        *备   注 : 
        ******************************************************************/
        [DllImport("ShiTiaoPS.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int start_adcheck();

        public int returnValues;
        #endregion

        #region 秤操作
        /// <summary>
        /// 界面控制初始化
        /// </summary>
        /// <param name="ControlParams"></param>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Every key is added with Add, so ControlParams must not already contain any of them.
            // All panels, flags, tare fields and the clear-tare button are enabled.
            ControlParams.Add("PanelWeightState", "true");
            ControlParams.Add("PanelWeightData", "true");
            ControlParams.Add("PanelWeightButton", "true");
            ControlParams.Add("lblWeightState", "true");
            ControlParams.Add("plStable", "true");      //稳定状态
            ControlParams.Add("lblStable", "true");
            ControlParams.Add("plZero", "true");       //零位标志
            ControlParams.Add("lblZero", "true");
            ControlParams.Add("plSuttle", "true");     //皮重标志
            ControlParams.Add("lblSuttle", "true");
            ControlParams.Add("lblScaleWeight", "true");
            ControlParams.Add("lblNumScaleWeight", "true");
            ControlParams.Add("lblTareWeight", "true");
            ControlParams.Add("lblNumTareWeight", "true");
            ControlParams.Add("btnRefWeight", "false");    //手动取重按钮
            ControlParams.Add("SendZero", "true");       //清零按钮
            ControlParams.Add("SendTare", "true");       //去皮按钮
            ControlParams.Add("CleanTare", "true");     //去皮按钮
            ControlParams.Add("Interval", "100");        //读取频率
        }
        /// <summary>
        /// 开启端口
        /// </summary>
        public override void Open()
        {
            try
            {
                // IsOpened becomes true only when openport returns 1. Any other value leaves it
                // false, so the next Open tries again.
                if (!this.IsOpened)
                {
                    //如果端口没有开放，开启端口
                    IsOpened = (openport() == 1);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("\n请求打开端口过程出错。\n错误原因：" + ex.Message, "");
            }
        }
        /// <summary>
        /// 关闭端口
        /// </summary>
        public override void Close()
        {
            try
            {
                if (this.IsOpened)
                {
                    //如果端口开放，关闭端口
                    closeport();
                    // closeport returns nothing, so IsOpened is cleared without a status check.
                    this.IsOpened = false;
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("\n请求关闭端口过程出错。\n错误原因：" + ex.Message, "");
            }
        }
        /// <summary>
        /// 获取称的返回参数
        /// </summary>
        /// <param name="dictParams"></param>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            Decimal translatedValue = new Decimal(0), resultValue = new Decimal(0);
            bool isStable = false,isZero =false, isSuttle =false, overLoad = false, belowLoad = false;
            string OutPut_Str = string.Empty;
           
            //取得去皮值
            int result_m = 0;
            //取得重量值
            int result_w = 0;
            //标志位
            int sign_Weight =0;
            dictParams = new Dictionary<string, string>();
            try
            {
                // read_standard_C fills weight and tare as whole numbers through the ref arguments
                // and returns a status code. Every flag below comes from that code, and zero also
                // checks result_w.
                sign_Weight = read_standard_C(ref result_w, ref result_m);
                // Multiplying by 0.001 gives thousandths, e.g. result_w 1250 becomes 1.250. The
                // product is a double, which is then converted to decimal.
                resultValue = Convert.ToDecimal(result_w * 0.001);
                translatedValue = Convert.ToDecimal(result_m * 0.001);
                // For these six status codes the weight is reported negative, e.g. result_w 500
                // with code 117 gives -0.500. The tare is never negated.
                if(sign_Weight == 116 || sign_Weight == 117 || sign_Weight == 100 || sign_Weight == 101 || sign_Weight == 102 || sign_Weight == 103 )
                {
                    resultValue = Convert.ToDecimal(result_w * (-0.001));
                }
                //是否稳定 ?
                if (sign_Weight == 65 || sign_Weight == 81 || sign_Weight == 97 || sign_Weight == 117 || sign_Weight == 101)
                {
                    isStable = true;
                }
                else
                {
                    isStable = false;
                }
                //是否零位
                if (sign_Weight == 81 || sign_Weight == 97)
                {
                    if (result_w == 0)
                    {
                        isZero = true;
                    }
                    else
                    {
                        isZero = false;
                    }
                }

                //是否欠载
                belowLoad = sign_Weight == 71 || sign_Weight == 70 ? true : false;
                ////是否超重
                overLoad = sign_Weight == 312 ? true : false;
            }
            catch (Exception ex)
            {
                // On an exception, such as DllNotFoundException, the flags keep the values reached
                // so far. The log line records the raw weight, the converted weight and IsOpened.
                OutPut_Str = "异常:" + ex.Message.ToString();
                Log.WriteLog("SHITiao_i_PS", result_w.ToString() + "zhong:" + resultValue.ToString() + "isOpen:" + this.IsOpened.ToString());
            }

            //返回给界面的参数
            this.WeightOut = Convert.ToDecimal(resultValue);
            dictParams.Add("IsStable", isStable.ToString());          //稳定状态
            dictParams.Add("IsZero", isZero.ToString());            //零位状态           
            dictParams.Add("IsSuttle", isSuttle.ToString());         //皮重状态
            dictParams.Add("IsOverLoad", overLoad.ToString());       //超重STEF
            dictParams.Add("IsBelowLoad", belowLoad.ToString());      //失重STEF
            // Weight and tare are formatted with three decimals to match the thousandths
            // resolution. Tare comes from the value read into result_m.
            dictParams.Add("Weight", resultValue.ToString("f3"));        //当前净重
            dictParams.Add("TareWeight", translatedValue.ToString("f3"));      //皮重
            dictParams.Add("ErrorMessage", this.MessageOut);      //错误信息输出
        }

        /// <summary>
        /// 清零
        /// </summary>
        public override void SendZero()
        {
            int result =0;
            try
            {
                result =setzero();
                if (result != 0)
                {
                    Log.WriteLog("SHITiao_i_PS", "SendZero 返回清零状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("SHITiao_i_PS", "SendZero ：" + ex.ToString());

            }
        }

        /// <summary>
        /// 去皮
        /// </summary>
        /// <param name="rbuf"></param>
        public override void SendTare(string rbuf)
        {
            int result = 0;
            try
            {
                result = settare();
                if (result != 0)
                {
                    Log.WriteLog("SHITiao_i_PS", "SendTare 返回去皮状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("SHITiao_i_PS", "SendTare ：" + ex.ToString());

            }
        }

        /// <summary>
        /// 取消去皮
        /// </summary>
        /// <param name="rbuf"></param>
        public override void CleanTare(string rbuf)
        {
            int result = 0;
            try
            {
                // Clearing the tare calls settare, the same native function SendTare uses.
                result = settare();
                if (result != 0)
                {
                    Log.WriteLog("SHITiao_i_PS", "CleanTare 返回清皮状态：失败");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("SHITiao_i_PS", "CleanTare ：" + ex.ToString());

            }
        }
        #endregion

        #region 打印

        public override void OpenPrinterInit()
        {
            try
            {
                // A new SerialPort is created on every call, with COM4, 115200 baud, no parity, 8
                // data bits and one stop bit fixed in code. These settings do not come from
                // PortName or BaudRate.
                this.SerialPortCurrentInstance = new SerialPort("COM4", 115200, Parity.None, 8, StopBits.One);
                if (!this.SerialPortCurrentInstance.IsOpen)
                {
                    this.SerialPortCurrentInstance.Open();
                }
                // This second IsOpen check only logs; if Open throws, for example because the port
                // is busy or missing, the catch handles it instead.
                if (!this.SerialPortCurrentInstance.IsOpen)
                {
                    Log.WriteLog("SHITiao_i_PS", "OpenPrinterInit 返回打印状态：失败");

                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("SHITiao_i_PS", "OpenPrinterInit ：" + ex.ToString());

            }
        }


        public override void ClosePrinter()
        {
            try
            {
                // With no port object the IsOpen check throws, and the catch logs it.
                if (this.SerialPortCurrentInstance.IsOpen)
                {
                    this.SerialPortCurrentInstance.Close();
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("SHITiao_i_PS", "ClosePrinter ：" + ex.ToString());

            }
        }

      

        public override void Print(Dictionary<string, string> printParams)
        {
            // charWidth and panelWidth must be present and numeric. A missing key throws
            // KeyNotFoundException and bad text throws FormatException; Print has no catch, so
            // either exception reaches the caller before anything is printed.
            int charWidth = int.Parse(printParams["charWidth"].ToString());
            int panelWidth = int.Parse(printParams["panelWidth"].ToString());
            byte[] printByte;


            string fileName = printParams["PrintXmlName"].ToString();
            XmlDocument xmlDoc = new XmlDocument();
            // With XmlResolver set to null, Load does not fetch external DTDs or entities that the
            // layout file references.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(fileName);
            XmlElement ele = xmlDoc.DocumentElement;

            // GetElementsByTagName returns every "ele" element at any depth in document order, and
            // that order is the print order.
            XmlNodeList nodes = ele.GetElementsByTagName("ele");

            // Each write needs the port that OpenPrinterInit opened; writing to a closed port
            // throws, and the exception leaves Print.
            foreach (XmlNode node in nodes)
            {
                string row = ((XmlElement)node).GetAttribute("row");
                string cellText = ((XmlElement)node).InnerText;
                // A QRCodeFile row prints nothing. A blank path skips to the next element, and a
                // non-blank path falls out of the if without writing.
                if (row == "QRCodeFile")
                {
                    string strFilePath = ((XmlElement)node).InnerText;
                    if (string.IsNullOrWhiteSpace(strFilePath))
                    {
                        continue;
                    }
                }
                else if (row == "br")
                {
                    // A br row writes only a line break, which prints an empty line.
                    this.SerialPortCurrentInstance.Write("\r\n");
                }
                else
                {

                    //目前使用GBK编码打印，GBK编码内容占2个字节，所以打印时需要将此转换为byte；

                    printByte = System.Text.Encoding.Default.GetBytes(cellText);

                    // Write(byte[]) sends the encoded bytes unchanged, whereas Write(string) would
                    // re-encode the text with the port's own Encoding.
                    this.SerialPortCurrentInstance.Write(printByte, 0, printByte.Length);
                    this.SerialPortCurrentInstance.Write("\r\n");
                }
            }
            // When Print_Cut is "1", the three fixed bytes are sent after every row has been
            // written.
            if (Print_Cut == "1")
            {
                byte[] sendJianqie = new byte[] { 0X1D, 0X56, 0X01 };
                this.SerialPortCurrentInstance.Write(sendJianqie, 0, sendJianqie.Length);
            }
        }
        #endregion
    }
}
