using System;
using System.Collections.Generic;

namespace JalnoVo
{
    /// <summary>
    /// Plain data holder for one loyalty-card member; only CardFlag and Status carry logic, and
    /// every other member is a field or auto-property with no checks.
    /// </summary>
    public class Vip
    {
        /// <summary>
        /// Starts as an empty string rather than null, unlike the other string members, so string
        /// calls on it do not throw on a new object.
        /// </summary>
        public string ItemId = "";
        /// <summary>
        /// Starts at zero; nothing in this class changes or limits it, so negative values are
        /// possible if callers write them.
        /// </summary>
        public int RemainCounter = 0;
        private string cardFlag;
        private string status;
        /// <summary>
        /// Public field, not a property, so it is not seen by code that reflects over properties
        /// only.
        /// </summary>
        public string IdentityCardId;
        /// <summary>
        /// Public field that starts null; callers must assign it before reading its members.
        /// </summary>
        public VipCls VipClsMode;
        /// <summary>
        /// Auto-properties below have no validation; dates such as BeginDate and EndDate are kept
        /// as strings, so their format is whatever the caller supplies.
        /// </summary>
        public string Id { get; set; }
        public string VipName { get; set; }
        public string VipClsId { get; set; }
        public string VipClsName { get; set; }
        /// <summary>
        /// 卡标志，special_line,vip_line,branch_line
        /// </summary>
        public string CardFlag
        {
            get
            {
                // Returns the exact string last set, which can differ in form from VipCardFlag,
                // for example a numeric string; it stays null until the setter has run once.
                return cardFlag;
            }
            set
            {
                // Enum.Parse runs before the backing field is assigned, so a null value throws
                // ArgumentNullException and an empty, whitespace or unknown name throws
                // ArgumentException, and in both cases cardFlag and VipCardFlag keep their
                // previous values. The match is case-sensitive, and a numeric string is also
                // accepted, becoming that number cast to the enum even if no member has it.
                VipCardFlag = (VelleVel.Vip.VipCardFlags)(Enum.Parse(typeof(VelleVel.Vip.VipCardFlags), value));
                cardFlag = value;
            }
        }
        /// <summary>
        /// 卡标志,special_line,vip_line,branch_line
        /// </summary>
        public VelleVel.Vip.VipCardFlags VipCardFlag { get; set; }
        /// <summary>
        /// 卡标志名
        /// </summary>
        public string CardFlagName { get; set; }
        /// <summary>
        /// 卡状态
        /// </summary>
        public VelleVel.Vip.VipCardStatus VipCardStatus { get; set; }
        /// <summary>
        /// 卡状态
        /// </summary>
        public string Status
        {
            get
            {
                // Null until first assigned, while VipCardStatus starts at the enum's default
                // (zero) value, so on a new object the two do not correspond.
                return status;
            }
            set
            {
                // Same rule as CardFlag: a null, empty or unrecognised status string throws before
                // status is stored, so a failed assignment leaves both Status and VipCardStatus as
                // they were.
                VipCardStatus = (VelleVel.Vip.VipCardStatus)(Enum.Parse(typeof(VelleVel.Vip.VipCardStatus), value));
                status = value;
            }
        }
        /// <summary>
        /// 卡状态名
        /// </summary>
        public string StatusName { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }

        public string BranchId { get; set; }
        public string Mobile { get; set; }
        /// <summary>
        /// 累计消费
        /// </summary>
        public double TotalConsAmt { get; set; }

        /// <summary>
        /// 累计积分
        /// </summary>
        public double TotalIntegral { get; set; }

