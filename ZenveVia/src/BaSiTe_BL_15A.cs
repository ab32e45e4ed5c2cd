/*
 * Drives a scale through an ISdlinterface serial object. Open replaces any open port with a new
 * SdlSP, opens it with PortName and BaudRate, and starts reading. Later calls read the object's
 * flags and weight. GetScaleReturnParams copies those values into inherited state fields and
 * reports them as strings, so it expects Open to have run first. SendZero, SendTare and
 * OpenCashDrawer send their commands only while the port reports open, and SendZero and SendTare
 * then call StartRead again.
 */
using System;
using System.Collections.Generic;
using SdlSerialPort;
namespace ZenveVia
{
    /// <summary>
    /// 巴斯特BL-15A PC秤
    /// </summary>
    public class BaSiTe_BL_15A : CalulateWeight
    {

        /// <summary>
        /// Null until Open runs. Close, GetScaleReturnParams, OpenCashDrawer, SendZero and SendTare
        /// all dereference it with no null check. Calling them first throws; the exception is
        /// caught and logged everywhere except in SendZero and SendTare.
        /// </summary>
        public ISdlinterface sdlinft;

        /// <summary>
        /// Display text and class name joined by '*'; the part after '*' is this class's name.
        /// </summary>
        public static string ScaleNameType = "巴斯特BL-15A PC称*BaSiTe_BL_15A";
        public static string ScaleTip = "1、端口默认为COM2，可根据情况自行选择\r\n" +
                                        "2、波特率：4800\r\n" +
                                        "3、数据位：8位\r\n" +
                                        "4、停止位：1个\r\n" +
                                        "5、奇偶校验：无\r\n" +
                                        "注意：打印使用驱动打印";
        public BaSiTe_BL_15A()
        {

        }

        public override void Open()
        {
            try
            {
                    if (sdlinft != null && sdlinft.IsOpen)
                    {
                        sdlinft.Close();
                    }
                sdlinft = new SdlSP();
                    // Any previously open instance is closed above before being replaced.
                    sdlinft.Open(this.PortName, this.BaudRate);
                    // Runs only when the open succeeded: one Read2 call with a zeroed ushort, then
                    // StartRead. A failed open leaves the new instance in sdlinft, unread, and no
                    // exception reaches the caller.
                    if (sdlinft.IsOpen)
                    {
                        ushort data = 0;
                        sdlinft.Read2(ref data);
                        sdlinft.StartRead();
                    }
            }
            catch (Exception ex)
            {
                Log.WriteLog("\n巴斯特BL-15A 请求打开端口过程出错。\n错误原因：" + ex.Message + "sdlinft.isopen:" + sdlinft.IsOpen.ToString(), "");
            }
        }
        public override void Close()
        {
            try
            {
                // Close keeps the sdlinft instance, so a later Open finds it closed and replaces
                // it with a new one.
                if (sdlinft.IsOpen)
                {
                    sdlinft.Close();
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("\n巴斯特BL-15A 请求关闭端口过程出错。\n错误原因：" + ex.Message, "");
            }
        }
        /// <summary>
        /// Builds a new dictionary on each call with defaults that match ScaleTip: COM2, 4800 baud,
        /// 8 data bits, 1 stop bit, OddEven "0".
        /// </summary>
        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> arguments = new Dictionary<string, string>();
            arguments.Add("WeighPort", "COM2");
            arguments.Add("BaudRate", "4800");
            arguments.Add("DataLength", "8");
            arguments.Add("StopLength", "1");
            arguments.Add("OddEven", "0");
            return arguments;
        }

        /// <summary>
        /// 从秤上取的数据，返回到字典里面，键 值：
        ///     IsStable            重量值稳定
        ///     IsZero              重量值为零 0:为零、1:开关称时:不为零
        ///     IsSuttle            重量值是否为净重
        ///     IsOverLoad          是否超载
        ///     IsBelowLoad         是否低于量程
        ///     Weight              重
        ///     TareWeight          皮重
        ///     ErrorMessage        异常信息
        /// </summary>
        /// <param name="dictParams"></param>
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            // The entries come from inherited fields, so after a failed read they report whatever
            // those fields last held.
            dictParams = new Dictionary<string, string>();

            try
            {
                if (sdlinft.Isload)
                {
                    IsOverLoad = true;
                    sdlinft.IsZeroWarning = true;
                }
                else {
                    IsOverLoad = false;
                    sdlinft.IsZeroWarning = false;
                }
                // This block runs after the one above, so the IsZeroWarning value left on sdlinft
                // is the one set here, from Isoverload alone.
                if (sdlinft.Isoverload)
                {
                    IsBelowLoad = true;
                    sdlinft.IsZeroWarning = true;
                }
                else {
                    IsBelowLoad = false;
                    sdlinft.IsZeroWarning = false;
                }
                IsZero = sdlinft.IsZero;
                IsStable = sdlinft.Isstable;
                weightOut = sdlinft.Weight;

            }
            catch (Exception ex)
            {
                Log.WriteLog("巴斯特BL-15A ", "取重错误。错误原因：\n错误原因：" + ex.Message);
            }
            // IsSuttle and tareWeight are not assigned in this method, so they report the
            // inherited values. ErrorMessage comes from MessageOut.
            dictParams.Add("IsStable", IsStable.ToString());
            dictParams.Add("IsZero", IsZero.ToString());
            dictParams.Add("IsSuttle", IsSuttle.ToString());
            dictParams.Add("IsOverLoad", IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
            dictParams.Add("Weight", weightOut.ToString());
            dictParams.Add("TareWeight", tareWeight.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
        }

        public override void OpenCashDrawer()
        {
            try
            {
                if (sdlinft.IsOpen)
                {
                    sdlinft.SetOpenBox();
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("巴斯特BL-15A ", "OpenCashDrawer ：" + ex.ToString());
            }
        }

        /// <summary>
        /// There is no try/catch here, unlike Open and Close, so an exception from sdlinft reaches
        /// the caller. StartRead is called again after the command.
        /// </summary>
        public override void SendZero()
        {
            if (sdlinft.IsOpen)
            {
                sdlinft.SetZero();
                sdlinft.StartRead();
            }
        }

        /// <summary>
        /// Same pattern as SendZero, sending SetTare instead.
        /// </summary>
        public override void SendTare(string rbuf)
        {
            if (sdlinft.IsOpen)
            {
                sdlinft.SetTare();
                sdlinft.StartRead();
            }
        }
    }
}
