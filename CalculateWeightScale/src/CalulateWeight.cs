/*
 * Defines the abstract base for scale drivers: it keeps serial connection settings, the latest
 * weighing results and status flags, and a set of virtual operations that concrete scales
 * override. ScaleInit turns a string array into port, baud, data-bit, stop-bit and parity values.
 * GetScaleReturnParams packs the current flags, weight, tare and message into a string dictionary.
 * Most operations here are empty or only reset output values, so real behaviour comes from
 * subclasses. Close holds the serial-port shutdown that Dispose reuses, and UIControl fills a
 * dictionary of UI switches and an interval.
 */
using System;
using System.Collections.Generic;

using System.IO.Ports;
namespace CalculateWeightScale
{
    /// <summary>
    /// 抽象接口类
    /// </summary>
  public abstract class CalulateWeight:IDisposable
    {
        #region 连接参数属性
      /// <summary>
      /// 端口号属性
      /// </summary>
      public string PortName { get; set; }
      /// <summary>
      /// 波特率属性
      /// </summary>
      public int BaudRate { get; set; }

      /// <summary>
      /// 校验位属性
      /// </summary>
      public Parity MyParity { get; set; }

      /// <summary>
      /// 停止位属性
      /// </summary>
      public StopBits StopBits { get; set; }

      /// <summary>
      /// 数据位属性
      /// </summary>
      public int DataBits { get; set; }
      /// <summary>
      /// 串口实例化对象
      /// </summary>
      public SerialPort SerialPortCurrentInstance { get; set; }
      #endregion


      #region 取重输出结果参数
      /// <summary>
      /// 是否稳定
      /// </summary>
      public bool IsCheck = false;
      /// <summary>
      /// 记录是否通过PC打印
      /// </summary>
      public bool IsPCPrint = false;

      /// <summary>
      /// 返回的重量输出数据
      /// </summary>
      public decimal weightOut = -1.0m;

      /// <summary>
      /// 重量属性字段
      /// </summary>
      public decimal WeightOut
      {
          // WeightOut reads and writes the public weightOut field directly, so both names share
          // one value, which starts at -1 until something assigns it.
          get { return weightOut; }
          set { weightOut = value; }
      }


      /// <summary>
      /// 是否稳定
      /// </summary>
      public bool IsStable = false;
      /// <summary>
      /// 是否低载
      /// </summary>
      public bool IsBelowLoad = false;

      /// <summary>
      /// 是否零位
      /// </summary>
      public bool IsZero = false;
      /// <summary>
      /// 是否净重
      /// </summary>
      public bool IsSuttle = false;
      /// <summary>
      /// 是否超载
      /// </summary>
      public bool IsOverLoad = false;

      /// <summary>
      /// 皮重
      /// </summary>
      public decimal tareWeight = 0.0m;

      /// <summary>
      /// 输出失败原因
      /// </summary>
      string messageOut = string.Empty;

      /// <summary>
      /// 输出失败原因属性
      /// </summary>
      public string MessageOut
      {
          // MessageOut wraps the private messageOut field, which starts as an empty string;
          // SendPreTare in this class resets it to null, and GetScaleReturnParams reports it under
          // ErrorMessage.
          get { return messageOut; }
          set { messageOut = value; }
      }
      #endregion

      #region 公共参数
      /// <summary>
      /// 秤的状态
      /// </summary>
      public bool IsOpened { get; set; }

      /// <summary>
      /// 串口回传重量
      /// </summary>
      public string ReceiveInfo { get; set; }

      /// <summary>
      /// 避免出现响应串口，但重量不刷新的状态
      /// </summary>
      public int j { get; set; }
      #endregion

      #region 初始化测试用的参数
      /// <summary>
      /// 切刀 0表示关闭 1表示启动
      /// </summary>
      public string Print_Cut="1";
      #endregion

      #region 打印使用的参数
      /// <summary>
      /// Fills the caller's dictionary with "true"/"false" switches keyed by control names, plus an
      /// Interval entry. Because Dictionary.Add throws ArgumentException on an existing key, the
      /// dictionary passed in must not already hold any of these keys. A null dictionary throws
      /// NullReferenceException.
      /// </summary>
      public virtual void UIControl(Dictionary<string, string> ControlParams)
      {
          ControlParams.Add("PanelWeightState", "true");
          ControlParams.Add("PanelWeightData", "true");
          ControlParams.Add("PanelWeightButton", "true");
          ControlParams.Add("lblWeightState", "true");
          ControlParams.Add("plStable", "true");
          ControlParams.Add("lblStable", "true");
          // In this default set the zero, net-weight and tare indicators, the refresh button and
          // tare clearing are off, while the stable indicator, zeroing and taring stay on.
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
          // Interval is stored as text like the other entries, so whoever reads it has to parse
          // it.
          ControlParams.Add("Interval", "100");
      }
      #endregion

