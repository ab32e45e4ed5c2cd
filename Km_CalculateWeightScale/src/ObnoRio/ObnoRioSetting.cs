/*
 * Process-wide static settings and per-recognition state for the recognition service. Any code in
 * the process can assign them, and HttpClientUtil reads VersionNumber from here.
 */
using System.Collections.Generic;

namespace Km_CalculateWeightScale.ObnoRio
{
    /// <summary>
    /// 识别服务(YoYo AI)的设置与本次识别的状态，由主程序设置
    /// </summary>
    public static class ObnoRioSetting
    {
        public static bool isOpenAI = false;
        /// <summary>
        /// Sent as the "version" header whenever HttpClientUtil is called with withVersion.
        /// </summary>
        public static string VersionNumber = "1.2.0";
        /// <summary>
        /// 服务地址，如 http://主机
        /// </summary>
        public static string IP = "";
        /// <summary>
        /// 设备接口(/device/...)的端口，如 :端口
        /// </summary>
        public static string activePort = "";
        /// <summary>
        /// 识别接口(/v1/...)的端口，如 :端口
        /// </summary>
        public static string otherPort = "";
        public static string AIItemImageFileName = "";
        /// <summary>
        /// Collects the md5 values of images, alongside the joined text kept in Imgmd5Str.
        /// </summary>
        public static List<string> imgmd5s = new List<string>();
        public static string Imgmd5Str = "";
        /// <summary>
        /// 当前重量(kg)
        /// </summary>
        public static double Weight = 0;
        public static int CutX = 0;
        public static int CutY = 0;
        public static int CutWidth = 0;
        public static int CutHeight = 0;
    }
}
