/*
 * Condition rows for member groups and for precision marketing share one column layout, defined in
 * BaseVipGroupEntry. The two subclasses change only the table: VipGroupEntry or
 * PrecisionMarketingEntry.
 */
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 会员群体条件设置 
    /// </summary>
    [Table("VipGroupEntry"), Desc("会员群体子表")]
    public class VipGroupEntry : BaseVipGroupEntry
    {
        #region property

        #endregion

    }

    [Table("PrecisionMarketingEntry"), Desc("精准营销子表")]
    public class PrecisionMarketingEntry : BaseVipGroupEntry
    {
        #region property

        #endregion
    }

    /// <summary>
    /// 会员群体条件设置 
    /// </summary>
    [Table("VipGroupEntry"), Desc("会员群体子表")]
    public class BaseVipGroupEntry : Entity
    {
        #region property

        [PK]
        [Desc("FlowId")]
        public int FlowId { get; set; }

        [Desc("会员群体编码")]
        public string SheetId { get; set; }

        /// <summary>
        /// Each condition carries up to five string values, Value1 to Value5, with no type of their
        /// own.
        /// </summary>
        [Desc("条件")]
        public string Condition { get; set; }

        [Desc("条件值1")]
        public string Value1 { get; set; }

        [Desc("条件值2")]
        public string Value2 { get; set; }

        [Desc("条件值3")]
        public string Value3 { get; set; }

        [Desc("条件值4")]
        public string Value4 { get; set; }

        [Desc("条件值5")]
        public string Value5 { get; set; }

        /// <summary>
        /// Typed to VipGroupSetting for both subclasses; it is Calc-marked and declares no table
        /// link.
        /// </summary>
        [Calc]
        public List<VipGroupSetting> settingList { get; set; }
        #endregion

    }
}
