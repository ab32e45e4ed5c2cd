/*
 * Reads the scale over a serial port by event rather than by polling. Open builds the port once,
 * has it raise DataReceived after 25 buffered bytes, and hooks the handler, which parses each
 * burst into WeightOut and IsStable. GetScaleReturnParams only copies that stored state into a
 * dictionary. The two meet solely through shared base-class fields, which are written on the
 * port's event thread and read on the caller's.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net.Sockets;

namespace CalculateWeightScale
{
    public class KaiShi_CAS_PRPLUS : CalulateWeight
    {

        public static string ScaleNameType = "上海凯士-PR PLUS-计价秤*KaiShi_CAS_PRPLUS";
        public static string ScaleTip = @"1、端口默认为COM1，可根据情况自行选择
2、波特率：9600
3、数据位：8位
4、停止位：1个
5、奇偶校验：无";

        public KaiShi_CAS_PRPLUS()
            : base()
        {
        }

        #region 秤提供接口函数
        public override void Open()
        {
            try
            {
                if (SerialPortCurrentInstance == null)
                {
                    SerialPortCurrentInstance = new SerialPort(PortName, BaudRate, MyParity, DataBits, StopBits);
                    // The handler is attached only inside this null check, so repeated Open calls
                    // never subscribe it twice.
                    SerialPortCurrentInstance.ReceivedBytesThreshold = 25;
                    SerialPortCurrentInstance.DataReceived += new SerialDataReceivedEventHandler(SerialPortCurrentInstance_DataReceived);
                }


                if (!SerialPortCurrentInstance.IsOpen)
                {
                    SerialPortCurrentInstance.Open();
                }
                Log.WriteLog("打开端口,端口状态：" + SerialPortCurrentInstance.IsOpen.ToString(), "", null);
            }
            catch (Exception ex)
            {
                Log.WriteLog("端口打开异常：" + ex.Message.ToString(), "", null);
            }

        }
        /// <summary>
        /// Holds the last parsed reading; it starts at 0, so a first reading of 0 counts as stable.
        /// </summary>
        public decimal oldWeight = 0;
        void SerialPortCurrentInstance_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            decimal weightnow = 0;

            string str = SerialPortCurrentInstance.ReadExisting();

            try
            {
              
                // Takes six characters starting 23 from the end of the buffer, so the weight is
                // found relative to the tail; a read shorter than 23 characters throws, and the
                // empty catch keeps the previous values.
                str = str.Substring(str.Length - 23, 6);
                weightnow = Convert.ToDecimal(str);
                double doubleweight = Convert.ToDouble(weightnow - oldWeight);

                // Stable means no change or a change of exactly 0.002 either way: 1.234 then 1.236
                // is stable, while 1.234 then 1.238 is not.
                if (weightnow == oldWeight || doubleweight ==0.002||doubleweight ==-0.002)
                {
                    IsStable = true;
                }
                else
                {
                    IsStable = false;
                }
                oldWeight = weightnow;
                WeightOut = weightnow;
            }
            catch
            {
            }
        }


        #endregion



        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            dictParams = new Dictionary<string, string>();
            dictParams.Add("IsStable", IsStable.ToString());//是否稳定
            dictParams.Add("IsZero", "false");//是否归零
            dictParams.Add("IsSuttle", "false");//是否净重
            dictParams.Add("IsOverLoad", "false");//是否超载
            dictParams.Add("IsBelowLoad", "false");//是否欠载
            dictParams.Add("Weight", WeightOut.ToString());//重量
            dictParams.Add("TareWeight", "0");//皮重
            dictParams.Add("ErrorMessage", MessageOut);//预留
        }
    }


}
