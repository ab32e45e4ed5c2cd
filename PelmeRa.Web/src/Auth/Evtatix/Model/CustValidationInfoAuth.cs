namespace PelmeRa.Web.Auth.Evtatix.Model
{
    /// <summary>
    /// 客户服务器信息（上传/更新到授权平台的数据库服务器环境）
    /// </summary>
    public class CustValidationInfoAuth
    {
        /// <summary>
        /// 客户号
        /// </summary>
        public string custId { get; set; }
        /// <summary>
        /// 数据库实例名称
        /// </summary>
        public string dbInstanceName { get; set; }
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string dbName { get; set; }
        /// <summary>
        /// 数据库服务器名称
        /// </summary>
        public string dbsrvName { get; set; }
        /// <summary>
        /// 数据库版本
        /// </summary>
        public string dbVersion { get; set; }
        /// <summary>
        /// 硬盘编码
        /// </summary>
        public string hardDiskCode { get; set; }
        /// <summary>
        /// MAC地址
        /// </summary>
        public string macAddr { get; set; }
    }
}
