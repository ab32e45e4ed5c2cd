/*
 * Adds a hot-key entry with FuncId 10044 to SysHotKeyConfig in the Base database only when a count
 * finds none, so a second run inserts nothing; base.UpgradePos then runs.
 */
using MiraRen;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    /// 增加券包售卖的热键
    /// </summary>
    public class Upgrade_V10_13_3_20200630 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = "select count(1) from SysHotKeyConfig where FuncId='10044'";
            int count = int.Parse(SQLiteHelper.ExecuteScalar_Base(sqlStr).ToString());

            if (!string.IsNullOrEmpty(count.ToString()) && count == 0)
            {
                sqlStr = "insert into SysHotKeyConfig (FuncId,FuncName) values (10044,'券包销售')";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
            }

            base.UpgradePos(version);
        }
    }
}
