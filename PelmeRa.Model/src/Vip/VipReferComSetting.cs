/*
 * Maps the commission rate, stored as text, for each referrer level, keyed by the integer level
 * number.
 */
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    [Desc("会员积分提成设置")]
    [Table("VipReferComSetting")]
    public class VipReferComSetting : Entity
    {
        [PK, Desc("介绍人级数")]
        public int ReferSeries { set; get; }

        [Desc("提成比例")]
        public string IntegralComRate { set; get; }
    }
}
