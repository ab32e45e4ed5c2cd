/*
 * Creates the VipGroupRelation table, which pairs VipGroupId with VipId, when no table of that
 * name exists, then calls the base UpgradePos.
 */
using MiraRen;

namespace BelleLin
{
	public class Upgrade_V10_2019030901 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
			string sql = "Select count(1) From sqlite_master where tbl_name='VipGroupRelation' and type ='table'";

			bool B = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
			if (!B)
			{
				// The table has no key or unique constraint, so the same pair can be stored more
				// than once.
				MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@"create table VipGroupRelation
	                                                (
		                                                VipGroupId varchar(6) not null,
		                                                VipId varchar(20) not null	
	                                                );
                                                    ", null);
			}
			base.UpgradePos(version);
		}
	}
}
