namespace PelmeRa.Web.App_Start
{
    /// <summary>
    /// 系统设置（SysSetting）的键
    /// </summary>
    public class Consts
    {
        /// <summary>
        /// 数据库脚本版本
        /// </summary>
        public const string System_Version_SQL = "System_Version_SQL";

        /// <summary>
        /// 密码过期时间，单位天
        /// </summary>
        public const string System_Password_ExpirationDays = "System_Password_ExpirationDays";

        /// <summary>
        /// 多版本识别码
        /// </summary>
        public const string System_MultiVersion_Ident = "System_MultiVersion_Ident";

        /// <summary>
        /// 多版本类型
        /// </summary>
        public const string System_MultiVersion_Type = "System_MultiVersion_Type";
    }
}
