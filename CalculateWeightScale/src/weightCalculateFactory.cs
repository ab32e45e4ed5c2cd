/*
 * Picks one scale driver and holds it for the rest of the program. Driver classes are found by
 * reflection as direct subclasses of CalulateWeight and matched to a requested type name without
 * regard to case. Their static ScaleNameType, ScaleTip and defaultArguments members are read by
 * name to build the pick list, tips and default settings. GetInstance creates one driver,
 * initialises and opens it, and caches it in a static field; every other method forwards to that
 * cached driver. When Pos_Scale_KGtoG is on, weights read are doubled and tare sent is halved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using Quanerel.Core;

namespace CalculateWeightScale
{
    public class weightCalculateFactory
    {
        /// <summary>
        /// The only driver instance. GetInstance sets it once, and only Close or a failed
        /// GetInstance clear it. The wrappers ignore their weightScaleType argument, so switching
        /// scale types needs Close first.
        /// </summary>
        private static CalulateWeight scales;//称的实例
        
        private weightCalculateFactory()
        {
        }

        /// <summary>
        /// Set by GetInstance when making the scale fails; GetWeightFromScale hands it back when no
        /// scale could be made.
        /// </summary>
        private static String ErrorMessage { get; set; }

        //创建称类型表
        public static DataTable GetWeightSacleTypeList()
        {
            // Rows hold a ScaleType (class name) and a ScaleName (display name).
            DataTable weightCalculateTypeTable = new DataTable();
            weightCalculateTypeTable.Columns.Add("ScaleType", typeof(string));
            weightCalculateTypeTable.Columns.Add("ScaleName", typeof(string));

            // Only direct subclasses of CalulateWeight qualify, because the test compares
            // BaseType. A class derived from a driver is not listed.
            try
            {
                //把程序集中的类型找出来
                IEnumerable<Type> types = from t in typeof(weightCalculateFactory).Assembly.GetTypes()
                                          where t.IsClass && t.BaseType == typeof(CalulateWeight)
                                          select t;
                //遍历所有类型查找具有ScaleNameType属性的类型
                foreach (Type t in types)
                {
                    IEnumerable<FieldInfo> tipInfo = from a in t.GetFields(BindingFlags.Public | BindingFlags.Static)
                                                     where a.Name == "ScaleNameType"
                                                     select a;
                    if (tipInfo != null && tipInfo.Count() > 0)
                    {
                        // Example: 'name*DaHua_30AB' gives ScaleType 'DaHua_30AB' and ScaleName
                        // 'name'. A value with no '*' throws on words[1], which ends in the
                        // generic exception below.
                        string[] words = tipInfo.First().GetValue(null).ToString().Split('*');
                        weightCalculateTypeTable.Rows.Add(new object[] { words[1], words[0] });
                    }
                }
                //重新排序
                //同一厂商的设备排在一起
                weightCalculateTypeTable = weightCalculateTypeTable.AsEnumerable().OrderBy(a => a["ScaleName"]).CopyToDataTable();

                //第一行添加空行
                DataRow rs1 = weightCalculateTypeTable.NewRow();
                // This row is inserted after sorting so that it stays first. GetWeightFromScale
                // treats type '0' as no scale. If no driver was found, CopyToDataTable throws on
                // the empty sequence before reaching this point.
                rs1["ScaleType"] = "0";
                rs1["ScaleName"] = "无";
                weightCalculateTypeTable.Rows.InsertAt(rs1, 0);
            }
            catch (Exception)
            {
                // The original exception is replaced, so its details are lost.
                throw new Exception(" weightCalculateFactory.GetCommandPrinterTypeTypeList抛出异常");
            }
            return weightCalculateTypeTable;
        }
        /// <summary>
        /// 获取称对象
        /// </summary>
        /// <param name="weightScaleType"></param>
        /// <param name="comParams">com端口参数</param>
        /// <returns></returns>
        public static CalulateWeight GetInstance(String weightScaleType = "", String[] comParams = null)
        {
            try
            {
                IEnumerable<Type> types;
                // A sixth entry of '1' turns Pos_Scale_KGtoG on, and any other value turns it off.
                // This check runs even when a driver is already cached. The wrappers in this class
                // pass null, so they leave the switch as it is.
                if (comParams != null && comParams.Length > 5)
                {
                    //显示上对应斤的实际四两
                    Pos_Scale_KGtoG = BaseUtil.VarToStr(comParams[5]).Trim().Equals("1") ? true : false;
                }
                // A driver is created only when none is cached. Otherwise the cached one is
                // returned, even if its type differs from the one requested.
                if (scales == null && !string.IsNullOrEmpty(weightScaleType))
                {
                    weightScaleType = weightScaleType.ToUpper();
                    types = from t in typeof(weightCalculateFactory).Assembly.GetTypes()
                            where t.IsClass && t.Name.ToUpper() == weightScaleType
                                        && t.BaseType == typeof(CalulateWeight)
                            select t;
                    if (types != null && types.Count() > 0)
                    {
                        // The order ScaleInit, Open, OpenPrinterInit matters, because Open uses
                        // the settings that ScaleInit parsed.
                        scales = Activator.CreateInstance(types.First()) as CalulateWeight;
                        scales.ScaleInit(comParams);
                        scales.Open();
                        scales.OpenPrinterInit();
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the message is logged and kept for GetWeightFromScale, and a scale
                // that did not open fully is closed and dropped, so the method returns null.
                Log.WriteLog("GetInstance 获取称对象异常:", ex.Message.ToString(), null);
                ErrorMessage = ex.Message;
                if (scales != null)
                {
                    try { scales.Close(); } catch (Exception) { }
                    scales = null;
                }
            }
            return scales;
        }

        /// <summary>
        /// 单据录入-重量不可读时，弹出重量操作界面，读取重量数据
        /// </summary>
        /// <param name="weightScaleType">电子秤类型</param>
        /// <param name="comParams">秤的通信参数</param>
        /// <param name="scaleParams">秤的协议参数,可选</param>
        /// <param name="weightOut">输出参数：秤的重量</param>
        /// <param name="tareWeight">输出参数：秤的皮重</param>
        /// <param name="messageOut">输出参数：异常原因,返回异常时,请加日志记录</param>
        public static void GetWeightFromScale(string weightScaleType, string[] comParams, string[] scaleParams, out decimal weightOut, out decimal tareWeight, out string messageOut)
        {            
            // A weight of -1 marks that no reading was taken when the method returns early.
            tareWeight = 0;//皮重
            weightOut = -1;//净重            
            messageOut = string.Empty; //异常信息 

            if (string.IsNullOrEmpty(weightScaleType) || weightScaleType.Trim() == "0")//支持称类型不能为空
            {
                messageOut = "选择的称重设备无效,请检查设置项。";
                return;
            }

            if (comParams == null || comParams.Length == 0)//称重接受参数设置信息不能为空
            {
                messageOut = "异常：接受秤设置信息为空。";
                return;
            }
            // comParams is not passed here. Port settings take effect only if the driver was
            // created earlier through ScaleInit; otherwise it is built from null and its ScaleInit
            // gets no settings.
            CalulateWeight scale = GetInstance(weightScaleType, null);//来自设置项的SerialPort信息
            if (scale == null)
            {
                messageOut = ErrorMessage;
                return;
            }            
            scale.GetWeightFromScale(comParams, scaleParams, out weightOut, out tareWeight, out messageOut);
            // Doubles the reported weight, so 0.750 becomes 1.500. Tare is left as read.
            if (Pos_Scale_KGtoG)
            {
                weightOut = weightOut * 2;
            }
        }

        //三种UI配置情况：1查看重量（带复选框）；2输入界面(带复选框)；3EXE中
        static public void DefaultUIControl(Dictionary<string, string> DefaultControlParams)
        {
            #region 默认UI配置参数
            
            // Uses the same keys as the drivers' UIControl with Add, so the default set and a
            // driver's set must go into separate dictionaries.
            DefaultControlParams.Add("PanelWeightState", "false");
            DefaultControlParams.Add("PanelWeightData", "false"); ;
            DefaultControlParams.Add("PanelWeightButton", "false"); ;

            DefaultControlParams.Add("lblWeightState", "false");
            DefaultControlParams.Add("plStable", "false");
            DefaultControlParams.Add("lblStable", "false");
            DefaultControlParams.Add("plZero", "false");
            DefaultControlParams.Add("lblZero", "false");
            DefaultControlParams.Add("plSuttle", "false");
            DefaultControlParams.Add("lblSuttle", "false");

            DefaultControlParams.Add("lblScaleWeight", "false");
            DefaultControlParams.Add("lblNumScaleWeight", "false");
            DefaultControlParams.Add("lblTareWeight", "false");
            DefaultControlParams.Add("lblNumTareWeight", "false");
            DefaultControlParams.Add("btnRefWeight", "false");
            DefaultControlParams.Add("SendZero", "false");
            DefaultControlParams.Add("SendTare", "false");
            DefaultControlParams.Add("CleanTare", "false");

            DefaultControlParams.Add("Interval", "1000");
            #endregion
        }
        /// <summary>
        /// Nothing is added when no driver is cached, which leaves ControlParams as it was passed
        /// in.
        /// </summary>
        static public void UIControl(String weightScaleType, Dictionary<string, string> ControlParams)
        {
            if (scales != null)
            {
                scales.UIControl(ControlParams);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="weightScaleType"></param>
        static public void Close(String weightScaleType)
        {
            // Clearing the field makes the next GetInstance build a new driver with fresh
            // settings.
            if (scales != null)
            {
                scales.Close();
                scales = null;
            }
        }

        /// <summary>
        /// 仅连接电子秤，磅码单录入界面初始时调用
        /// </summary>
        /// <param name="weightScaleType"></param>
        /// <param name="comParams"></param>
        static public void ScaleInit(String weightScaleType, String[] comParams)
        {
            // The only method here that passes comParams on to GetInstance, so it is the one that
            // applies port settings and the Pos_Scale_KGtoG switch. The result is discarded.
            GetInstance(weightScaleType, comParams);
        }

        /// <summary>
        /// 连接电子秤后，第一次与秤进行数据交互之前，需要给秤发送一些命令，一般关联秤显示的控制项
        /// </summary>
        /// <param name="weightScaleType"></param>
        static public void SendFirstCommandToScale(String weightScaleType)
        {
            if (scales != null)
            {
                scales.SendFirstCommandToScale();
            }
        }

        /// <summary>
        /// 启动价格模式，会切换成价格模式下的界面。
        /// </summary>
        /// <param name="weightScaleType"></param>
        /// <param name="priceParams"></param>
        static public void SendPriceCommandToScale(String weightScaleType, String priceParams)
        {
            if (scales != null)
            {
                scales.SendPriceCommandToScale(priceParams);
            }
        }

        /// <summary>
        /// 关闭打印机
        /// </summary>
        /// <param name="weightScaleType"></param>
        static public void ClosePrinter(String weightScaleType)
        {
            if (scales != null)
            {
                scales.ClosePrinter();
            }
        }

        /// <summary>
        /// 打开钱箱
        /// </summary>
        /// <param name="weightScaleType"></param>
        static public void OpenCashDrawer(String weightScaleType)
        {
            if (scales != null)
            {
                scales.OpenCashDrawer();
            }
        }

        /// <summary>
        /// 连接电子秤,并单条发送小票信息给电子秤(双屏显示)
        /// </summary>
        /// <param name="weightScaleType">电子秤类型</param>
        /// <param name="comParams">通信参数</param>
        /// <param name="scaleParams">秤协议参数</param>
        /// <param name="printInfo">打印的信息</param>
        /// <param name="printParams">打印属性参数</param>
        /// <param name="messageOut">异常信息</param>
        static public void ScalePrintInfo(String weightScaleType, string[] comParams, string[] scaleParams, string printInfo, string[] printParams, out string messageOut)
        {
            messageOut = string.Empty;
            // If no scale can be created, messageOut reports it and nothing is sent.
            CalulateWeight scale = GetInstance(weightScaleType, null);
            if (scale == null)
            {
                messageOut = "选择的称重设备无效,请检查设置项。";
                return;
            }
            scale.ScalePrintInfo(comParams, scaleParams, printInfo, printParams, out messageOut);
        }

        /// <summary>
        /// 发送清零命令 
        /// </summary>
        /// <param name="weightScaleType"></param>
        static public void SendZero(String weightScaleType)
        {
            if (scales != null)
            {
                scales.SendZero();
            }
        }

        /// <summary>
        /// 采用秤去皮的情况下调用 
        /// </summary>
        /// <param name="weightScaleType"></param>
        static public void SendTare(String weightScaleType,string weight)
        {       
            if (scales != null)
            {
                if (Pos_Scale_KGtoG)
                {
                    // Halves the tare to match the doubled readings: '1.500' becomes '0.750',
                    // always with three decimals.
                    string weight2 = (BaseUtil.VarToFloat(weight) / 2).ToString("f3");
                    scales.SendTare(weight2);
                }
                else
                {
                    scales.SendTare(weight);
                }
            }
        }

        /// <summary>
        /// 采用电子秤清皮的情况下调用
        /// </summary>
        /// <param name="weightScaleType"></param>
        static public void CleanTare(String weightScaleType,String weight)
        {
            if (scales != null)
            {
                scales.CleanTare(weight);
            }
        }
         
        /// <summary>
        /// 获取电子秤切换提示信息
        /// </summary>
        /// <param name="weightScaleType"></param>
        /// <returns></returns>
        public static string GetTipContents(string weightScaleType)
        {
            // Returns an empty string when no driver class matches or the class has no public
            // static ScaleTip. A null weightScaleType throws on ToUpper.
            string ScaleTip = string.Empty;
            //把程序集中的类型找出来
            IEnumerable<Type> types = from t in typeof(weightCalculateFactory).Assembly.GetTypes()
                                      where t.IsClass && t.Name.ToUpper() == weightScaleType.ToUpper()
                                      && t.BaseType == typeof(CalulateWeight)
                                      select t;
            if (types != null && types.Count() > 0)
            {

                IEnumerable<FieldInfo> tipInfo = from a in types.First().GetFields(BindingFlags.Public | BindingFlags.Static)
                                                 where a.Name == "ScaleTip"
                                                 select a;
                if (tipInfo != null && tipInfo.Count() > 0)
                {
                    ScaleTip = tipInfo.First().GetValue(null).ToString();
                }
            }
            return ScaleTip;
        }

        /// <summary>
        /// 获得默认参数
        /// </summary>
        /// <param name="weightScaleType"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetScaleSetting(string weightScaleType)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            IEnumerable<Type> types = from t in typeof(weightCalculateFactory).Assembly.GetTypes()
                                      where t.IsClass && t.Name.ToUpper() == weightScaleType.ToUpper()
                                      && t.BaseType == typeof(CalulateWeight)
                                      select t;
            if (types != null && types.Count() > 0)
            {
                // If the class has no public static defaultArguments, an empty dictionary is
                // returned. If the method returns something that is not a Dictionary<string,
                // string>, the as cast gives null.
                MethodInfo methodInfo = types.First().GetMethod("defaultArguments", BindingFlags.Public | BindingFlags.Static);
                if (methodInfo != null)
                {
                    args = methodInfo.Invoke(null, null) as Dictionary<string, string>;
                }
            }
            return args;
        }

        /// <summary>
        /// 采用电子秤预设皮重的情况下调用
        /// </summary>
        /// <param name="weightScaleType"></param>
        /// <param name="weight"></param>
        public static void SendPreTare(string weightScaleType, string weight)
        {
            if (scales != null)
            {
                scales.SendPreTare(weight);
            }
        }
        

        public static void GetScaleReturnParams(string weightScaleType, out Dictionary<string, string> dictParams)
        {
            // The dictionary stays empty when no driver can be obtained.
            dictParams = new Dictionary<string, string>();
            // As in ScalePrintInfo, nothing is read when no scale can be created.
            CalulateWeight scale = GetInstance(weightScaleType, null);
            if (scale == null)
            {
                return;
            }
            scale.GetScaleReturnParams(out dictParams);
            // Only Weight is doubled, for example '0.600' becomes '1.200'. TareWeight is passed
            // through as the driver formatted it.
            if (Pos_Scale_KGtoG
               && dictParams != null
               && dictParams.Count > 0
               && dictParams.ContainsKey("Weight"))
            {
                dictParams["Weight"] = BaseUtil.VarToStr(BaseUtil.VarToFloat(dictParams["Weight"], 3) * 2, "0.000");
            }
        }

        /// <summary>
        /// 返回配合钱箱使用的称的类型
        /// </summary>
        /// <returns></returns>
        public static string[] GetCashDrawerScaleType()
        {
            // A fixed list of class names. It is not checked against the types found by
            // reflection.
            return new string[] { "DiBalCS1105", "DiGiRM5800", "ToledoISmartEvo" , "WintecAnyPos_737", "LongFei_ACS_CS", "YouAnEvo", "ACS_UAPS_T" };
        }

        #region 打印小票
        /// <summary>
        /// Static and shared by all calls. It keeps its last value until GetInstance receives a
        /// parameter array with a sixth entry.
        /// </summary>
        static private bool Pos_Scale_KGtoG = false;
        public static bool IsPCPrint(string weightScaleType)
        {
            bool isPC = false;
            if (scales != null)
            {
                // Returns false when no driver is cached.
                isPC= scales.IsPCPrint;
            }
            return isPC;
        }

        public static void Print(String weightScaleType, Dictionary<string, string> printParams,string Print_Cut)
        {
            if (scales != null)
            {
                // Print_Cut is stored on the driver before Print so that the driver's Print sees
                // it.
                scales.Print_Cut = Print_Cut;
                scales.Print(printParams);
            }
        }
        #endregion
    }
}
