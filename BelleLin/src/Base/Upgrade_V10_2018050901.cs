/*
 * Deletes every SysSetting row with the given Name if any exist, then calls the base UpgradePos.
 */
using MiraRen;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_2018050901: UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "select count(1) from SysSetting where Name ='收款小精灵exe名称'";
            // The count only decides whether the DELETE runs. A DELETE that matched no rows would
            // change nothing either.
            bool settingExists = int.Parse(SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
            if (settingExists)
            {
                SQLiteHelper.ExecuteNonQuery_Base(@"
                    delete  from SysSetting where Name ='收款小精灵exe名称'", null);
            }
            base.UpgradePos(version);
        }
    }
}
