using System;
using System.Data;
using System.Linq;
using MiraRen;

namespace BelleLin
{
	public class Upgrade_V10_2016080401 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
            // There is no type filter here, so any sqlite_master entry whose tbl_name is
            // GiftTicketActivityEntry counts as present, including an index or trigger on it.
            string sql = "Select count(1) From sqlite_master where tbl_name='GiftTicketActivityEntry'";

            bool tableExists = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
            if (!tableExists)
            {
                // GiftTicketId carries UNIQUE, so inserting a second row with the same id fails;
                // the other columns accept NULL.
                sql = @"
                      Create TABLE GiftTicketActivityEntry(
                          GiftTicketId varchar(20)  UNIQUE NOT NULL  ,
                          Sheetid varchar(20) ,
                          SendDate varchar(30) ,
                          GiftBeginDate varchar(30),
                          GiftEndDate varchar(30), 
                          transflag varchar(1)
                      ) ; ";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);
            }

            // The same guard as above applies; a missing GiftTicketCls is created with Id as its
            // unique key.
            sql = "Select count(1) From sqlite_master where tbl_name='GiftTicketCls'";
            tableExists = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
            if (!tableExists)
            {
                sql = @"
                      Create TABLE GiftTicketCls(
                          Id varchar(20)  UNIQUE NOT NULL  ,
                          Name varchar(20) ,
                          GiftTicketType varchar(30) ,
                          ParValue varchar(30),
                          PresentItem varchar(30), 
                          Memo varchar(500)
                      ) ; ";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);
            }

            object countResult;
            string tableSql = "select count(1) from ts_t_transtype_info where name='礼券定义' and funname='GiftTicketClsEntity'";
            countResult = MiraRen.SQLiteHelper.ExecuteScalar_Base(tableSql, null);
            int count = int.Parse(countResult.ToString());
            // count.ToString() is never empty for an int, so the insert happens exactly when count
            // is 0.
            if (!string.IsNullOrEmpty(count.ToString()) && count == 0)
            {
                tableSql = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('礼券定义','GiftTicketClsEntity',0,0,'','','-1')";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(tableSql, null);
            }

            sql = "select count(1) from SysSetting where id='Pos_GiftId'";
            countResult = MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null);
            count = int.Parse(countResult.ToString());
            if (!string.IsNullOrEmpty(count.ToString()) && count == 0)
            {
                // The insert lists no columns, so SysSetting must have exactly five columns, with
                // the Id tested above first; a table with a different column count makes the
                // statement fail.
                sql = "insert into Syssetting values('Pos_GiftId','缓存服务器最大礼券号','','','')";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);

            }

            sql = "pragma table_info('promotion');";
            var ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Both sides are lowercased, so a column stored as giftticketclsid also counts as
                // present.
                var isHave = (from DataRow dr in ds.Tables[0].Rows
                              where dr["name"].ToString().ToLower() == "GiftTicketClsId".ToLower()
                              select dr).Count() > 0;

                if (!isHave)
                {
                    // ALTER TABLE ... ADD appends the column with NULL in every existing row;
                    // SQLite accepts ADD without the COLUMN keyword.
                    sql = "  alter table promotion add GiftTicketClsId varchar(6) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }


                var isHaveGiftValidPeriodFlag = (from DataRow dr in ds.Tables[0].Rows
                                                 where dr["name"].ToString().ToLower() == "GiftValidPeriodFlag".ToLower()
                                                 select dr).Count() > 0;

                if (!isHaveGiftValidPeriodFlag)
                {
                    sql = "  alter table promotion add GiftValidPeriodFlag varchar(1) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }


                var isHaveGiftBeginDate = (from DataRow dr in ds.Tables[0].Rows
                                           where dr["name"].ToString().ToLower() == "GiftBeginDate".ToLower()
                                           select dr).Count() > 0;
                if (!isHaveGiftBeginDate)
                {
                    sql = "  alter table promotion add GiftBeginDate varchar(30) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }


                var isHaveGiftEndDate = (from DataRow dr in ds.Tables[0].Rows
                                         where dr["name"].ToString().ToLower() == "GiftEndDate".ToLower()
                                         select dr).Count() > 0;
                if (!isHaveGiftEndDate)
                {
                    sql = "  alter table promotion add GiftEndDate varchar(30) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }

                var isHaveGiftValidDays = (from DataRow dr in ds.Tables[0].Rows
                                           where dr["name"].ToString().ToLower() == "GiftValidDays".ToLower()
                                           select dr).Count() > 0;
                if (!isHaveGiftValidDays)
                {
                    // GiftValidDays is stored as varchar(10), so a day count read from it arrives
                    // as text.
                    sql = "  alter table promotion add GiftValidDays varchar(10) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
        }
    }
}
