/*
 * Registers hot-key function 10033 in SysHotKeyConfig of the base database, then runs the base
 * upgrade.
 */
using System.Data.SQLite;
using MiraRen;
namespace BelleLin.Sales
{
    public class Upgrade_V10_2018062701: UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            // The where not exists guard stops a rerun from adding a duplicate row.
            string sql = @"insert into SysHotKeyConfig(FuncId,FuncName,KeyCode,KeyName,FuncDesc)
				select '10033','加工单',NULL,NULL,NULL
where not exists(select * from SysHotKeyConfig where FuncId='10033' and FuncName='加工单'); 
 
";
            SQLiteHelper.ExecuteNonQuery_Base(sql, null);
            base.UpgradePos(version);
        }
    }
}
