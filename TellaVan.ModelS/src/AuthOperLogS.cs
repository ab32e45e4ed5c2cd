using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 授权操作日志
    /// </summary>
    public class AuthOperLogS : EntityS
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
        /// IP地址
        /// </summary>
        public string IpAddr;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark;
        /// <summary>
        /// 描述
        /// </summary>
        public string Description;
        /// <summary>
        /// 操作员
        /// </summary>
        public string OperId;
        /// <summary>
        /// 操作类型
        /// </summary>
        public string OperType;
    }
}
