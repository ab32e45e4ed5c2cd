/*
 * The parameters the main program hands to the scale window. ScaleParm starts as a default object,
 * so its fields read "0" and "1" until the caller sets them.
 */
namespace Km_CalculateWeightScale
{
    /// <summary>
    /// 主程序交给秤窗体的参数，由主程序放入Km_ScaleCommon.km_scalefun
    /// </summary>
    public class Km_ScaleFun
    {
        public Km_ScaleParm ScaleParm { get; set; } = new Km_ScaleParm();
    }

    public class Km_ScaleParm
    {
        /// <summary>
        /// 主窗体句柄(十进制文本)，"0"表示没有
        /// </summary>
        public string HandleMain { get; set; } = "0";

        /// <summary>
        /// "1"保留任务栏
        /// </summary>
        public string IsKeepTaskBar { get; set; } = "1";
    }
}
