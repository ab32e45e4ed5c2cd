using System.Web;

namespace PelmeRa.Web.Auth.Evtatix.Model
{
    /// <summary>
    /// 激活
    /// </summary>
    public class RegInfoAuth
    {
        /// <summary>
        /// 客户号
        /// </summary>
        public string custId { get; set; }
        /// <summary>
        /// 公司客户名称
        /// </summary>
        public string custName { get; set; }
        /// <summary>
        /// 公司地址
        /// </summary>
        public string companyProvince { get; set; }
        /// <summary>
        /// 公司地址
        /// </summary>
        public string companyCity { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        public string businessType { get; set; }
        /// <summary>
        /// 代理商编号
        /// </summary>
        public string resellerId { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        public string contacter { get; set; }
        /// <summary>
        /// 联系人手机号
        /// </summary>
        public string contacterMobileNum { get; set; }
        /// <summary>
        /// 提交SN授权数据时所在的数据库实例名称
        /// </summary>
        public string dbNstanceName { get; set; }
        /// <summary>
        /// 提交SN授权数据时所在的数据库名称
        /// </summary>
        public string dbName { get; set; }
        /// <summary>
        /// 数据库服务机器名
        /// </summary>
        public string dbsrvName { get; set; }
        /// <summary>
        /// 硬盘ID
        /// </summary>
        public string hardDiskCode { get; set; }

        /// <summary>
        /// mac地址
        /// </summary>
        public string macAddr { get; set; }

        /// <summary>
        /// 遮罩登陆页面控制参数
        /// </summary>
        public string maskLoginPref { get; set; }
        /// <summary>
        /// 遮罩的登陆页面的功能URL
        /// </summary>
        public string loginPageUrl { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public string productId { get; set; }
        /// <summary>
        /// 安装时间
        /// </summary>
        public string installDate { get; set; }
        /// <summary>
        /// 数据库版本
        /// </summary>
        public string dbVersion { get; set; }
        /// <summary>
        /// ERP程序dll文件校验码
        /// </summary>
        public string coreDllHashCode { get; set; }


        /// <summary>
        /// 首次提交
        /// </summary>
        public bool isFirstTimeSubmit { get; set; }
        /// <summary>
        /// 是否pb
        /// </summary>
        public bool isPBProcuct { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        public string opType { get; set; }
        /// <summary>
        /// 操作日期
        /// </summary>
        public string operDate { get; set; }
        /// <summary>
        /// 客户编号
        /// </summary>
        public string custNo { get; set; }
        /// <summary>
        /// 产品版本
        /// </summary>
        public string prodVersion { get; set; }
        /// <summary>
        /// ResellerReqVO
        /// </summary>
        public ResellerReqVO resellerReqVO { get; set; }
        /// <summary>
        /// scm的custid绑定
        /// </summary>
        public string scmBindCustId { get; set; }
        /// <summary>
        ///客户状态
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// All members here are plain auto-properties with no defaults. Any member left unset stays
        /// null (the strings and resellerReqVO) or false (the two flags). This image is a string,
        /// so its content has to be in text form already.
        /// </summary>
        public string bizLicenseImg { get; set; }
    }

    /// <summary>
    /// ResellerReqVO
    /// </summary>
    public class ResellerReqVO
    {
        /// <summary>
        /// 登陆账号
        /// </summary>
        public string account { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string mobileNum { get; set; }
        /// <summary>
        /// 登陆密码
        /// </summary>
        public string password { get; set; }
        /// <summary>
        /// 代理商机构ID
        /// </summary>
        public string resellerOrgId { get; set; }
    }
}
