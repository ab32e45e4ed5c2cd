using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 验证记录模型类
    /// </summary>
    public class ValidationRecS : EntityS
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
        /// 客户端硬件编码
        /// </summary>
        public string HarewareCodeOnClientSrv;
        /// <summary>
        /// 客户端序列号
        /// </summary>
        public string SNOnClientSrv;
        /// <summary>
        /// IDC服务端硬件编码
        /// </summary>
        public string HardwareCodeOnIDCServer;
        /// <summary>
        /// IDC服务端序列号
        /// </summary>
        public string SNOnIDCServer;
        /// <summary>
        /// 客户端核心文件的MD5码
        /// </summary>
        public string CoreDllHashCodeOnClientSrv;
        /// <summary>
        /// 验证日期
        /// </summary>
        public DateTime ValidationDate;
        /// <summary>
        /// 是否有效
        /// </summary>
        public string IsValid;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 验证方式简述
        /// </summary>
        public string ValidationSummary;
        /// <summary>
        /// 授权客户名称
        /// </summary>
        public string AuthCustName;
        /// <summary>
        /// 实际运行授权客户名称
        /// </summary>
        public string RealCustName;

        /// <summary>
        /// 格式化身份验证为有效
        /// </summary>
        public string IsValidName
        {
            // Recomputed from IsValid on each read; changing IsValid changes this text at once.
            get
            {
                // Only the exact string "1" is shown as valid. Null, empty, "0" or any other code
                // shows as invalid, so a record whose IsValid was never set reads as invalid.
                return (this.IsValid == "1") ? "有效" : "无效";
            }
        }
    }
}
