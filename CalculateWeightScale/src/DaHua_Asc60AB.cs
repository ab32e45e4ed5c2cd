/*
 * Drives a price scale over a serial port and parses the weight text that the scale sends back.
 * ScaleInit turns a string array of [baud rate, data bits, port name, stop-bit code, parity code]
 * into base-class port settings. Open builds and opens a SerialPort from those settings, and
 * SendFirstCommandToScale writes a one-character request through SendDataToScale.
 * GetScaleReturnParams then drains whatever text has arrived, hands it to GetWeight, and reports
 * the weight and status flags in a string dictionary. Reading depends on Open having created
 * SerialPortCurrentInstance, and Open depends on ScaleInit having filled the settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;

namespace CalculateWeightScale
{
    public class DaHua_Asc60AB : CalulateWeight
    {
        /// <summary>
        /// Display name and class name joined by '*'.
        /// </summary>
        public static string ScaleNameType = "大华-ASC-60AB-计价秤*DaHua_Asc60AB";
        /// <summary>
        /// The settings this hint lists match the values that defaultArguments returns.
        /// </summary>
        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、数据位：8位\r\n4、停止位：1个\r\n5、奇偶校验：无";
        /// <summary>
        /// Set true each time a reply of ten or more characters parses, and false when reading or
        /// parsing throws; a short or empty read leaves it as it was.
        /// </summary>
        public bool IsStable;
        /// <summary>
        /// No code in this class assigns tareWeight, IsZero, IsSuttle, IsOverLoad or IsBelowLoad,
        /// so GetScaleReturnParams reports whatever other code put in them, by default 0 and false.
        /// </summary>
        public decimal tareWeight;
        public bool IsZero;
        public bool IsSuttle;
        public bool IsOverLoad;
        public bool IsBelowLoad;
        public string SaveData = "";
        public DaHua_Asc60AB() { }
     
        /// <summary>
        /// A new dictionary is built on each call. The StopLength "1" and OddEven "0" codes are
        /// codes that ScaleInit maps to StopBits.One and Parity.None.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> defaultArgu = new Dictionary<string, string>();
            defaultArgu.Add("WeighPort", "COM1");
            defaultArgu.Add("BaudRate", "9600");
            defaultArgu.Add("DataLength", "8");
            defaultArgu.Add("StopLength", "1");
            defaultArgu.Add("OddEven", "0");
            return defaultArgu;
        }
        /// <summary>
        /// 秤界面UI控制参数，供主程序调用，比如DA_ASC_60AB按钮显示与否，label是否显示等
        /// </summary>
        /// <param name="ControlParams">输出参数</param>
        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Dictionary.Add throws ArgumentException on a key that already exists, so
            // ControlParams must arrive without any of these keys. Every value is text, including
            // the Interval number.
            ControlParams.Add("PanelWeightState","true");
            ControlParams.Add("PanelWeightData","true");
            ControlParams.Add("PanelWeightButton","true");
            ControlParams.Add("lblWeightState","true");
            ControlParams.Add("plStable","true");      //稳定状态
            ControlParams.Add("lblStable","true");
            ControlParams.Add("plZero","false");       //零位标志
            ControlParams.Add("lblZero","false");
            ControlParams.Add("plSuttle","false");     //皮重标志
            ControlParams.Add("lblSuttle","false");
            ControlParams.Add("lblScaleWeight","true");
            ControlParams.Add("lblNumScaleWeight","true");
            ControlParams.Add("lblTareWeight","false");
            ControlParams.Add("lblNumTareWeight","false");
            ControlParams.Add("btnRefWeight","false");    //手动取重按钮
            ControlParams.Add("SendZero","true");       //清零按钮
            ControlParams.Add("SendTare","true");       //去皮按钮
            ControlParams.Add("CleanTare","false");     //去皮按钮
            ControlParams.Add("Interval","200");        //读取频率
        }

        /// <summary>
        /// 初始化秤，设置相关值
        /// </summary>
        /// <param name="comParams"></param>
        /// <returns></returns>
        public override void ScaleInit(string[] comParams)
        {
            // A null array is only logged here. The indexing below then throws
            // NullReferenceException, the catch logs it again, and every port setting keeps its
            // earlier value.
            if (comParams==null)
            {
                Log.WriteLog("大华-ASC-60AB的ScaleInit：", "初始参数为空");
            }
            try
            {
                // Convert.ToInt32 throws on non-numeric text. Because the assignments run in
                // order, a bad data-bits value leaves the new baud rate already stored while the
                // later settings stay unchanged.
                this.BaudRate = Convert.ToInt32(comParams[0].ToString());//波特率
                this.DataBits = Convert.ToInt32(comParams[1].ToString());//数据位：8位
                this.PortName = Convert.ToString(comParams[2].ToString()); //端口名称
                string strStopBits = Convert.ToString(comParams[3].ToString());  //停止位
                string strMyparity = Convert.ToString(comParams[4].ToString());   //奇偶校验
                // Unknown stop-bit codes fall back to StopBits.One, the same as code "0" (the port
                // refuses None).
                switch (strStopBits)
                {
                    case "0":
                        this.StopBits = StopBits.One;
                        break;
                    case "1":
                        this.StopBits = StopBits.One;
                        break;
                    case "2":
                        this.StopBits = StopBits.Two;
                        break;
                    case "3":
                        this.StopBits = StopBits.OnePointFive;
                        break;
                    default:
                        this.StopBits = StopBits.One;
                        break;
                }
                // Parity codes "0" to "4" map to None, Odd, Even, Mark and Space; any other text,
                // such as "5" or "", gives None.
                switch (strMyparity)
                {
                    case "0":
                        this.MyParity = Parity.None;
                        break;
                    case "1":
                        this.MyParity = Parity.Odd;
                        break;
                    case "2":
                        this.MyParity = Parity.Even;
                        break;
                    case "3":
                        this.MyParity = Parity.Mark;
                        break;
                    case "4":
                        this.MyParity = Parity.Space;
                        break;
                    default:
                        this.MyParity = Parity.None;
                        break;
                }
                
            }
            catch (Exception ex)
            {
                Log.WriteLog("大华-ASC-60AB", "ScaleInit: " + ex.ToString());
            }

        }
        /// <summary>
        /// 向称发送第一个命令
        /// </summary>
        public override void SendFirstCommandToScale()
        {
            // The request is the single character P encoded with Encoding.Default. Its reply is
            // not read here; GetScaleReturnParams collects it later.
            byte[] bData = System.Text.Encoding.Default.GetBytes ("P");
            SendDataToScale(bData);
        }

        public override void SendDataToScale(byte[] buffer)
        {
            try
            {
                // Writes are skipped while IsOpened is false, so sending before Open does nothing
                // and raises nothing.
                if (this.IsOpened)
                {
                    this.SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                Log.WriteLog("大华-ASC-60AB的发送命令状态：", "命令发送失败"+buffer);
            }
        }

        /// <summary>
        /// 打开端口
        /// </summary>
        public override void Open()
        {
            // A new SerialPort is built only while IsOpened is false, so an open port is kept.
            try
            {
                //判断如果端口没打开
                if (!this.IsOpened)
                {
                    //创建一个SerialPort类
                    this.SerialPortCurrentInstance = new SerialPort(this.PortName, this.BaudRate, this.MyParity, this.DataBits, this.StopBits);
                    //打开端口
                    this.SerialPortCurrentInstance.Open();
                    // IsOpened mirrors the port's own IsOpen. If Open throws, IsOpened stays false
                    // and the next call builds a fresh SerialPort.
                    this.IsOpened = this.SerialPortCurrentInstance.IsOpen;
                }
                // Logs the outcome and all port settings, even when the port was already open.
                Log.WriteLog("大华-ASC-60AB", "请求打开端口状态：" + this.IsOpened + " " + this.PortName + " " + this.BaudRate + " " + this.MyParity + " " + this.DataBits + " " + this.StopBits);
            }
            catch (Exception ex)
            {
                Log.WriteLog("大华-ASC-60AB", "Open打开异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 关闭端口
        /// </summary>
        public override void Close()
        {
            try
            {
                //判断端口是否是开着的
                if (this.IsOpened)
                {
                    //关闭端口
                    this.SerialPortCurrentInstance.Close();
                    // After Close, IsOpen is false, so IsOpened becomes false and a later Open
                    // creates a new port object.
                    this.IsOpened = this.SerialPortCurrentInstance.IsOpen;
                }
            }
            catch
            {
                Log.WriteLog("大华-ASC-60AB的关闭串口：", this.IsOpened.ToString());
            }
        }


        /// <summary>
        /// 从秤中取得重量,一般用于检验重量使用
        /// </summary>
        /// <returns></returns>
        private decimal GetWeight(string resultByte)
        {
            decimal result = new decimal(0);
            string integerPart = string.Empty;
            string fractionPart = string.Empty;
            string weightText = string.Empty;
            string weightDigits = string.Empty;
            try
            {
                // Only the first seven characters carry the weight. After spaces are trimmed, the
                // digit count decides where the decimal point goes, and the last two digits are
                // always the fraction. Substring throws on text shorter than seven characters,
                // which the caller prevents with its ten-character check.
                weightDigits = resultByte.Substring(0, 7).Trim();
                // Three digits, e.g. "125", become "1.25".
                if (weightDigits.Length == 3)
                {
                    integerPart = weightDigits.Substring(0, 1);
                    fractionPart = weightDigits.Substring(1, 2);
                    weightText = integerPart + "." + fractionPart;
                    result = Convert.ToDecimal(weightText);
                }
                // Four digits, e.g. "1250", become "12.50" and then 12.50. Other lengths, such as
                // "5" or "12345", match neither case and leave the result at 0.
                if (weightDigits.Length == 4)
                {
                    integerPart = weightDigits.Substring(0, 2);
                    fractionPart = weightDigits.Substring(2, 2);
                    weightText = integerPart + "." + fractionPart;

                    result = Convert.ToDecimal(weightText);
                }
                Log.WriteLog("大华-ASC-60AB", "重量: " + result.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteLog("大华-ASC-60AB", "1111: " + ex.ToString());
                // The rethrow lets GetScaleReturnParams catch the error and clear IsStable.
                throw;
            }

            return result;
        }
        /// <summary>
        /// 从秤获取返回参数
        /// </summary>
        /// <param name="dictParams"></param>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            string message = string.Empty;
            dictParams = new Dictionary<string, string>();
            try
            {
                // ReadExisting returns everything buffered without waiting, which may be several
                // replies or part of one; GetWeight looks only at the start. If Open never created
                // the port, this call throws and the catch clears IsStable.
                string resultCommand = SerialPortCurrentInstance.ReadExisting();
                Log.WriteLog("大华-ASC-60AB", "获取数据:" + resultCommand);
                if (!string.IsNullOrEmpty(resultCommand) && resultCommand.Length >= 10)
                {
                    // When the reply is short or parsing throws, WeightOut keeps its old value, so
                    // the dictionary repeats the last good weight.
                    this.WeightOut = GetWeight(resultCommand);
                    // Stability is set on each reply that parses; one that does not parse clears it
                    // in the catch below.
                    this.IsStable = true;
                }
                else
                {
                    // A short or empty read pauses the calling thread for 100 ms. The dictionary
                    // is still filled and returned afterwards.
                    System.Threading.Thread.Sleep(100);
                }

            }
            catch (Exception ex)
            {
                Log.WriteLog("大华-ASC-60AB", "GetScaleReturnParams: " + ex.ToString());
                this.IsStable = false;

            }
            //返回给界面的参数
            dictParams.Add("IsStable", this.IsStable.ToString());          //稳定状态
            dictParams.Add("IsZero", this.IsZero.ToString());            //零位状态           
            dictParams.Add("IsSuttle", this.IsSuttle.ToString());         //皮重状态
            dictParams.Add("IsOverLoad", this.IsOverLoad.ToString());       //超重STEF
            dictParams.Add("IsBelowLoad", this.IsBelowLoad.ToString());      //失重STEF
            dictParams.Add("Weight", this.WeightOut.ToString());        //当前称重
            dictParams.Add("TareWeight", this.tareWeight.ToString());      //扣重
            // MessageOut is not set in this class.
            dictParams.Add("ErrorMessage", this.MessageOut);      //错误信息输出
        }


    }
   
}
