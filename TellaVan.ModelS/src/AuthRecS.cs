using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 授权操作记录
    /// </summary>
    public class AuthRecS : EntityS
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
        /// 代理商编码
        /// </summary>
        public string ResellerId;
        /// <summary>
        /// 代理商名称
        /// </summary>
        public string ResellerName;
        /// <summary>
        /// 产品授权类型
        /// </summary>
        public string ProductionType;
        /// <summary>
        /// 产品授权类型名称
        /// </summary>
        public string ProductionTypeName;
        /// <summary>
        /// 旧序列号
        /// </summary>
        public string OldSN;
        /// <summary>
        /// 新序列号
        /// </summary>
        public string NewSN;
        /// <summary>
        /// 旧授权次数
        /// </summary>
        public int OldAllowedAuthCount;
        /// <summary>
        /// 新授权次数
        /// </summary>
        public int NewAllowedAuthCount;
        /// <summary>
        /// 旧有效日期
        /// </summary>
        public DateTime OldExpireDate;
        /// <summary>
        /// 新有效日期
        /// </summary>
        public DateTime NewExpireDate;
        /// <summary>
        /// 操作类型
        /// </summary>
        public string OperType;
        /// <summary>
        /// 操作类型名称
        /// </summary>
        public string OperTypeName;
        /// <summary>
        /// 操作员
        /// </summary>
        public string OperId;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
    }
}
