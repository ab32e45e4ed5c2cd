namespace MireLio.Common
{
    /// <summary>
    /// 联机通讯
    /// </summary>
    public class Common
    {
        /// <summary>
        /// 调试
        /// </summary>
        public static bool isDebug = false;
    }
}
