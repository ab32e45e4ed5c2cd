/*
 * Registers DoubleScreenFileEntity in ts_t_transtype_info and creates the DoubleScreenFile table
 * when it is missing, then calls the base UpgradePos.
 */
using System.Linq;
using MiraRen;

namespace BelleLin
{
	public class Upgrade_V10_2018110801 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
			// INSERT ... SELECT ... WHERE NOT EXISTS does the existence check and the insert in
			// one statement, matching on funname only. This row stores NULL for lastdate and
			// lasttime and a numeric -1 for maxFlowId, where the other upgrades insert '' and
			// '-1'.
			string sql = @"INSERT INTO ts_t_transtype_info(name, funname, laststatus, lastcount, lastdate, lasttime, maxFlowId) 
				            select '门店双屏文件', 'DoubleScreenFileEntity', 0, 0, NULL, NULL, -1
                            where not exists(select * from ts_t_transtype_info where funname='DoubleScreenFileEntity');";
			MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);

			sql = "Select count(1) From sqlite_master where tbl_name='DoubleScreenFile' and type ='table'";

			bool B = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
			if (!B)
			{
				MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@"create table DoubleScreenFile
	                                                (
		                                                Id numeric(16,0) not null,
		                                                FileName varchar(100)
	                                                );
                                                    ", null);
			}
			base.UpgradePos(version);
		}
	}
}
