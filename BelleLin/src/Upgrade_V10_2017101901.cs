/*
 * Creates the non-unique index ItemIdIndex on PromotionEntry(ItemId) unless an index of that name
 * exists, then calls the base UpgradePos.
 */
using MiraRen;

namespace BelleLin
{
	public class Upgrade_V10_2017101901 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
            #region 1.0.0.31 库表结构调整
            //优化查询速度，添加索引
            string sql = "Select count(1) From sqlite_master where name='ItemIdIndex' and type ='index'";

            // The lookup is by index name, so an index on the same column under another name does
            // not prevent this one.
            bool B = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
            if (!B)
            {
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@"CREATE INDEX ItemIdIndex ON PromotionEntry (ItemId); ", null);
            }
            #endregion

            base.UpgradePos(version);
		}
	}
}
