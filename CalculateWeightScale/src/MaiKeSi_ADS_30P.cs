/*
 * Connects a PC scale through the SdlSerialPort library and prints on a separate serial printer
 * port. Open replaces any earlier library connection with a new SdlSP, opens it on PortName and
 * BaudRate and starts reading. It then opens a printer SerialPort fixed to COM3 at 9600 baud, 8
 * data bits, no parity and one stop bit. GetScaleReturnParams copies the library object's flags
 * and weight into the inherited fields and then into a dictionary. Zero, tare and cash-drawer
 * calls go straight to the library object, and Print sends lines from an XML file to the printer
 * port, so Open must run first.
 */
using System;
using System.Collections.Generic;

using System.IO.Ports;
using SdlSerialPort;

using System.Xml;

namespace CalculateWeightScale
{
    public class MaiKeSi_ADS_30P : CalulateWeight
    {
        public static string ScaleNameType = "耐克斯-ADS-30P-PC秤*MaiKeSi_ADS_30P";

        public static string ScaleTip =
                "1、端口默认为COM2，可根据情况自行选择\r\n" +
                "2、波特率：4800\r\n" +
                "3、数据位：8位\r\n" +
                "4、停止位：1个\r\n" +
                "5、奇偶校验：无\r\n" +
                "注意：打印使用串口打印方式，默认端口为COM3";

        public SerialPort Prinslp = null;
        
