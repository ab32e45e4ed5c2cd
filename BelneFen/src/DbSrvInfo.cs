/*
 * Holds six descriptive strings about a database server and its host as a fixed value, because
 * every setter is private and only the constructor assigns them. Equals and GetHashCode both use
 * all six fields, so two instances built from the same strings compare equal and hash alike. That
 * lets them serve as dictionary keys or set members. ToString renders the same fields in
 * constructor parameter order.
 */
namespace BelneFen
{
    /// <summary>
    /// 数据库服务器信息
    /// </summary>
    public class DbSrvInfo
    {
        /// <summary>
        /// 数据库服务器名称
        /// </summary>
        private string dbSrvName;
        public string DbSrvName
        {
            get { return dbSrvName; }
            // Only the constructor assigns this, so the value cannot change after construction and
            // the hash of a stored instance stays the same.
            private set { dbSrvName = value; }
        }

        /// <summary>
        /// 数据库Version
        /// </summary>
        private string dbVersion;
        public string DbVersion
        {
            get { return dbVersion; }
            private set { dbVersion = value; }
        }

        /// <summary>
        /// 实例名称 
        /// </summary>
        private string dbInstanceName;
        public string DbInstanceName
        {
            get { return dbInstanceName; }
            private set { dbInstanceName = value; }
        }

        /// <summary>
        /// 数据库名称 
        /// </summary>
        private string dbName;
        public string DbName
        {
            get { return dbName; }
            private set { dbName = value; }
        }

        /// <summary>
        /// 硬盘盘符编码
        /// </summary>
        private string hardDiskCode;
        public string HardDiskCode
        {
            get { return hardDiskCode; }
            private set { hardDiskCode = value; }
        }

        /// <summary>
        /// 网卡MAC编码
        /// </summary>
        private string macCode;
        public string MacCode
        {
            get { return macCode; }
            private set { macCode = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbInstanceName">数据库实例名称</param>
        /// <param name="dbName">数据库名称</param>
        /// <param name="hardDiskCode">数据库服务器硬盘编码</param>
        /// <param name="macCode">数据库服务器网卡编码</param>
        /// <param name="dbSrvName">数据库服务器名称</param>
        /// <param name="dbVersion">数据库版本号</param>
        public DbSrvInfo(string dbInstanceName, string dbName, string hardDiskCode, string macCode,string dbSrvName, string dbVersion) { 
            // Arguments are stored as given; null or empty strings are accepted without any check.
            DbInstanceName = dbInstanceName;
            DbName = dbName;
            HardDiskCode = hardDiskCode;
            MacCode = macCode;
            DbSrvName = dbSrvName;
            DbVersion = dbVersion;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap around instead of throwing in checked
            // builds. With all six fields null the result is 17 * 31^6 = 15087562577, which wraps
            // to -2092306607.
            unchecked
            {
                int hash = 17;
                // A null field contributes 0, so it mixes the same as a string whose hash is 0;
                // Equals still tells the two apart.
                hash = hash * 31 + (this.DbInstanceName == null ? 0 : this.DbInstanceName.GetHashCode());
                hash = hash * 31 + (this.DbName == null ? 0 : this.DbName.GetHashCode());
                hash = hash * 31 + (this.HardDiskCode == null ? 0 : this.HardDiskCode.GetHashCode());
                hash = hash * 31 + (this.MacCode == null ? 0 : this.MacCode.GetHashCode());
                hash = hash * 31 + (this.DbSrvName == null ? 0 : this.DbSrvName.GetHashCode());
                hash = hash * 31 + (this.DbVersion == null ? 0 : this.DbVersion.GetHashCode());
                return hash;
            }
        }
        public override bool Equals(object obj)
        {
            // Subclass instances also pass the is test and are compared on the same six fields.
            if (obj == null || !(obj is DbSrvInfo))
                return false;

            DbSrvInfo other = obj as DbSrvInfo;
            // String == compares contents ordinally and case-sensitively and treats two nulls as
            // equal, which matches the 0 that GetHashCode gives for null.
            return this.DbInstanceName == other.DbInstanceName
                && this.DbName == other.DbName
                && this.HardDiskCode == other.HardDiskCode
                && this.MacCode == other.MacCode
                && this.DbSrvName == other.DbSrvName
                && this.DbVersion == other.DbVersion;
        }
        public override string ToString()
        {
            // Null fields appear as empty text in the formatted result.
            return string.Format("数据库实例名称:{0};数据库名称:{1};DB服务器硬盘编号:{2};DB服务器网卡编号:{3};DB服务器名称:{4};DB版本号:{5}"
                , new object[] { this.DbInstanceName, this.DbName, this.HardDiskCode, this.MacCode, this.DbSrvName, this.DbVersion });
        }
    }
}
