using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 客户数据库更改记录模型
    /// </summary>
    public class CustDbChangeRecS : EntityS
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 客户编码
        /// </summary>
        public string CustId;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustName;
        /// <summary>
        /// 数据库服务器名
        /// </summary>
        public string DBSrvName;
        /// <summary>
        /// 数据库名
        /// </summary>
        public string DBName;
        /// <summary>
        /// 数据实例名
        /// </summary>
        public string DBInstanceName;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
    }
}
