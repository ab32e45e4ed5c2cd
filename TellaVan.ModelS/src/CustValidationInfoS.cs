using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 客户校验信息模型
    /// </summary>    
    public class CustValidationInfoS : EntityS
    {
        /// <summary>
        /// 客户编码
        /// </summary>
        public string CustId;
        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProductId;
        /// <summary>
        /// 产品版本
        /// </summary>
        public string ProdVersion;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustName;
        /// <summary>
        /// 客户行业
        /// </summary>
        public string BusinessType;
        /// <summary>
        /// 客户所在省份
        /// </summary>
        public string CompanyProvince;
        /// <summary>
        /// 客户所在城市
        /// </summary>
        public string CompanyCity;
        /// <summary>
        /// 联系人
        /// </summary>
        public string Contacter;
        /// <summary>
        /// 联系人手机号
        /// </summary>
        public string ContacterMobileNum;
        /// <summary>
        /// 代理商编号
        /// </summary>
        public string ResellerId;
        /// <summary>
        /// 代理商名称
        /// </summary>
        public string ResellerName;
        /// <summary>
        /// 首次安装日期
        /// </summary>
        public DateTime InstallDate;
        /// <summary>
        /// 初次登录日期
        /// </summary>
        public DateTime FirstLoginDate;
        /// <summary>
        /// 首次授权日期
        /// </summary>
        public DateTime FirstGrantAuthDate;
        /// <summary>
        /// 最后在线认证日期
        /// </summary>
        public DateTime LastOnlineValidateDate;
        /// <summary>
        /// 授权注册码
        /// </summary>
        public string AuthCount;
        /// <summary>
        /// 有效期至
        /// </summary>
        public DateTime ExpireDate;
        /// <summary>
        /// 版本类型
        /// </summary>
        public string AuthType;
        /// <summary>
        /// 数据库服务器名
        /// </summary>
        public string DBSrvName;
        /// <summary>
        /// 数据库实例名称
        /// </summary>
        public string DBInstanceName;
        /// <summary>
        /// 数据库名
        /// </summary>
        public string DBName;
        /// <summary>
        /// 硬盘序列号
        /// </summary>
        public string HardDiskCode;
        /// <summary>
        /// 物理网卡地址
        /// </summary>
        public string MACAddr;
        /// <summary>
        /// 状态
        /// </summary>
        public string Status;
        /// <summary>
        /// 状态名称
        /// </summary>
        public string StatusName;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark;
        /// <summary>
        /// 是否需要屏蔽登陆界面前面的提示
        /// </summary>
        public string MaskLoginPref;
        /// <summary>
        /// 登陆页面跳转链
        /// </summary>
        public string LoginPageUrl;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 数据库版本
        /// </summary>
        public string DBVersion;
        /// <summary>
        /// 延期使用次数
        /// </summary>
        public int DelayExpireDateTimes;
        /// <summary>
        /// 注册码有效期
        /// </summary>
        public DateTime RegExpireDate;
        /// <summary>
        /// 是否验证核心文件
        /// </summary>
        public string IgnoreOnValidationError;
        /// <summary>
        /// 更新授权信息最后时间
        /// </summary>
        public DateTime UpdateRegInfoDate;
        /// <summary>
        /// 状态值（用于更新授权信息时，保留更新授权信息前的状态）
        /// </summary>
        public string StatusBeforeDisable;
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName;

    }
}
