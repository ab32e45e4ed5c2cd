using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 非法篡改核心文件记录模型类
    /// </summary>
    public class AbnormalFileModRecS : EntityS
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 客户编号
        /// </summary>
        public string CustId;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustName;
        /// <summary>
        /// Core.dll文件默认MD5哈希编码
        /// </summary>
        public string DefaultDllHashCode;
        /// <summary>
        /// 客户端Core.dll文件MD5哈希编码
        /// </summary>
        public string CoreDllHashCodeOnClient;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark;
        /// <summary>
        /// 核心文件文件完整路径
        /// </summary>
        public string CoreDllFileFullName;
        /// <summary>
        /// 客户端 Core.dll文件二进制内容
        /// </summary>
        public byte[] CoreDllBinaryOnClient;
    }
}
