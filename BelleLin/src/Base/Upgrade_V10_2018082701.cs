/*
 * Prepares promotion-by-day data: adds a PromotionDayFlag column to Promotion and creates the
 * PromotionDay table of SheetId and Day pairs, each step only when its target is missing. The two
 * checks are independent, so either one can run alone on a partly upgraded database.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018082701 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {

            string sql = "pragma table_info('Promotion');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PromotionDayFlag".ToLower()) > 0;
                if (!isNameField)
                {
                    // default('0') gives existing promotion rows '0' in the new column.
                    sql = "alter table Promotion add column PromotionDayFlag varchar(1) default('0');";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }


            sql = "Select count(1) From sqlite_master where tbl_name='PromotionDay'";
            // IsTable is true when the count is 0, meaning the table must still be created. The
            // query has no type filter, so any sqlite_master entry with that tbl_name counts.
            Boolean IsTable = Int32.Parse(SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) == 0;
            if (IsTable)
            {
                sql = @"
                  CREATE TABLE PromotionDay (
                            [SheetId] [varchar](20) NOT NULL,
                            [Day] [varchar](2) NOT NULL
                      );  ";
                SQLiteHelper.ExecuteNonQuery_Base(sql, null);
            }




        }

    }
}
