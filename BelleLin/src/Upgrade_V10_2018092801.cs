/*
 * Creates PromotionRulesEntry and SheetVipClsGrant when they are missing, then calls the base
 * UpgradePos. The first create carries both CREATE TABLE statements in one batch. The separate
 * SheetVipClsGrant check covers a database that already has PromotionRulesEntry, where that batch
 * is skipped.
 */
using MiraRen;

namespace BelleLin
{
	public class Upgrade_V10_2018092801 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
			string sql = "Select count(1) From sqlite_master where tbl_name='PromotionRulesEntry' and type ='table'";

			bool B = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
			if (!B)
			{
				// SQLite does not enforce the precision in numeric(2,1) or numeric(12,2); it only
				// gives the columns numeric affinity. No column is a key, so duplicate rows are
				// accepted.
				MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@"create table PromotionRulesEntry
	                                                (
		                                                FlowId numeric(16,0) not null,
		                                                SheetId char(16) not null,
		                                                Sequence smallint not null,
		                                                ItemCount int null default 0,
		                                                Discount numeric(2,1) null default 0,
		                                                Amt numeric(12,2) null default 0,
		                                                Count int null default 0,
		                                                Remark varchar(100)
		
	                                                );
                                                     create table SheetVipClsGrant
	                                                (
		                                                SheetId char(16) not null,
		                                                SheetType char(2) not null,
		                                                VipClsId varchar(20) not null
	                                                );
                                                    ", null);
			}

			
			sql = "Select count(1) From sqlite_master where tbl_name='SheetVipClsGrant' and type ='table'";

			B = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
			if (!B)
			{
				// SheetVipClsGrant also has no key, so one SheetId can be linked to the same
				// VipClsId more than once.
				MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@"create table SheetVipClsGrant
	                                                (
		                                                SheetId char(16) not null,
		                                                SheetType char(2) not null,
		                                                VipClsId varchar(20) not null
	                                                );
                                                    ", null);
			}
			base.UpgradePos(version);
		}
	}
}
