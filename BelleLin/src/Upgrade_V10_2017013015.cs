/*
 * Registers ItemBarcodeEntity in ts_t_transtype_info when no row with that name and funname
 * exists, then hands over to the base UpgradePos. The class has no access modifier, so it is
 * internal to its assembly.
 */
using MiraRen;

namespace BelleLin
{
	class Upgrade_V10_2017013015 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
            #region 一品多码
            object countResult;
            string tableSql = "select count(1) from ts_t_transtype_info where name='一品多码' and funname='ItemBarcodeEntity'";
            countResult = MiraRen.SQLiteHelper.ExecuteScalar_Base(tableSql, null);
            int count = int.Parse(countResult.ToString());
            // Only count == 0 matters here; the string test holds for any int.
            if (!string.IsNullOrEmpty(count.ToString()) && count == 0)
            {
                tableSql = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('一品多码','ItemBarcodeEntity',0,0,'','','-1')";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(tableSql, null);
            }
            #endregion

            base.UpgradePos(version);
		}
	}
}
