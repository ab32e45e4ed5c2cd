/*
 * Marks the System_NoShowClsRetailflag setting as uploadable by setting IsCanUpLoad to '1', then
 * runs the base class step.
 */
using MiraRen;

namespace BelleLin.Base
{
    public class Upgrade_V10_29_1_20220121 : UpgradeHelperBase
    {

        public override void UpgradePos(string version)
        {
            string sqlStr = " update SysSetting set IsCanUpLoad='1' where Id='System_NoShowClsRetailflag'; ";
            SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
            base.UpgradePos(version);
        }

    }
}
