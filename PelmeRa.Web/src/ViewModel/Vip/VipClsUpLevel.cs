/*
 * Describes member class upgrade and downgrade rules as plain records: each up-level entry holds
 * month windows, amount and integral thresholds and a higher target class, each down-level entry a
 * month window, an amount and a lower target class. The setting object carries both lists; no code
 * here applies them.
 */
using System.Collections.Generic;
using PelmeRa.Model;

namespace PelmeRa.Web.ViewModel.Vip
{
    public class VipClsUpLevel
    {
        public string VipClsId { get; set; }
        public string VipClsName { get; set; }
        public int RecentAmtUpMonth { get; set; }
        public double LimitConsAmt { get; set; }
        public int RecentIntegralUpMonth { get; set; }
        public double LimitConsIntegral { get; set; }
        public double OneLimitConsAmt { get; set; }
        public string HigherId { get; set; }
        public string HigherName { get; set; }

    }

    public class VipClsDownLevel
    {
        public string VipClsId { get; set; }
        public string VipClsName { get; set; }
        public int RecentDownMonth { get; set; }
        public double DownAmount { get; set; }
        public string DownVipClsId { get; set; }
        public string DownVipClsName { get; set; }
        public string DownDataType { get; set; }
    }
    //会员升降级设置
    public class VipUpDwnLevelSetting
    {
        /// <summary>
        /// Either list is null until assigned; no entries are created here.
        /// </summary>
        public List<VipClsUpLevel> VipClsAmtUpLevelList { get; set; }
        public List<VipClsDownLevel> VipClsDownLevelList { get; set; }
    }

}
