/*
 * Reads a weight from a scale through the native read_port call in myport.dll and reports it in
 * the dictionary shape that the CalulateWeight base class uses. No Open or Close is defined here.
 * Each GetScaleReturnParams call passes a port number to read_port and parses the returned text as
 * a decimal. Results are kept in inherited fields and copied into string entries. Messages and
 * Returns are "" and 1 on success, or an error text and -1 on failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    public class ACS_AA_JJ : CalulateWeight
    {

        public static string ScaleNameType = "太航-ACS_AA_JJ-PC秤*ACS_AA_JJ";

        public static string ScaleTip = "1、端口默认为COM1，可根据情况自行选择\r\n2、波特率：9600\r\n3、其他设置无要求\r\n注意：打印使用指令打印，可根据情况自行选择";
        
        #region 构造Form动态参数字典
        //构造Form动态界面参数字典
        public static Dictionary<string, string> defaultArguments()
        {
            // Each call builds a new dictionary, so a caller can change the one it gets without
            // affecting the defaults returned by later calls.
            Dictionary<string, string> arguments = new Dictionary<string, string>();
            //端口
            arguments.Add("WeighPort", "COM1");
            //波特
            arguments.Add("BaudRate", "9600");
            //数据位
            arguments.Add("DataLength", "8");
            //停止位
            arguments.Add("StopLength", "1");
            //校验位
            arguments.Add("OddEven", "0");
            return arguments;
        }
        #endregion
        #region  DLL引用
        // 获取数据
        [DllImport("myport.dll")]
        public static extern string read_port(int port, string str);
        #endregion

        #region 重载内容

        public ACS_AA_JJ()
        {}
        




        //取重
        public override void GetScaleReturnParams(out Dictionary<string, string> dictParams)
        {
            Messages = "";
            Returns = 1;
            dictParams = new Dictionary<string, string>();
            string reply = "";
            try
            {
                // All characters after "COM" become the port number. For example, "COM1" gives 1
                // and "COM12" gives 12.
                reply = read_port(Convert.ToInt32(this.PortName.Substring(3)), "");
          
                // Any non-empty reply counts as a reading: IsStable is set to true without
                // checking the text, and a reply that is not a decimal number throws into the
                // catch. An empty reply leaves IsStable, IsZero and weightOut at their previous
                // values.
                if (!string.IsNullOrEmpty(reply))
                {
                    this.IsStable = true;
                    this.weightOut = Convert.ToDecimal(reply);
                    // The parsed decimal is compared exactly, so "0" and "0.000" both count as
                    // zero, while "0.001" does not.
                    if (this.weightOut == 0.000M)
                    {
                        this.IsZero = true;
                    }
                    else
                    {
                        this.IsZero = false;
                    }
                }

            }
            catch (Exception exception)
            {
                string strErr = "异常:" + exception.Message.ToString();
                string strLog = "GetWeightFromScale 返回取重完整数据：" + reply + strErr;
                Km_ScaleLog.WriteLog("太航ACS_AA_JJ", strLog, null);
                Messages = "太航ACS_AA_JJ"+strLog;
                Returns = -1;
            }
            // This runs after a failure as well, so WeightOut receives whatever weightOut held
            // before the exception.
            this.WeightOut = this.weightOut;
            Km_ScaleLog.WriteLog("太航ACS_AA_JJ", reply, null);
                dictParams.Add("IsStable", this.IsStable.ToString());
                dictParams.Add("IsZero", this.IsZero.ToString());
                dictParams.Add("IsSuttle", this.IsSuttle.ToString());
                dictParams.Add("IsOverLoad", this.IsOverLoad.ToString());
                dictParams.Add("IsBelowLoad", this.IsBelowLoad.ToString());
            // Weight and tare are formatted with three decimals, so 1.5 becomes "1.500".
            dictParams.Add("Weight", this.weightOut.ToString("f3"));
            dictParams.Add("TareWeight", this.tareWeight.ToString("f3"));
            dictParams.Add("ErrorMessage", this.MessageOut);
        }




        #endregion
    }
}
