/*
 * Table creation and sync registration are checked separately, so a database that already has the
 * table still gets the registration row if it lacks one, and the reverse also holds.
 */
using MiraRen;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Sales
{
    /// <summary>
    /// Creates EvtatixRefundQuestion in the sale database and registers it for sync in the base
    /// database. This step does not call the base step.
    /// </summary>
    class Upgrade_V10_2018092101 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string strSql = "Select count(1) From sqlite_master where tbl_name='EvtatixRefundQuestion'";
            // Zero objects under that tbl_name in sqlite_master means the table must be created;
            // TransFlag starts at '0' for every new row.
            bool tableMissing = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Sale(strSql, null).ToString()) == 0;
            if (tableMissing)
            {
                strSql = @"CREATE TABLE EvtatixRefundQuestion (
                FlowId integer PRIMARY KEY AUTOINCREMENT NOT NULL,
				OnlineTradeNo varchar(50)   NULL,    
				PayTime varchar(50)  NULL ,
				FundBills  varchar(255) NULL ,  
				PayAmt  numeric(14,2) NULL,
                TransFlag char(1) not null default('0')
			    )";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSql, null);
            }

            string checkSql = "select count(1) from ts_t_transtype_info where name='享钱退款异常' and funname='EvtatixRefundQuestion'";
            // The lookup matches on both name and funname, and only a count of 0 leads to the
            // insert. The new entry starts with laststatus 0, lastcount 0, an empty date and time,
            // and maxFlowId '-1'.
            int checkval = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(checkSql, null).ToString());
            if (!string.IsNullOrEmpty(checkval.ToString()) && checkval == 0)
            {
                checkSql = "insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('享钱退款异常','EvtatixRefundQuestion',0,0,'','','-1')";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(checkSql, null);
            }
        }
    }
}