      #region 准备打印使用的参数
      /// <summary>
      /// 准备打印使用的参数
      /// </summary>
      public virtual void Print(Dictionary<string, string> printParams)
      {
      }
      #endregion

      #region 开关秤

      /// <summary>
      /// 打开端口
      /// </summary>
      public virtual void Open()
      {
       
      }
      /// <summary>
      /// 关闭连接
      /// </summary>
      public virtual void Close()
      {
          // Only an open port is closed, and IsOpened is cleared only in that case; an exception
          // from closing or from logging the state is caught and its message logged rather than
          // passed to the caller.
          try
          {
              if (SerialPortCurrentInstance != null)
              {
                  if (SerialPortCurrentInstance.IsOpen)
                  {
                      SerialPortCurrentInstance.Close();
                      IsOpened = false;
                  }
              }
              // The port state is logged after the close attempt, whether or not a close actually
              // happened.
              Log.WriteLog("端口状态："+SerialPortCurrentInstance.IsOpen.ToString(),"",null);
          }
          catch (Exception ex)
          {
              Log.WriteLog("关闭串口：" , ex.Message.ToString(),null);
          }
      }


      /// <summary>
      /// 秤初始化
      /// </summary>
      /// <param name="comParams"></param>
      public virtual void ScaleInit(string[] comParams)
      {
          if (comParams == null)
          {
              Log.WriteLog("ScaleInit：", "初始参数为空");
          }
          // Expects at least five entries in this order: baud rate, data bits, port name, stop-bit
          // code, parity code. For {"9600","8","COM3","1","2"} the result is BaudRate 9600,
          // DataBits 8, PortName "COM3", StopBits.One and Parity.Even. A non-numeric baud or
          // data-bit entry, or a shorter array, throws inside the try; the exception is logged,
          // properties assigned before the failure keep their new values and the rest keep their
          // old ones.
          try
          {
              BaudRate = Convert.ToInt32(comParams[0].ToString());
              DataBits = Convert.ToInt32(comParams[1].ToString());
              PortName = Convert.ToString(comParams[2].ToString());

              string stopBit = Convert.ToString(comParams[3].ToString());
              String statrParith = Convert.ToString(comParams[4].ToString());

              // Stop bits come as a code string: "1" One, "2" Two, "3" OnePointFive; "0" (None,
              // which the serial port refuses) and any other value fall back to One.
              switch (stopBit)
              {
                  case "0":
                      StopBits = StopBits.One;
                      break;
                  case "1":
                      StopBits = StopBits.One;
                      break;
                  case "2":
                      StopBits = StopBits.Two;
                      break;
                  case "3":
                      StopBits = StopBits.OnePointFive;
                      break;
                  default:
                      StopBits = StopBits.One;
                      break;
              }

              // Parity codes map 0 to None, 1 to Odd, 2 to Even, 3 to Mark and 4 to Space; any
              // other code falls back to None.
              switch (statrParith)
              {
                  case "0":
                      MyParity = Parity.None;
                      break;
                  case "1":
                      MyParity = Parity.Odd;
                      break;
                  case "2":
                      MyParity = Parity.Even;
                      break;
                  case "3":
                      MyParity = Parity.Mark;
                      break;
                  case "4":
                      MyParity = Parity.Space;
                      break;
                  default:
                      MyParity = Parity.None;
                      break;
              }
              
              // The settings are only recorded in the log; ScaleInit itself does not create or
              // open SerialPortCurrentInstance.
              Log.WriteLog("***************************************", "");
              Log.WriteLog("已配置参数", "");
              Log.WriteLog("波特率:" + BaudRate.ToString(), "");
              Log.WriteLog("数字位:" + DataBits.ToString(),"");
              Log.WriteLog("端  口:" + PortName,"");
              Log.WriteLog("停止位:" + StopBits.ToString(),"");
              Log.WriteLog("校验位:" + MyParity.ToString(),"");
              Log.WriteLog("***************************************", "");
              

          }
          catch (Exception ex)
          {
              // ex.ToString puts the exception type, message and stack trace into the log.
              Log.WriteLog("", "ScaleInit: " + ex.ToString());
          }
      }

      /// <summary>
      /// 发送取重命令
      /// </summary>
      public virtual void SendFirstCommandToScale() { }

      /// <summary>
      /// 设置容差
      /// </summary>
      public virtual void SendTareWeightCommandToScale() 
      {

      }

      /// <summary>
      /// 发送价格重量命令
      /// </summary>
      /// <param name="priceParams"></param>
      public virtual void SendPriceCommandToScale(string priceParams)
      {
      }


      /// <summary>
      /// 连接打印机
      /// </summary>
      public virtual void OpenPrinterInit()
      {
      }

      /// <summary>
      /// 关闭打印机
      /// </summary>
      public virtual void ClosePrinter()
      {
      }

      /// <summary>
      /// 钱箱控制
      /// </summary>
      public virtual void OpenCashDrawer()
      {
      }