        /// <summary>
        /// 可用积分
        /// </summary>
        public double Integral { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string Sn { get; set; }
        /// <summary>
        /// 秘卡余额
        /// </summary>
        public double MWBalance { get; set; }
        /// <summary>
        /// 余额,页面显示
        /// </summary>
        public double Balance { get; set; }
        /// <summary>
        /// 加密后余额
        /// </summary>
        public double EncryptBalance { get; set; }
        /// <summary>
        /// 密码，页面使用
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 判断是否有一生密码
        /// </summary>
        public bool HasYsPassword { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Addr { get; set; }
        /// <summary>
        /// 会员储值
        /// </summary>
        public string Deposit { get; set; }
        /// <summary>
        /// 介绍卡
        /// </summary>
        public string IntroduceCard { get; set; }
        /// <summary>
        /// 生日
        /// </summary>
        public string Birthday { get; set; }
        /// <summary>
        /// 累计消费次数
        /// </summary>
        public double TotalConsTimes { get; set; }
        /// <summary>
        /// 累计充值
        /// </summary>
        public double RechargingAmt { get; set; }
        


        /// <summary>
        /// 制卡日期
        /// </summary>
        public string MakeDate { get; set; }

        /// <summary>
        /// 发卡日期
        /// </summary>
        public string SendDate { get; set; }

        /// <summary>
        /// 身高
        /// </summary>
        public string Height { get; set; }

        /// <summary>
        /// 年级
        /// </summary>
        public string Grade { get; set; }

        /// <summary>
        /// 体重
        /// </summary>
        public string Weight { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 是否接受消息提示
        /// </summary>
        public string AcceptMessageFlag { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string Zip { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// QQ
        /// </summary>
        public string QQ { get; set; }

        /// <summary>
        /// 工作单位
        /// </summary>
        public string WorkUnit { get; set; }

        /// <summary>
        /// 区域
        /// </summary>
        public string VipRegionId { get; set; }

        /// <summary>
        /// 职业
        /// </summary>
        public string TradeId { get; set; }
        /// <summary>
        /// 职业
        /// </summary>
        public string TradeId2 { get; set; }
        /// <summary>
        /// 职业
        /// </summary>
        public string TradeId3 { get; set; }

        /// <summary>
        /// 应收
        /// </summary>
        public double Dues { get; set; }

        /// <summary>
        /// 统计里程
        /// </summary>
        public double Num1 { get; set; }

        /// <summary>
        /// 积分余额
        /// </summary>
        public double Num2 { get; set; }

        /// <summary>
        /// 可用积分
        /// </summary>
        public double Num3 { get; set; }

        /// <summary>
        /// 会员简称
        /// </summary>
        public string Other1 { get; set; }

        /// <summary>
        /// 会员简称
        /// </summary>
        public string Other2 { get; set; }

        /// <summary>
        /// 会员简称
        /// </summary>
        public string Other3 { get; set; }

        /// <summary>
        /// 现金余额
        /// </summary>
        public double SmallChange { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 卡类标志
        /// </summary>
        public string VipClsCardFlag { get; set; }

        /// <summary>
        /// 信用额度
        /// </summary>
        public double CreditAmt { get; set; }

        /// <summary>
        /// 可用信用额度
        /// </summary>
        public double ValidCreditAmt { get; set; }

        /// <summary>
        /// 信用额度门店授权标志
        /// </summary>
        public string VipCreditBranchGrantFlag { get; set; }

        /// <summary>
        /// 赠送余额
        /// </summary>
        public double PresentBalance { get; set; }

        /// <summary>
        /// 刷脸id
        /// </summary>
        public string FaceId { get; set; }

        /// <summary>
        /// 兑换信息
        /// </summary>
        public System.Data.DataTable IntegralExChangeTable { get; set; }

        /// <summary>
        /// 挂账信息
        /// </summary>
        public System.Data.DataTable GZTable{ get; set; }
        /// <summary>
        /// 已交账累计消费
        /// </summary>
        public double PaidTotalConsAmt { get; set; }

        /// <summary>
        /// 已交账累计返利
        /// </summary>
        public double PaidTotalRebateAmt { get; set; }

        /// <summary>
        /// 操作员编号
        /// </summary>
        public string userId { get; set; }

        /// <summary>
        /// 验证密码是否正确
        /// </summary>
        public string isPwd { get; set; }

        /// <summary>
        /// 压瘦会员数据
        /// </summary>
        public YsVipInfo YsVipModel { get; set; }

        /// <summary>
        /// 打印信息
        /// </summary>
        public List<string> PrintProjectInfo = new List<string>();
    }
}
