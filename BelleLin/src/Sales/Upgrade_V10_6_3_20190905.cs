/*
 * Adds a nullable UnitDiscountAmt numeric(14,2) column to both Retail and RetailEntry in the Sale
 * database. Each table has its own table_info read and check, so one table can gain the column
 * while the other, whether it already has the column or is missing, is left alone. base.UpgradePos
 * runs last.
 */
using System;
using System.Linq;
using System.Data;
namespace BelleLin.Sales
{
    public class Upgrade_V10_6_3_20190905 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            //增加单商品级整单优惠金额
            string sqlStr = "pragma table_info('Retail');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                // The match is case-sensitive: only the exact spelling 'UnitDiscountAmt' counts as
                // present.
                bool name_member = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "UnitDiscountAmt") > 0;
                if (!name_member)
                {
                    sqlStr = "alter table Retail add column UnitDiscountAmt numeric(14,2) null;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sqlStr);
                }
            }

            sqlStr = "pragma table_info('RetailEntry');";
            // A separate DataSet keeps the RetailEntry result apart from the Retail one.
            DataSet resPragmaDS1 = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sqlStr);
            if (resPragmaDS1.Tables[0].Rows.Count > 0)
            {
                bool name_member = resPragmaDS1.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "UnitDiscountAmt") > 0;
                if (!name_member)
                {
                    sqlStr = "alter table RetailEntry add column UnitDiscountAmt numeric(14,2) null;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sqlStr);
                }
            }

            base.UpgradePos(version);
        }
    }
}
