/*
 * Creates the unique index ItemBranchIndex on ItemBranch(ItemId) unless an index of that name
 * exists, then calls the base UpgradePos.
 */
using MiraRen;

namespace BelleLin
{
	public class Upgrade_V10_2017092202 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
            #region 1.0.0.29 库表结构调整
            //SolveOneBarcodeItemBranch 方法使用到，优化查询速度，添加索引
            string sql = "Select count(1) From sqlite_master where name='ItemBranchIndex' and type ='index'";

            bool B = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
            if (!B)
            {
                // Because the index is UNIQUE, creation fails if ItemBranch already holds two rows
                // with the same ItemId, and later inserts of duplicates are rejected.
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@"CREATE UNIQUE INDEX ItemBranchIndex ON ItemBranch (ItemId); ", null);
            }
            #endregion

            base.UpgradePos(version);
		}
	}
}
