/*
 * Adds the ItemCombine and ItemCombineEntry tables to the local SQLite database and registers an
 * ItemCombineEntity row in ts_t_transtype_info. Each step first checks whether its target exists
 * and only then creates or inserts, so a repeat run on an upgraded database changes nothing. The
 * base UpgradePos is not called.
 */
using System.Linq;
using MiraRen;

namespace BelleLin
{
	public class Upgrade_V10_1_8_20190424 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
			string sql = "Select count(1) From sqlite_master where tbl_name='ItemCombine' and type ='table'";

			// count(1) comes back as an object, so it is turned into text and parsed. The
			// type='table' filter keeps an index or trigger on ItemCombine from being taken for
			// the table.
			bool tableExists = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
			if (!tableExists)
			{
				MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@" Create  TABLE MAIN.[ItemCombine](
                          Id varchar(20)  UNIQUE NOT NULL  ,
                          Name varchar(100)  not null,
                          CombineSplitFlag varchar(1) not null,
                          ParentItemId varchar(20)  not null,
                          Memo varchar(100), 
                          OperDate varchar(30), 
                          ModifyDate varchar(30)
                      ) ; ", null);
			}

			sql = "Select count(1) From sqlite_master where tbl_name='ItemCombineEntry' and type ='table'";

			tableExists = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
			if (!tableExists)
			{
				// FlowId is declared numeric rather than INTEGER, so SQLite treats it as an
				// ordinary unique key and not as an alias of the rowid, and every insert must
				// supply it.
				MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@" Create  TABLE MAIN.[ItemCombineEntry](
                             FlowId numeric(16) PRIMARY KEY NOT NULL
                            ,CombineId varchar(20)  not null
                            ,ItemId varchar(20)  not null       
                            ,ItemQty numeric(12,4)       
                            ,Memo   varchar(100)
							);", null);
			}


			#region 组合拆分  表基础表业务加载项
			object countResult;
			string tableSql = "select count(1) from ts_t_transtype_info where name='组合拆分' and funname='ItemCombineEntity'";
			countResult = MiraRen.SQLiteHelper.ExecuteScalar_Base(tableSql, null);
			int count = int.Parse(countResult.ToString());
			// count.ToString() is never empty for an int, so only count == 0 decides whether the
			// row is inserted.
			if (!string.IsNullOrEmpty(count.ToString()) && count == 0)
			{
				tableSql = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('组合拆分','ItemCombineEntity',0,0,'','','-1')";
				MiraRen.SQLiteHelper.ExecuteNonQuery_Base(tableSql, null);
			}
			#endregion
		}
	}
}
