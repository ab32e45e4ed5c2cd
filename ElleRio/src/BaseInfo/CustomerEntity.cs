using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// 客户类
    /// </summary>
    [DataContract]
    public class CustomerEntity
    {
        /// <summary>
        /// 客户ID
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// 客户区域ID
        /// </summary>
        [DataMember]
        public string CustomerRegionId { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public string Status { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 助记码
        /// </summary>
        [DataMember]
        public string MnemonicCode { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        [DataMember]
        public string Addr { get; set; }
        /// <summary>
        /// 营业员
        /// </summary>
        [DataMember]
        public string SalesMan { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        [DataMember]
        public string Linkman { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        [DataMember]
        public string Tel { get; set; }
        /// <summary>
        /// 传真
        /// </summary>
        [DataMember]
        public string Fax { get; set; }
        /// <summary>
        /// 邮编
        /// </summary>
        [DataMember]
        public string Zip { get; set; }
        /// <summary>
        /// 手机
        /// </summary>
        [DataMember]
        public string Mobile { get; set; }
        /// <summary>
        /// EMail地址
        /// </summary>
        [DataMember]
        public string Email { get; set; }
        /// <summary>
        /// 联盟标志
        /// </summary>
        [DataMember]
        public string LeagueFlag { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        [DataMember]
        public string SettleFlag { get; set; }
        /// <summary>
        /// 接收消息标志
        /// </summary>
        [DataMember]
        public string AcceptMessageFlag { get; set; }
        /// <summary>
        /// 结算天数
        /// </summary>
        [DataMember]
        public double SettleDays { get; set; }
        /// <summary>
        /// 结算周期
        /// </summary>
        [DataMember]
        public double SettlePeriod { get; set; }
        /// <summary>
        /// 信用额度
        /// </summary>
        [DataMember]
        public double CreditLine { get; set; }
        /// <summary>
        /// 银行
        /// </summary>
        [DataMember]
        public string Bank { get; set; }
        /// <summary>
        /// 账号
        /// </summary>
        [DataMember]
        public string AccountNo { get; set; }
        /// <summary>
        /// 税务登记证
        /// </summary>
        [DataMember]
        public string TaxNo { get; set; }
        /// <summary>
        /// 营业执照号
        /// </summary>
        [DataMember]
        public string BusinessLicenseNo { get; set; }
        /// <summary>
        /// 退货开户银行
        /// </summary>
        [DataMember]
        public string CashBank { get; set; }
        /// <summary>
        /// 退货户名
        /// </summary>
        [DataMember]
        public string CashBankHolder { get; set; }
        /// <summary>
        /// 退货账号
        /// </summary>
        [DataMember]
        public string CashBankAcctNo { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        [DataMember]
        public string OperId { get; set; }
        /// <summary>
        /// 操作日期
        /// </summary>
        [DataMember]
        public string OperDate { get; set; }
        /// <summary>
        /// 修改操作员
        /// </summary>
        [DataMember]
        public string ModifyOper { get; set; }
        /// <summary>
        /// 修改日期
        /// </summary>
        [DataMember]
        public string ModifyDate { get; set; }
        /// <summary>
        /// 字符类其他字段1
        /// </summary>
        [DataMember]
        public string Other1 { get; set; }
        /// <summary>
        /// 字符类其他字段2
        /// </summary>
        [DataMember]
        public string Other2 { get; set; }
        /// <summary>
        /// 字符类其他字段3
        /// </summary>
        [DataMember]
        public string Other3 { get; set; }
        /// <summary>
        /// 数值类其他字段1
        /// </summary>
        [DataMember]
        public double Num1 { get; set; }
        /// <summary>
        /// 数值类其他字段2
        /// </summary>
        [DataMember]
        public double Num2 { get; set; }
        /// <summary>
        /// 数值类其他字段3
        /// </summary>
        [DataMember]
        public double Num3 { get; set; }
        /// <summary>
        /// 地址2
        /// </summary>
        [DataMember]
        public string Addr1 { get; set; }
        /// <summary>
        /// 电话2
        /// </summary>
        [DataMember]
        public string Tel1 { get; set; }
        /// <summary>
        /// 客户行业ID
        /// </summary>
        [DataMember]
        public string CustomerTradeId { get; set; }
        /// <summary>
        /// 客户等级
        /// </summary>
        [DataMember]
        public string GradeId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo { get; set; }
        /// <summary>
        /// 软件会员编号
        /// </summary>
        [DataMember]
        public string SoftwareId { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        [DataMember]
        public string ProductName { get; set; }
        /// <summary>
        /// 登记码
        /// </summary>
        [DataMember]
        public string RegisterNo { get; set; }
        /// <summary>
        /// 加密狗编号
        /// </summary>
        [DataMember]
        public string DogId { get; set; }
        /// <summary>
        /// 服务器Url
        /// </summary>
        [DataMember]
        public string ServiceUrl { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        [DataMember]
        public string VersionNo { get; set; }
        /// <summary>
        /// 有效标志位
        /// </summary>
        [DataMember]
        public string ValidFlag { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        [DataMember]
        public string CreateOper { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [DataMember]
        public string OrganId { get; set; }
        /// <summary>
        /// 产品编号
        /// </summary>
        [DataMember]
        public string ProductId { get; set; }
        /// <summary>
        /// 服务端版本号
        /// </summary>
        [DataMember]
        public string ServerSideVersion { get; set; }
        /// <summary>
        /// 软件类型1本地2B2B3B2C
        /// </summary>
        [DataMember]
        public string SoftwareType { get; set; }
        /// <summary>
        /// 功能:A新建,E修改
        /// </summary>
        [DataMember]
        public string Func { get; set; }

    }
}
