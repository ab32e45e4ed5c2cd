using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 代理商操作流水模型
    /// </summary>
    public class AgencyOperationFlowS : EntityS
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 代理商编码
        /// </summary>
        public string ResellerId;
        /// <summary>
        /// 代理商名称
        /// </summary>
        public string ResellerName;
        /// <summary>
        /// 客户编码
        /// </summary>
        public string CustId;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustName;
        /// <summary>
        /// 操作类型
        /// </summary>
        public string OperType;
        /// <summary>
        /// 操作类型名称
        /// </summary>
        public string OperTypeName;
        /// <summary>
        /// 授权次数
        /// </summary>
        public int AuthCount;
        /// <summary>
        /// 授权类型
        /// </summary>
        public string AuthType;
        /// <summary>
        /// 授权类型名称
        /// </summary>
        public string AuthTypeName;
        /// <summary>
        /// 有效期
        /// </summary>
        public DateTime ExpireDate;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark;
    }
}