        public ISdlinterface sdlinft = null;
        public MaiKeSi_ADS_30P()
        {
            this.IsPCPrint = true;
        }
        public override void Open()
        {
            try
            {
                // Closing the previous library object before creating the new one means repeated
                // Open calls do not leave an old connection open.
                if (sdlinft != null && sdlinft.IsOpen == true)
                {
                    sdlinft.Close();
                }
                sdlinft = new SdlSP();
                // Only port name and baud rate reach the library; the data-bit, stop-bit and
                // parity fields are not passed to it.
                sdlinft.Open(this.PortName, this.BaudRate);
                if (sdlinft.IsOpen == true)
                {
                    ushort usaddr = 0;
                    sdlinft.Read2(ref usaddr);
                    sdlinft.StartRead();
                }

                // The printer port object is created once and reused. It is opened only when
                // closed, and not at all if the scale setup above throws.
                if (this.Prinslp == null)
                {
                    this.Prinslp = new SerialPort("COM3", 9600, Parity.None, 8, StopBits.One);
                }
                if (this.Prinslp.IsOpen != true)
                {
                    this.Prinslp.Open();
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("\n请求打开端口过程出错。\n" +
                        "错误原因：" + ex.Message + "sdlinft.isopen:" + (sdlinft != null && sdlinft.IsOpen), "", null);
                return;
            }
        }

        public override void Close()
        {
            try
            {
                // Both closes share one try, so if closing the scale throws, for example with
                // sdlinft still null, the printer port is not closed.
                if (sdlinft.IsOpen == true)
                {
                    sdlinft.Close();
                }
                if (this.Prinslp.IsOpen == true)
                {
                    this.Prinslp.Close();
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("\n请求关闭端口过程出错。\n" +
                        "错误原因：" + ex.Message, "", null);
                return;
            }
        }

        public static Dictionary<string, string> defaultArguments()
        {
            Dictionary<string, string> myDict = new Dictionary<string, string>()
            {
                {"WeighPort", "COM2"},
                {"BaudRate", "4800"},
                {"DataLength", "8"},
                {"StopLength", "1"},
                {"OddEven", "0"},
            };
            return myDict;
        }

        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            dictParams = new Dictionary<string, string>();
            try
            {
                // Isload sets IsOverLoad and Isoverload sets IsBelowLoad. Both blocks write
                // IsZeroWarning, and the second always overwrites the first, so it ends equal to
                // Isoverload.
                if (this.sdlinft.Isload == true)
                {
                    this.IsOverLoad = true;
                    this.sdlinft.IsZeroWarning = true;
                }
                else
                {
                    this.IsOverLoad = false;
                    this.sdlinft.IsZeroWarning = false;
                }

                if (this.sdlinft.Isoverload == true)
                {
                    this.IsBelowLoad = true;
                    this.sdlinft.IsZeroWarning = true;
                }
                else
                {
                    this.IsBelowLoad = false;
                    this.sdlinft.IsZeroWarning = false;
                }
                this.IsZero = this.sdlinft.IsZero;
                //other property
                this.IsStable = this.sdlinft.Isstable;
                // If any read above throws, the error is logged and the dictionary is still filled
                // with the fields' last values.
                this.weightOut = sdlinft.Weight;

            }
            catch (Exception ex)
            {
                Log.WriteLog("耐克斯", "取重错误。错误原因：\n" +
                    "错误原因：" + ex.Message, null);
            }
            dictParams.Add("IsStable", this.IsStable.ToString());
            dictParams.Add("IsZero", this.IsZero.ToString());
            dictParams.Add("IsSuttle", this.IsSuttle.ToString());
            dictParams.Add("IsOverLoad", this.IsOverLoad.ToString());
            dictParams.Add("IsBelowLoad", this.IsBelowLoad.ToString());
            dictParams.Add("Weight", this.weightOut.ToString());
            dictParams.Add("TareWeight", this.tareWeight.ToString());
            dictParams.Add("ErrorMessage", this.MessageOut);
        }
        public override void OpenCashDrawer()
        {
            try
            {
                // The drawer command goes out only while the library connection is open; errors
                // are logged and not rethrown.
                if (this.sdlinft.IsOpen == true)
                {
                    this.sdlinft.SetOpenBox();
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("耐克斯","OpenCashDrawer ：" + ex.ToString(), null);
            }
                
        }

        /// <summary>
        /// There is no try here, so a null sdlinft or a library error reaches the caller. StartRead
        /// is called again after the command so readings resume.
        /// </summary>
        public override void SendZero()
        {
            if (this.sdlinft.IsOpen == true)
            {
                this.sdlinft.SetZero();
                this.sdlinft.StartRead();
            }
        }
        /// <summary>
        /// The rbuf argument is not sent; tare is issued by the library call, then reading restarts
        /// as in SendZero.
        /// </summary>
        public override void SendTare(string rbuf)
        {
            if (this.sdlinft.IsOpen == true)
            {
                this.sdlinft.SetTare();
                this.sdlinft.StartRead();
            }
        }

        /// <summary>
        /// 重写print 方法 编辑打印内容为xml格式
        /// </summary>
        /// <param name="printParams"></param>
        /// charWidth每行显示字符数 int
        /// panelWidth单行面板尺寸 int
        /// PrintXmlName打印xml对照表 string


        public override void Print(Dictionary<string, string> printParams)
        {

            try
            {

                // With the printer port closed, the method returns without printing or logging.
                if (this.Prinslp.IsOpen == true)
                {

                    // The keys charWidth, panelWidth and PrintXmlName must all be present, and
                    // both widths must be whole numbers. Otherwise the exception is logged before
                    // anything is written.
                    int PrintCharWidth = int.Parse(printParams["charWidth"].ToString());
                    int PrintPanelWidth = int.Parse(printParams["panelWidth"].ToString());
                    byte[] getBytes;
                    string fileName = printParams["PrintXmlName"].ToString();
                    //打印文件名字
                    //创建一个XmlDocument
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver set, Load does not fetch external resources that the file
                    // refers to.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(fileName);
                    //得到根节点
                    XmlElement xe = xmlDoc.DocumentElement;
                    //得到根节点的所有ele节点
                    XmlNodeList xnl = xe.GetElementsByTagName("ele");
                    // Every ele element at any depth is handled in document order by its row
                    // attribute. QRCodeFile prints nothing, br writes a blank line, and any other
                    // value writes the element text followed by CRLF.
                    foreach (XmlNode xn in xnl)
                    {
                        //取值row判定其标识
                        string row = ((XmlElement)xn).GetAttribute("row");
                        //取值串口传递打印值
                        string rowValue = ((XmlElement)xn).InnerText;
                        if (row == "QRCodeFile")
                        {
                            //如果为二维码时候进行的操作
                            string word = ((XmlElement)xn).InnerText;
                            if (!string.IsNullOrWhiteSpace(word))
                            {
                                Log.WriteLog("6", "", null);
                            }
                        }
                        else if (row == "br")
                        {
                            Prinslp.Write("\r\n");
                        }
                        else
                        {
                            //如果为打印标示字符串则写入串口
                            getBytes = System.Text.Encoding.Default.GetBytes(rowValue);
                            // Text is encoded with the system default encoding before being
                            // written. A write failure stops the loop, leaving the lines already
                            // sent printed.
                            Prinslp.Write(getBytes, 0, getBytes.Length);
                            Prinslp.Write("\r\n"); //每次打印一行
                        }
                    }
                    //打印完成 发送打印数据到打印机
                    this.Prinslp.Write("\r\n\r\n");
                }

            }
            catch (Exception ex)
            {
                Log.WriteLog("耐克斯","print 打印错误 ：" + ex.ToString(), null);
            }
        }

    }
}
