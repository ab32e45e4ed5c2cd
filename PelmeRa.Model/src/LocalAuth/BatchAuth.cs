using LanteTec.Model;

namespace PelmeRa.Model.LocalAuth
{
    /// <summary>
    /// Has no Table or PK attribute, unlike the other entities here, so it is not bound to a table
    /// in the shown code. Every field, counts and dates included, is held as a string, so callers
    /// must parse AuthCount, BuyDate and BatchExpireDate themselves.
    /// </summary>
    public class BatchAuth : Entity
    {
        /// <summary>
        /// 授权客户ID
        /// </summary>
        public string CustId { get; set; }

        /// <summary>
        /// 授权客户名称
        /// </summary>
        public string CustName { get; set; }

        /// <summary>
        /// 授权批次号
        /// </summary>
        public string BatchId { get; set; }

        /// <summary>
        /// 授权数量
        /// </summary>
        public string AuthCount { get; set; }

        /// <summary>
        /// 购买日期
        /// </summary>
        public string BuyDate { get; set; }

        /// <summary>
        /// 批次过期日期
        /// </summary>
        public string BatchExpireDate { get; set; }

        /// <summary>
        /// 加密密钥
        /// </summary>
        public string EncryKey { get; set; }

        /// <summary>
        /// 加密索引
        /// </summary>
        public string EncryIndex { get; set; }
    }
}
