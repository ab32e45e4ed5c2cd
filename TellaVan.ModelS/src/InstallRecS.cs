using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 安装记录模型
    /// </summary>
    public class InstallRecS : EntityS
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProductId;
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName;
        /// <summary>
        /// 客户编号
        /// </summary>
        public string CustId;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustName;
        /// <summary>
        /// 安装日期
        /// </summary>
        public DateTime InstallDate;
        /// <summary>
        /// 客户端IP地址
        /// </summary>
        public string IpAddr;
        /// <summary>
        /// IP地区的所在省份
        /// </summary>
        public string ProvinceFromIp;
        /// <summary>
        /// IP地区所在城市
        /// </summary>
        public string CityFromIp;
        /// <summary>
        /// 录入日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 核心文件的Hash编码
        /// </summary>
        public string CoreDllHashCode;
        /// <summary>
        /// 安全码
        /// </summary>
        public string SafeCode;
        /// <summary>
        /// 屏蔽登陆页面之前的提示信息
        /// </summary>
        public string MaskLoginPref;
    }
}
