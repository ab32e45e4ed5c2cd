using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2017080201 : UpgradeHelperSale
    {
        /// <summary>
        /// Adds a DutyTime column to seven sale-database tables. Each table is skipped if it is
        /// missing and left alone if the column is already there, so the step can run again safely.
        /// </summary>
        public override void UpgradePos(string version)
        {
            string strSQL = "pragma table_info('Retail');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSQL, null);
            // Zero rows means Retail is absent, so the block is skipped and no ALTER is tried on a
            // missing table.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The exact-case name "DutyTime" is used in every check in this step.
                bool isCol = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "DutyTime") > 0;
                // Example: Retail columns that include DutyTime give a count of 1, so isCol is
                // true and nothing is sent.
                if (isCol == false)
                {
                    // Existing rows get NULL; the column holds up to 10 characters.
                    strSQL = "alter table Retail add column [DutyTime] char(10)  NULL default null;";
                    SQLiteHelper.ExecuteNonQuery_Sale(strSQL, null);
                }
            }
            //会员充值
            strSQL = "pragma table_info('VipRecharge');";
            // Each block reads into a new DataSet, so a result from the block above is never
            // reused here.
            DataSet ds1 = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSQL, null);
            if (ds1.Tables[0].Rows.Count > 0)
            {
                bool isCol = ds1.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "DutyTime") > 0;
                if (isCol == false)
                {
                    strSQL = "alter table VipRecharge add column [DutyTime] char(10)  NULL default null;";
                    SQLiteHelper.ExecuteNonQuery_Sale(strSQL, null);
                }
            }
            //会员储值
            strSQL = "pragma table_info('VipCashFlow');";
            // VipCashFlow gets the same check and ALTER, whatever happened to the two tables
            // above.
            DataSet ds2 = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSQL, null);
            if (ds2.Tables[0].Rows.Count > 0)
            {
                bool isCol = ds2.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "DutyTime") > 0;
                if (isCol == false)
                {
                    strSQL = "alter table VipCashFlow add column [DutyTime] char(10)  NULL default null;";
                    SQLiteHelper.ExecuteNonQuery_Sale(strSQL, null);
                }
            }
            //销售支付
            strSQL = "pragma table_info('VipSettle');";
            // Same pattern for VipSettle. The column is added with the same char(10) nullable
            // definition in every table.
            DataSet ds3 = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSQL, null);
            if (ds3.Tables[0].Rows.Count > 0)
            {
                bool isCol = ds3.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "DutyTime") > 0;
                if (isCol == false)
                {
                    strSQL = "alter table VipSettle add column [DutyTime] char(10)  NULL default null;";
                    SQLiteHelper.ExecuteNonQuery_Sale(strSQL, null);
                }
            }
            //会员卡支付方式
            strSQL = "pragma table_info('VipCardPay');";
            DataSet ds4 = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSQL, null);
            if (ds4.Tables[0].Rows.Count > 0)
            {
                bool isCol = ds4.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "DutyTime") > 0;
                if (isCol == false)
                {
                    strSQL = "alter table VipCardPay add column [DutyTime] char(10)  NULL default null;";
                    SQLiteHelper.ExecuteNonQuery_Sale(strSQL, null);
                }
            }
            //系统操作日志
            strSQL = "pragma table_info('SysLog');";
            // SysLog is checked in the sale database here, through the _Sale helpers like every
            // other block in this step.
            DataSet ds5 = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSQL, null);
            if (ds5.Tables[0].Rows.Count > 0)
            {
                bool isCol = ds5.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "DutyTime") > 0;
                if (isCol == false)
                {
                    strSQL = "alter table SysLog add column [DutyTime] char(10)  NULL default null;";
                    SQLiteHelper.ExecuteNonQuery_Sale(strSQL, null);
                }
            }
            //对账记录
            strSQL = "pragma table_info('PayAndCheckAccountFlow');";
            // Last block. If PayAndCheckAccountFlow is missing it is skipped and the method simply
            // returns.
            DataSet ds6 = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSQL, null);
            if (ds6.Tables[0].Rows.Count > 0)
            {
                bool isCol = ds6.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "DutyTime") > 0;
                if (isCol == false)
                {
                    strSQL = "alter table PayAndCheckAccountFlow add column [DutyTime] char(10)  NULL default null;";
                    SQLiteHelper.ExecuteNonQuery_Sale(strSQL, null);
                }
            }
        }
    }
}
