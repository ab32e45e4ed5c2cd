/*
 * Adds VipRechargeId, a nullable varchar(30), to vipcashflow in the sale database when it is
 * missing, then runs the base upgrade step.
 */
using System;
using System.Linq;
using MiraRen;
using System.Data.SQLite;
using System.Data;


namespace BelleLin.Sales
{
    public class Upgrade_V10_18_1_20210330 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            //会员卡充值记录 
            string strPragma = "pragma table_info('vipcashflow');";
            DataSet dsPragma = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strPragma, null);
            if (dsPragma.Tables[0].Rows.Count > 0)
            {
                bool columnExists = dsPragma.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "VipRechargeId") > 0;
                if (!columnExists)
                {
                    strPragma = " alter table vipcashflow add VipRechargeId varchar(30) null ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strPragma, null);
                }
            }

            base.UpgradePos(version);
        }
    }
}