      /// <summary>
      /// 置零
      /// </summary>
      public virtual void SendZero()
      {
      }

      /// <summary>
      /// 去皮
      /// </summary>
      /// <param name="rbuf"></param>
      public virtual void SendTare(string rbuf) 
      {

      }

      /// <summary>
      /// 清皮
      /// </summary>
      /// <param name="rbuf"></param>
      public virtual void CleanTare(string rbuf)
      {

      }      

      /// <summary>
      /// 发送数据到秤
      /// </summary>
      /// <param name="text"></param>
      public virtual void SendDataToScale(string text) { }

      /// <summary>
      /// 发送数据到秤
      /// </summary>
      /// <param name="buffer"></param>
      public virtual void SendDataToScale(byte[] buffer) { }

      /// <summary>
      /// 从秤上取重量
      /// </summary>
      /// <returns></returns>
      public virtual string GetDataFromScale() { return ""; }


      /// <summary>
      /// 从秤上取重量
      /// </summary>
      /// <param name="comParams"></param>
      /// <param name="scaleParams"></param>
      /// <param name="weightOut"></param>
      /// <param name="tareWeight"></param>
      /// <param name="messageOut"></param>
      public virtual void GetWeightFromScale(string[] comParams, string[] scaleParams, out decimal weightOut, out decimal tareWeight, out string messageOut)
      { 
          // The out parameters share names with the weightOut, tareWeight and messageOut fields
          // and shadow them, so this default only resets the caller's variables and leaves the
          // instance fields untouched.
          weightOut = 0.0m;
          tareWeight = 0.0m;
          messageOut = null;
      }

      /// <summary>
      /// 从秤上取重量参数
      /// </summary>
      /// <param name="dictParams"></param>
      public virtual void GetScaleReturnParams(out Dictionary<string, string> dictParams) 
      {
          // When IsCheck is set, each call increments j, and once j exceeds 5 the reported state
          // is forced to unstable with weight 0. Starting from j = 0, calls one to six pass
          // through unchanged and the seventh call is the first to be forced. Within this method j
          // only grows.
          if (IsCheck)
          {
              if (j > 5)
              {
                  IsStable = false;
                  WeightOut = 0;
              }
              j++;
          }

          //秤返回的参数定义
          dictParams = new Dictionary<string, string>();

          // Values are written with ToString, so flags arrive as "True" or "False" and the weight
          // as decimal text in the current culture, keeping its scale (1.250m gives "1.250");
          // ErrorMessage carries MessageOut, which can be null.
          dictParams.Add("IsStable", IsStable.ToString());
          dictParams.Add("IsZero", IsZero.ToString());
          dictParams.Add("IsSuttle", IsSuttle.ToString());
          dictParams.Add("IsOverLoad", IsOverLoad.ToString());
          dictParams.Add("IsBelowLoad", IsBelowLoad.ToString());
          dictParams.Add("Weight", WeightOut.ToString());
          // TareWeight comes from the tareWeight field, which this class only sets through its
          // initialiser to 0.
          dictParams.Add("TareWeight", tareWeight.ToString());
          dictParams.Add("ErrorMessage", MessageOut);
      }

      /// <summary>
      /// 秤提示信息
      /// </summary>
      /// <param name="comParams"></param>
      /// <param name="scaleParams"></param>
      /// <param name="printInfo"></param>
      /// <param name="printParams"></param>
      /// <param name="messageOut"></param>
      public virtual void ScalePrintInfo(string[] comParams, string[] scaleParams, String printInfo, String[] printParams, out string messageOut) { messageOut = null; }

      /// <summary>
      /// No parameter here shares a name with a field, so this default assigns the instance fields:
      /// the stored weight becomes 0 and MessageOut becomes null, and rbuf is ignored.
      /// </summary>
      public virtual void SendPreTare(string rbuf)
      {
          //预置皮重
          weightOut = 0;
          messageOut = null;
      }

      /// <summary>
      /// Here weightOut and messageOut are out parameters that shadow the fields, so only the
      /// caller's variables are reset.
      /// </summary>
      public virtual void ClearTare(string[] comParams, string[] scaleParams, out decimal weightOut, out string messageOut)
      {
          weightOut = 0;
          messageOut = null;
      }

      /// <summary>
      /// Picture printing by default does nothing except return a null message.
      /// </summary>
      public virtual void ScalePrintPic(string[] comParams, string[] scaleParams, String bmpFilePath, String[] bmpParams, out string messageOut)
      { messageOut = null; }       

      #endregion

      #region IDisposable Implementation

      /// <summary>
      /// Dispose() calls Close()
      /// </summary>
      public void Dispose()
      {
          // Dispose delegates to the virtual Close, so a subclass override of Close also runs on
          // disposal, together with its exception handling.
          this.Close();          
      }

      #endregion IDisposable Implementation

    }
}
