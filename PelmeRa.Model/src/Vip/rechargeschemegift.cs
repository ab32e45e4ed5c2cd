using System;
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    /// <summary>
    /// 会员充值套餐赠送礼券信息表
    /// </summary>
    [Desc("会员充值赠券")]
    [Table("RechargeSchemeGifts")]
    [JoinTables(@" left join GiftTicketCls b on b.Id = a.GiftTicketClsId 
    ")]
    public class RechargeSchemeGift : Entity
    {
        #region 属性
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 充值套餐编码
        /// </summary>
        [Desc("套餐编码")]
        public string SchemeId { get; set; }

        /// <summary>
        /// 礼券类型编码
        /// </summary>
        [Desc("礼券类别编码")]
        public string GiftTicketClsId { get; set; }

        /// <summary>
        /// 礼券类别名称
        /// </summary>
        [Desc("礼券类别名称")]
        [Derive("b.Name")]
        public string GiftTicketClsName { get; set; }

        /// <summary>
        /// 赠送张数
        /// </summary>
        [Desc("张数")]
        public int GiftNumber { get; set; }

        /// <summary>
        /// 礼券的有效期标识
        /// </summary>
        [Desc("礼券有效期标识")]
        public string GiftValidPeriodFlag { get; set; }

        /// <summary>
        /// 礼券有效期开始日期
        /// </summary>
        [Desc("礼券开始有效期")]
        public DateTime GiftBeginDate { get; set; }

        /// <summary>
        /// 礼券有效期结束日期
        /// </summary>
        [Desc("礼券结束有效期")]
        public DateTime GiftEndDate { get; set; }

        /// <summary>
        /// 礼券有效期开始后 N 天后生效
        /// </summary>
        [Desc("礼券有效期开始天数")]
        public int GiftBeginValidDays { get; set; }

        /// <summary>
        /// 礼券有效期 N 天
        /// </summary>
        [Desc("礼券有效期天数")]
        public double GiftValidDays { get; set; }
        #endregion
    }
}
