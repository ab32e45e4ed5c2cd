/*
 * Adds the Pos_ISEnabledSignal row to SysSetting with 0 as its value when the row is absent, then
 * calls the base UpgradePos.
 */
using MiraRen;

namespace BelleLin
{
	public class Upgrade_V10_2017062301 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
            #region 自动校验信号
            //判断 Pos_ISEnabledSignal 这个参数是否存在
            string sql = "Select count(1) From SysSetting where Id='Pos_ISEnabledSignal'";

            bool B = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
            if (!B)
            {
                // This positional insert needs SysSetting to have exactly five columns, with the
                // Id tested above first.
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@"
                    insert into syssetting values('Pos_ISEnabledSignal','自动校验网络',0,'','0:不校验 1:校验')",null);
            }
            #endregion

            base.UpgradePos(version);
		}
	}
}
