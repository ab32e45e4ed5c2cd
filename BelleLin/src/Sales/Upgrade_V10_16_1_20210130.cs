using System;
using System.Data;
using System.Linq;

namespace BelleLin.Sales
{
    public class Upgrade_V10_16_1_20210130:UpgradeHelperSale
    {

        public override void UpgradePos(string version)
        {
            string sqlStr = "pragma table_info('RetailEntry');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                // The name comparison is case-sensitive: only a column spelled exactly
                // 'GiftDiscountNo' counts as present.
                bool name_member = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "GiftDiscountNo") > 0;
                if (!name_member)
                {
                    sqlStr = "alter table RetailEntry add GiftDiscountNo varchar(30);  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sqlStr);
                }
            }

            base.UpgradePos(version);
        }
    }
}
