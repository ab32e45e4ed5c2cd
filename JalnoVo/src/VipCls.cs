using System;
using VelleVel.Vip;

namespace JalnoVo
{
    /// <summary>
    /// VipCls
    /// </summary>
    public class VipCls
    {
        #region -> 属性
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// IntegralFlag
        /// </summary>
        public string IntegralFlag { get; set; }
        /// <summary>
        /// VipClsCardFlag
        /// </summary>
        private string vipClsCardFlag;
        /// <summary>
        /// VipClsCardFlag
        /// </summary>
        public string VipClsCardFlag
        {
            // Returns the raw text as last set, even though the parsed enum property below can be
            // set on its own and drift from it.
            get { return vipClsCardFlag; }
            set
            {
                vipClsCardFlag = value;
                // Enum.Parse runs on every set: a null value throws ArgumentNullException, and an
                // empty or unknown name throws ArgumentException. Because the field is assigned
                // first, a failed parse leaves the new string stored but the enum unchanged.
                VipClsCardFlags = (VipClsCardFlag)Enum.Parse(typeof(VipClsCardFlag), value);
            }
        }
        /// <summary>
        /// VipCardFlag
        /// </summary>
        public VipClsCardFlag VipClsCardFlags { get; set; }

        /// <summary>
        /// PreferentialFlag
        /// </summary>
        public string PreferentialFlag { get; set; }
        /// <summary>
        /// SavingFlag
        /// </summary>
        private string savingFlag;
        /// <summary>
        /// SavingFlag
        /// </summary>
        public string SavingFlag
        {
            // Returns the last value that parsed without error.
            get { return savingFlag; }
            set
            {
                // Here the parse runs before the field is assigned, the reverse of VipClsCardFlag.
                // A null, empty or unknown value throws and leaves both the string and the enum as
                // they were. Keep this order if the string must never hold an unparsed value.
                VipClsCardSavingFlag = (VipClsCardSavingFlag)Enum.Parse(typeof(VipClsCardSavingFlag), value);
                savingFlag = value;
            }
        }

        /// <summary>
        /// VipClsCardSavingFlag
        /// </summary>
        public VipClsCardSavingFlag VipClsCardSavingFlag { get; set; }

        /// <summary>
        /// Discount
        /// </summary>
        public double Discount { get; set; }
        /// <summary>
        /// Deposit
        /// </summary>
        public double Deposit { get; set; }
        /// <summary>
        /// PreferentialType
        /// </summary>
        public string PreferentialType { get; set; }
        /// <summary>
        /// PriceType
        /// </summary>
        public string PriceType { get; set; }
        /// <summary>
        /// SuperBranchGrantFlag
        /// </summary>
        public string SuperBranchGrantFlag { get; set; }
        /// <summary>
        /// Integralcondition
        /// </summary>
        public double Integralcondition { get; set; }

        /// <summary>
        /// 卡类型允许退卡标识
        /// </summary>
        public string ReturnCardFlag { get; set; }

        /// <summary>
        /// 优惠折扣方式 DirectDisCount直接折扣,ConsAmt按消费递进  Others 全扣
        /// </summary>
        public string DiscountType { get; set; }
        /// <summary>
        /// 是否允许POS机开卡
        /// </summary>
        public string IsPosOpenCard { get; set; }
        /// <summary>
        /// 卡类缴费标记
        /// </summary>
        public string PaidFlag { get; set; }
        /// <summary>
        /// 卡的手续费用
        /// </summary>
        public double VipFee { get; set; }
        /// <summary>
        /// 卡的有效期
        /// </summary>
        public int Validity { get; set; }
        /// <summary>
        /// 消费金额上限
        /// </summary>
        public double MaxConsAmt { get; set; }

        /// <summary>
        /// 购物返利标识
        /// </summary>
        public string ShoppingRebateFlag { get; set; }

        /// <summary>
        /// 返利金额
        /// </summary>
        public double ShoppingRebateAmt { get; set; }

        /// <summary>
        /// 超越门店级折扣品类折扣
        /// </summary>
        public string SuperItemClsGrantFlag { get; set; }

        /// <summary>
        /// 会员卡支消费时间限制在范围内才扣
        /// </summary>
        public string BeginTime { get; set; }

        /// <summary>
        /// 会员卡支消费时间限制在范围内才扣
        /// </summary>
        public string EndTime { get; set; }
        #endregion
    }
}
