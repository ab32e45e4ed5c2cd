/*
 * Adds a nullable IsOnLineGift varchar(1) column to the Sale RetailPay table when its table_info
 * list lacks it, then runs base.UpgradePos.
 */
using System;
using System.Linq;
using System.Data;
namespace BelleLin.Sales
{
    public class Upgrade_V10_9_3_20191205 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            //增加第三方线上优惠
            string sqlStr = "pragma table_info('RetailPay');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                // The match is case-sensitive, so only the exact spelling 'IsOnLineGift' counts as
                // an existing column.
                bool name_member = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "IsOnLineGift") > 0;
                if (!name_member)
                {
                    sqlStr = "alter table RetailPay add column IsOnLineGift varchar(1) null;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sqlStr);
                }
            }
            

            base.UpgradePos(version);
        }
    }
}
