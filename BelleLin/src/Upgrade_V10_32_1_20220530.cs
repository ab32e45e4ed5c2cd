/*
 * Prepares the base database for item combos. It builds the base connection string, creates
 * whichever of ComboItem, ComboItemEntry and ComboItemEntryReplace are missing, adds a ComboFlag
 * column to Item, and registers a ComboItemEntity row in ts_t_transtype_info. Every step first
 * checks for what it adds, so a rerun changes nothing that is already present. The base upgrade
 * runs last.
 */
using System;
using System.Linq;
using System.Data;
using MiraRen;

using System.Windows.Forms;

namespace BelleLin {
    public class Upgrade_V10_32_1_20220530 : UpgradeHelperBase {
        public override void UpgradePos(string version) {
            SQLiteHelper.CreateConnectionString_Base();
         
            //商品套餐  ComboItem  ComboItemEntry  ComboItemEntryReplace
            string excStr = "Select count(1) From sqlite_master where tbl_name='ComboItem'";
            // hasChec is true when the table is missing, which means a count of 0; this is the
            // opposite sense to hasComboFlag below.
            bool hasChec = (int.Parse(SQLiteHelper.ExecuteScalar_Base(excStr).ToString()) == 0);
            if(hasChec) {
                excStr = @"
                  CREATE TABLE ComboItem (
                            [ItemId] [varchar](25) NOT NULL
                      );  ";
                SQLiteHelper.ExecuteNonQuery_Base(excStr);
            }

            excStr = "Select count(1) From sqlite_master where tbl_name='ComboItemEntry'";
            hasChec = (int.Parse(SQLiteHelper.ExecuteScalar_Base(excStr).ToString()) == 0);
            if(hasChec) {
                // FlowId INTEGER PRIMARY KEY AUTOINCREMENT aliases the rowid, so rows inserted
                // without FlowId get increasing ids that are not reused after deletes.
                excStr = @"
                  CREATE TABLE ComboItemEntry (
                            [FlowId] integer PRIMARY KEY AUTOINCREMENT NOT NULL,
                            [ComboItemId] [varchar](25) NOT NULL,
                            [Sequence] [int] NOT NULL,
                            [ItemId] [varchar](25) NOT NULL,
                            [ActualQty] [numeric](12, 3) NOT NULL,
                            [ActualPrice] [numeric](14, 4) NOT NULL,
	                        [SubAmt] [numeric](14, 2) NOT NULL
                      );  ";
                SQLiteHelper.ExecuteNonQuery_Base(excStr);
            }

            excStr = "Select count(1) From sqlite_master where tbl_name='ComboItemEntryReplace'";
            hasChec = (int.Parse(SQLiteHelper.ExecuteScalar_Base(excStr).ToString()) == 0);
            if(hasChec) {
                // Shares FlowId, ComboItemId, Sequence, ItemId and ActualPrice with ComboItemEntry
                // and adds ReplaceItemId and ReplacePrice.
                excStr = @"
                  CREATE TABLE ComboItemEntryReplace (
                            [FlowId] integer PRIMARY KEY AUTOINCREMENT NOT NULL,
                            [ComboItemId] [varchar](25) NOT NULL,
                            [Sequence] [int] NOT NULL,
                            [ItemId] [varchar](25) NOT NULL,
                            [ActualPrice] [numeric](14, 4) NOT NULL,
                            [ReplaceItemId] [varchar](25) NOT NULL,
                            [ReplacePrice] [numeric](14, 4) NOT NULL
                      );  ";
                SQLiteHelper.ExecuteNonQuery_Base(excStr);
            }


            excStr = @"pragma table_info('Item');";
            DataSet dataSet = SQLiteHelper.ExecuteDataSet_Base(excStr);
            if(dataSet.Tables[0].Rows.Count > 0) {
                bool hasComboFlag = (from DataRow t in dataSet.Tables[0].Rows
                                where t["name"].ToString().ToLower() == "ComboFlag".ToLower()
                                select t).Count() > 0;
                if(!hasComboFlag) {
                    // No default is given, so existing items read NULL for ComboFlag.
                    excStr = @"  alter table Item add ComboFlag char(1) ;";
                    SQLiteHelper.ExecuteNonQuery_Base(excStr);
                }
            }



            //表ts_t_transtype_info 添加数据
            excStr = "select count(1) from ts_t_transtype_info where name='商品套餐' and funname='ComboItemEntity'";
            // The variable holds the count of matching rows. The insert happens only at 0, so
            // reruns do not add another row.
            int maxFlowId = int.Parse(SQLiteHelper.ExecuteScalar_Base(excStr).ToString());
            if(!string.IsNullOrEmpty(maxFlowId.ToString()) && maxFlowId == 0) {
                excStr = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('商品套餐','ComboItemEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(excStr);
            }

            base.UpgradePos(version);
        }
    }
}
