/*
 * Setting detail rows for member groups and for precision marketing share the columns of
 * BaseVipGroupSetting; each subclass only names its own table.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 会员群体设置明细 
    /// </summary>
    [Table("VipGroupSetting"), Desc("会员群体设置明细")]
    public class VipGroupSetting : BaseVipGroupSetting
    {
        #region property


        #endregion

    }

    [Table("PrecisionMarketingSetting"), Desc("精准营销设置明细")]
    public class PrecisionMarketingSetting : BaseVipGroupSetting
    {
        #region property


        #endregion

    }

    /// <summary>
    /// Has no Table attribute of its own. SheetId and Condition share names with the fields on
    /// BaseVipGroupEntry.
    /// </summary>
    public class BaseVipGroupSetting : Entity
    {

        #region property

        [PK]
        public int FlowId { get; set; }

        [Desc("单据编码")]
        public string SheetId { get; set; }

        [Desc("条件")]
        public string Condition { get; set; }

        [Desc("设置类型")]
        public int SettingType { get; set; }

        [Desc("明细ID")]
        public string DetailKey { get; set; }
        #endregion
    }
}
