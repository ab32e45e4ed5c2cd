/*
 * Wraps one shared OPOS scale object behind static methods. Open opens, claims and enables the
 * scale and subscribes to status updates, which keep IsZero and SCAL_SUE current. The zero, tare
 * and read methods then act on that object, and Close releases it.
 */
using System;
using OposScale_CCO;

namespace CalculateWeightScale
{
    public class ScaleProvider
    {
        //枚举零位状态
        public static bool IsZero { get; set; }

        public static int SCAL_SUE { get; set; }

        #region 连接电子秤
        private static OPOSScaleClass s = new OPOSScaleClass();
        /// <summary>
        /// Stores every status code. Only code 13 sets IsZero, and any other code clears it.
        /// </summary>
        private static void S_StatusUpdateEvent(int Data)
        {
            if (Data == 13)
            {
                IsZero = true;
            }
            else
            {
                IsZero = false;
            }
            SCAL_SUE = Data;
        }

        /// <summary>
        /// 打开、占用并启用OPOS秤；任一步失败返回false
        /// </summary>
        public static bool Open(string deviceName)
        {
            // Because of short-circuiting, a failed Open skips ClaimDevice. On failure no handler
            // is attached.
            if (s.Open(deviceName) != 0 || s.ClaimDevice(2000) != 0)
            {
                return false;
            }
            s.StatusUpdateEvent += S_StatusUpdateEvent;
            s.DeviceEnabled = true;
            s.ZeroValid = true;
            s.StatusNotify = 2;
            return s.DeviceEnabled;
        }

        /// <summary>
        /// 清零
        /// </summary>
        public static void SendZero()
        {
            s.ZeroScale();
        }
        /// <summary>
        /// 去皮
        /// </summary>
        public static void SendTare()
        {
            int lPosition;
            s.ReadWeight(out lPosition, 50);
            // Adds a new reading to the current tare, so repeated calls add up.
            s.TareWeight = s.TareWeight + lPosition;
        }
        /// <summary>
        /// 消皮
        /// </summary>
        public static void CleanTare()
        {
            s.TareWeight = 0;
        }

        public static void ReadWeight(out Decimal ScaleLiveWeight, out Decimal TareWeight)
        {
            int lPosition;
            s.ReadWeight(out lPosition, 10);
            // Both raw values are scaled by 0.001; for example, 1500 becomes 1.5.
            ScaleLiveWeight = Convert.ToDecimal(s.ScaleLiveWeight * 0.001);//净重
            TareWeight = Convert.ToDecimal(s.TareWeight * 0.001);//皮重
        }

        //串口释放
        public static void Close()
        {
            if (s == null) return;
            s.DeviceEnabled = false;
            s.ReleaseDevice();
            s.Close();
        }
        #endregion
    }
}
