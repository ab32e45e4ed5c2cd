/*
 * Reads a serial-port scale by polling. GetScaleReturnParams writes a fixed query frame, waits,
 * and reads whatever text has arrived. It hands that text to GetWeight, which hex-encodes it,
 * prepends any partial fragment kept from the previous poll in SaveData, and parses the newest
 * complete frame into weight, tare and flag fields. ScaleInit sets the port name, baud rate, data
 * bits, stop bits and parity that Open uses to build the SerialPort. SendZero and SendTare write
 * fixed command frames through SendDataToScale, which writes only while the port is open.
 */
using Quanerel.Core;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Timers;


namespace CalculateWeightScale
{
     class PuRuiXun_AW100 : CalulateWeight
    {
         public static string ScaleNameType = "普瑞逊-AW100-PC秤*PuRuiXun_AW100";

         public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、数据位：8位\r\n4、停止位：1个\r\n5、奇偶校验：无";

      

        /// <summary>
        /// GetScaleReturnParams copies these fields into its result. GetWeight updates IsStable,
        /// IsZero, IsSuttle and tareWeight, while IsOverLoad and IsBelowLoad keep their default
        /// false in this class.
        /// </summary>
        public bool IsStable;
        public decimal tareWeight;
        public bool IsZero;
        public bool IsSuttle;
        public bool IsOverLoad;
        public bool IsBelowLoad;


        public PuRuiXun_AW100()
        {
        }

        /// <summary>
        /// Under ScaleInit's mapping, StopLength 1 gives StopBits.One and OddEven 0 gives
        /// Parity.None.
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            return new Dictionary<string, string>()
            {
               {"WeighPort","COM1"},
               {"BaudRate","9600"},
               {"DataLength","8"},
               {"StopLength","1"},
               {"OddEven","0" }
            };
        }

        public override void UIControl(Dictionary<string, string> ControlParams)
        {
            // Dictionary.Add throws ArgumentException if any of these keys is already present, so
            // the caller must pass a dictionary without them.
            ControlParams.Add("PanelWeightState", "true");
            ControlParams.Add("PanelWeightData", "true");
            ControlParams.Add("PanelWeightButton", "true");
            ControlParams.Add("lblWeightState", "true");
            ControlParams.Add("plStable", "true");
            ControlParams.Add("lblStable", "true");
            ControlParams.Add("plZero", "false");
            ControlParams.Add("lblZero", "false");
            ControlParams.Add("plSuttle", "false");
            ControlParams.Add("lblSuttle", "false");
            ControlParams.Add("lblScaleWeight", "true");
            ControlParams.Add("lblNumScaleWeight", "true");
            ControlParams.Add("lblTareWeight", "false");
            ControlParams.Add("lblNumTareWeight", "false");
            ControlParams.Add("btnRefWeight", "false");
            ControlParams.Add("SendZero", "true");
            ControlParams.Add("SendTare", "true");
            ControlParams.Add("CleanTare", "false");
            ControlParams.Add("Interval", "150");
        }

