namespace TellaVan.ModelS
{
    /// <summary>
    /// 非法访问请求记录模型
    /// </summary>
    public class IllegalRequestS : EntityS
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
        /// 请求方法
        /// </summary>
        public string MethodName;
        /// <summary>
        /// IP地址
        /// </summary>
        public string IpAddr;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark;
    }
}
