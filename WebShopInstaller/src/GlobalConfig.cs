using System.Windows;

namespace WebShopInstaller
{
    /// <summary>
    /// Static values shared by every installer step for the whole process. Strings start empty, not
    /// null, and the site port starts at 80.
    /// </summary>
    class GlobalConfig
    {
        /// <summary>
        /// 安装目录
        /// </summary>
        internal static string InstallLocation = "";
        /// <summary>
        /// 服务器名称
        /// </summary>
        internal static string DbServerName = "";
        /// <summary>
        /// 数据库名称
        /// </summary>
        internal static string DbName = "";
        /// <summary>
        /// 网际快递IIS网站名称
        /// </summary>
        internal static string WebShopWebSiteName = "";
        /// <summary>
        /// 网际快递IIS网站端口
        /// </summary>
        internal static int WebSitePort = 80;
        /// <summary>
        /// 客户编号
        /// </summary>
        internal static string CustId = "";
        /// <summary>
        /// 网站安全码
        /// </summary>
        internal static string SafeCode = "";
        /// <summary>
        /// 系统版本号
        /// </summary>
        internal static string VersionNum = "";
        /// <summary>
        /// Defaults to true, so the authorization file is produced unless a step sets this to
        /// false.
        /// </summary>
        internal static bool CoverAuth = true;//默认做授授权文件
    }
}