        /**
         *@param arguments[]= {波特率，数据位，串口号，停止位，校验位}
         */
        public override void ScaleInit(string[] comParams)
        {
            if (comParams == null)
            {
                Log.WriteLog("普瑞逊-AW100-PC秤的ScaleInit：", "初始参数为空");
            }
            try
            {
                
                // Index order is baud rate, data bits, port name, stop bits, parity. A null or
                // short array throws inside the try and is logged, and properties assigned before
                // the failing index keep their new values.
                BaudRate = Convert.ToInt32(comParams[0].ToString());
                DataBits = Convert.ToInt32(comParams[1].ToString());
                PortName = Convert.ToString(comParams[2].ToString());
                string stopBits = Convert.ToString(comParams[3].ToString());  //停止位
                string myparity = Convert.ToString(comParams[4].ToString());  // 奇偶校验   无校验：0   1:奇校验 2:偶校验 3：标志 4：空
                // Stop bits "0" maps to StopBits.One, and so does any unknown value; SerialPort
                // rejects None when the port is opened.
                switch (stopBits)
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
                        StopBits = System.IO.Ports.StopBits.OnePointFive;
                        break;
                    default:
                        StopBits = System.IO.Ports.StopBits.One;
                        break;
                }

                // Unknown parity codes fall back to None, the same as code 0.
                switch (myparity)
                {
                    case "0":
                        MyParity = System.IO.Ports.Parity.None;
                        break;
                    case "1":
                        MyParity =System.IO.Ports.Parity.Odd;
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
            catch (Exception ex)
            {
                Log.WriteLog("普瑞逊-AW100-PC秤", "ScaleInit: " + ex.ToString()); 
            }
            
        }

        public override void SendDataToScale(byte[] buffer)
        {
            try
            {
                if (IsOpened)
                {
                    // When the port is not open, nothing is written and nothing is logged.
                    SerialPortCurrentInstance.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                Log.WriteLog("普瑞逊-AW100-PC秤的发送命令状态：",  "命令发送失败"+ buffer);
            }
        }



        /// <summary>
        /// A new SerialPort is built only when the port is not already open; otherwise the
        /// current instance is kept.
        /// </summary>
        public override void Open()
        {
            try
            {
                if (!IsOpened)
                {
                    SerialPortCurrentInstance = new System.IO.Ports.SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    SerialPortCurrentInstance.Open();
                    // IsOpened follows the port's own IsOpen; if Open throws, the catch logs it
                    // and IsOpened stays false.
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                }
                Log.WriteLog("普瑞逊-AW100-PC秤", "请求打开端口状态：" +IsOpened+" "+ PortName + " " + BaudRate + " " + MyParity + " " + DataBits + " " + StopBits);
            }
            catch (Exception ex)
            {
                Log.WriteLog("普瑞逊-AW100-PC秤","Open打开异常："+ex.Message);
            }
        }

        public override void Close()
        {
            try
            {
                
                if (IsOpened)
                {
                    SerialPortCurrentInstance.Close();
                    // IsOpened is read back from the port rather than forced to false.
                    IsOpened = SerialPortCurrentInstance.IsOpen;
                   

                }

            }
            catch
            {
                Log.WriteLog("普瑞逊-AW100-PC秤的关闭串口：", IsOpened.ToString());
            }
        }

        /// <summary>
        /// Holds hex text of an incomplete frame from the previous poll; GetWeight prepends it to
        /// the next read, then clears or replaces it.
        /// </summary>
        public string SaveData = "";
        private decimal GetWeight(string resultByte)
        {
            decimal weight = 0;
            string[] temp = null;
            try
            {
               

                //分割成字符，并将字符串数组元素依次放在string字符串数组中
                resultByte = CharTranslateUtil.StringToHex(resultByte);
                Log.WriteLog("普瑞逊-AW100-PC秤", "16进制后: " + resultByte);

                if (SaveData.Length > 0)
                {
                    resultByte = SaveData + resultByte;
                    SaveData = "";
                   
                }
                Log.WriteLog("普瑞逊-AW100-PC秤", "拼接后完整数据resultByte: " + resultByte);
                
                // The hex text is cut at every 'A' and empty pieces are dropped. If no piece
                // remains, mvarDA[0] below throws, the catch logs it, and 0 is returned.
                string[] mvarDA = resultByte.Split(new char[] { 'A' }, StringSplitOptions.RemoveEmptyEntries);

                // A single piece shorter than 44 characters is saved whole for the next poll; the
                // previous WeightOut is returned and IsStable is set true.
                if (mvarDA.Length <= 1 && mvarDA[0].Length < 44)
                {
                    weight = WeightOut;
                    SaveData = mvarDA[0];
                    IsStable = true;
                   
                }
                else
                {
                // Scanning runs from the last piece to the first, so the newest full frame wins.
                // Each shorter piece passed on the way overwrites SaveData. This leaves the piece
                // just after the parsed frame, or mvarDA[0] when no piece reaches 45 characters.
                for (int i = mvarDA.Length - 1; i >= 0; i--)
                {


                    if (mvarDA[i].Length >= 45)
                    {



                        // The 42 characters cut here come from that full-length fragment starting
                        // at offset 1.
                        resultByte = mvarDA[i].Substring(1, 42);
                        Log.WriteLog("普瑞逊-AW100-PC秤", "取1-42位: " + resultByte);

                        #region   //把十六进制字符串转换成字节数组
                        // Each pair of hex characters becomes one byte, so 42 characters give 21
                        // bytes. A non-hex pair throws FormatException, which the outer catch
                        // logs.
                        byte[] nBuf = new byte[resultByte.Length / 2];
                        for (int j = 0; j < (resultByte.Length / 2); j++)
                        {
                            byte nByte = Convert.ToByte(resultByte.Substring((j * 2), 2), 16);
                            nBuf[j] = nByte;
                        }
                        #endregion

                        
                        string weightStr = Encoding.ASCII.GetString(nBuf);

                        // Fields as read here: index 0 is the zero flag, 1 the stable flag, 3 the
                        // tare, 4 the weight. A frame with fewer than five fields throws before
                        // weight or tare is changed.
                        temp = weightStr.Split(new char[] { ',' });
                        weight = Convert.ToDecimal(temp[4]);
                        tareWeight = Convert.ToDecimal(temp[3]); //皮重
                        if ("1".Equals(temp[1]))
                        {
                            IsStable = true;
                        }
                        else
                        {
                            IsStable = false;

                        }

                        
                        // A positive tare marks the reading as net; a zero or negative tare clears
                        // it.
                        if (tareWeight > 0)
                        {
                            //有去皮
                            IsSuttle = true;
                        }
                        else
                        {
                            IsSuttle = false;
                        }

                        // Zero is reported for weight 0, for a weight that cancels the tare (tare
                        // 0.5 plus weight -0.5 is 0), or when field 0 is "1". Both branches break,
                        // so at most one frame is parsed per call.
                        if (weight == 0 || (tareWeight + weight == 0) || "1".Equals(temp[0]))
                        {
                            IsZero = true;
                            break;
                        }
                        else
                        {
                            IsZero = false;
                            break;
                        }

                    }
                    else
                    {
                        SaveData = mvarDA[i];
                    }


                }
                }
             


                // temp is still null when no frame was parsed, so the previous WeightOut is
                // returned instead of 0.
                if (temp == null)
                {
                    weight = WeightOut;
                }
                Log.WriteLog("普瑞逊-AW100-PC秤", "重量: " + weight.ToString() +" 皮重："+ tareWeight.ToString()+"稳定位："+ (temp != null ? temp[1] : "")+ "零位："+ (temp != null ? temp[0] : ""));

            }
            catch (Exception Ex)
            {
                Log.WriteLog("普瑞逊-AW100-PC秤", "1111: " + Ex.ToString());
            }
            return weight;

        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            String sMessage = string.Empty;

            dictParams = new Dictionary<string, string>(); ;

            try
            {
                byte[] QueryData = new byte[] { 0x0A, 0x57, 0x0D, 0x35, 0x3A, 0x0D, 0x03 };

                this.SendDataToScale(QueryData);

                //开始取重
                System.Threading.Thread.Sleep(100);
                // ReadExisting returns whatever is buffered, which may be part of a frame or
                // several frames; GetWeight handles both through SaveData. If the port is not
                // open, this read throws and the catch logs it.
                string ResultBUf = this.SerialPortCurrentInstance.ReadExisting();
                Log.WriteLog("普瑞逊-AW100-PC秤", "获取数据:" + ResultBUf);
                if (!String.IsNullOrEmpty(ResultBUf))
                {
                    WeightOut = GetWeight(ResultBUf);
                   
                }
                else
                {
                    // An empty read leaves WeightOut and every flag unchanged.
                    System.Threading.Thread.Sleep(100);
                }
               

            }
            catch (Exception ex)
            {
                Log.WriteLog("普瑞逊-AW100-PC秤", "GetScaleReturnParams: " + ex.ToString());
            }

            // The dictionary is filled after the catch, so a failed poll still returns the last
            // known weight, tare and flags.
            dictParams.Add("IsStable", this.IsStable.ToString());
            dictParams.Add("IsZero", this.IsZero.ToString());
            dictParams.Add("IsSuttle", this.IsSuttle.ToString());
            dictParams.Add("IsOverLoad", this.IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", this.IsBelowLoad.ToString());
            dictParams.Add("Weight", this.WeightOut.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);

        }


        public override void SendZero()
        {
            byte[] bytZero = new byte[] { 0x0A, 0x44, 0x5A, 0x31, 0x3E, 0x0D, 0x03 };
            try
            {
                // SendDataToScale catches and logs write errors itself and skips the write while
                // the port is closed.
                this.SendDataToScale(bytZero);
            }
            catch(Exception Ex)
            {
                Log.WriteLog("太航ASC-L-Pos", "SendZero 清零：" + Ex.ToString());
            }

        }

        public override void SendTare(string rbuf)
        {
            // The rbuf argument is ignored; the same tare frame is sent on every call.
            byte[] bytSetTare = new byte[] { 0x0A, 0x44, 0x54, 0x31, 0x30, 0x0D, 0x03 };
           
            try
            {
                this.SendDataToScale(bytSetTare);
            }
            catch (Exception Ex)
            {
                Log.WriteLog("太航ASC-L-Pos", "SendTare 去皮：" + Ex.ToString());
              
            }
        }
    }
}
