using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 系统产品
    /// </summary>
    public class ProductS : EntityS
    {
        /// <summary>
        /// 产品编码
        /// </summary>
        public string Code;
        /// <summary>
        /// 产品名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 是否在售 1：是 2：否
        /// </summary>
        public string IsOnSale;
        /// <summary>
        /// 授权类型 1：试用 2：正式
        /// </summary>
        public string AuthType;
        /// <summary>
        /// 授权类型名称
        /// </summary>
        public string AuthTypeName;
        /// <summary>
        /// 产品类型 1：核心系统 2：扩展产品
        /// </summary>
        public string ProductType;
        /// <summary>
        /// 产品类型名称
        /// </summary>
        public string ProductTypeName;
        /// <summary>
        /// 最新版本
        /// </summary>
        public string LatestVersion;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 默认授权次数
        /// </summary>
        public int DefaultAuthCount;

        /// <summary>
        /// 格式化产品是否在售
        /// </summary>
        public string IsOnSaleName
        {
            // Derived from IsOnSale on every read and holds no state of its own.
            get
            {
                // Only the exact string "1" counts as on sale. "2", null, empty or any other value
                // all show as stopped, so a new status code would be displayed as stopped unless
                // handled here.
                return IsOnSale == "1" ? "正常" : "停止销售";
            }
        }
    }
}
