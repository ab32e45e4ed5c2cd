using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 非法篡改授权参数记录模型
    /// </summary>
    public class IllegalAuthS : EntityS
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
        /// 客户端序列号
        /// </summary>
        public string SNOnClientSrv;
        /// <summary>
        /// 客户端核心文件的MD5码
        /// </summary>
        public string CoreDllHashCodeOnClientSrv;
        /// <summary>
        /// 硬件编码
        /// </summary>
        public string HarewareCodeOnClientSrv;
        /// <summary>
        /// 服务端序列号
        /// </summary>
        public string SNOnIDCSrv;
        /// <summary>
        /// 硬件编码
        /// </summary>
        public string HardwareCodeOnIDCSrv;
        /// <summary>
        /// 校验日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 授权次数
        /// </summary>
        public int AuthCountOnIDCSrv;
        /// <summary>
        /// 授权次数
        /// </summary>
        public int AuthCountOnClientSrv;
        /// <summary>
        /// 授权到期日期
        /// </summary>
        public DateTime ExpireDateOnIDCSrv;
        /// <summary>
        /// 授权到期日期
        /// </summary>
        public DateTime ExpireDateOnClientSrv;
        /// <summary>
        /// 非法类型
        /// </summary>
        public string IllegalType;
        /// <summary>
        /// 非法类型名称
        /// </summary>
        public string IllegalTypeName;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark;
    }
}
