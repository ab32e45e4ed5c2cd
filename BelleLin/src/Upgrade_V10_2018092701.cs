using MiraRen;

namespace BelleLin
{
	/// <summary>
	/// 添加小蜜蜂接口10.1.8版本升级
	/// </summary>
	public class Upgrade_V10_2018092701 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
			// Restricting to type 'table' keeps an index on EvtatixItemMap from counting as the table.
			string sql = "Select count(1) From sqlite_master where tbl_name='EvtatixItemMap' and type ='table'";

			bool B = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
			if (!B)
			{
				// MAIN. puts the table in the main database even when other databases are
				// attached.
				MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@" Create  TABLE MAIN.[EvtatixItemMap](
                             [EvtatixItemId] varchar(50) not null
                            ,[EvtatixItemName] varchar(100)  
                            ,[ItemId] varchar(50) not null 
                            ); ", null);
			}
		}
	}
}
