/*
 * Sets maxflowid to -1 on the ts_t_transtype_info row whose funname is RechargeSchemeManageEntity,
 * with no condition, on every run. Then it calls the base UpgradePos.
 */
using MiraRen;

namespace BelleLin.Base
{
    public class Upgrade_V10_17_4_20210130 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "update ts_t_transtype_info set maxflowid=-1 where funname='RechargeSchemeManageEntity'";
            SQLiteHelper.ExecuteNonQuery_Base(sql, null);
            base.UpgradePos(version);
        }
    }
}
