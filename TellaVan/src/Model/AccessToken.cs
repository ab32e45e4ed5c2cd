/*
 * Carries the customer and database-server identity of one installation as a plain object.
 * GenToken copies its eight arguments one-to-one onto the properties without checking them, so
 * null or empty values pass through unchanged.
 */
namespace TellaVan.Model
{
    /// <summary>
    /// 在线注册访问令牌：客户与数据库服务器的标识，压缩后交给页面，注册时再还原。
    /// It identifies the installation only; it grants no licence.
    /// </summary>
    public class AccessToken
    {
        public string CustId { get; set; }
        public string CustName { get; set; }
        public string DbInstanceName { get; set; }
        public string DbName { get; set; }
        /// <summary>
        /// Hardware identifiers are stored as the text the caller passes; nothing here reads them
        /// from the machine.
        /// </summary>
        public string HardDiskCode { get; set; }
        public string MacCode { get; set; }
        public string Reserved1 { get; set; }
        public string Reserved2 { get; set; }

        /// <summary>
        /// Same result as an object initializer; the fixed argument order must line up with the
        /// properties listed above.
        /// </summary>
        public static AccessToken GenToken(string custId, string custName, string dbInstanceName, string dbName,
            string hardDiskCode, string macCode, string reserved1, string reserved2)
        {
            return new AccessToken
            {
                CustId = custId,
                CustName = custName,
                DbInstanceName = dbInstanceName,
                DbName = dbName,
                HardDiskCode = hardDiskCode,
                MacCode = macCode,
                Reserved1 = reserved1,
                Reserved2 = reserved2
            };
        }
    }
}
