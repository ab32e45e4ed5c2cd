/*
 * Adds VipLimitPayFlowId, a nullable numeric(16,0), to RetailPay in the sale database when it is
 * missing, then runs the base upgrade step.
 */
using System;
using System.Linq;
using MiraRen;
using System.Data.SQLite;
using System.Data;


namespace BelleLin.Sales
{
    public class Upgrade_V10_17_3_20210130 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            //字段事件
            string strPragma = "pragma table_info('RetailPay');";
            DataSet dsPragma = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strPragma, null);
            if (dsPragma.Tables[0].Rows.Count > 0)
            {
                // Older RetailPay rows get NULL in the new column because no default is given;
                // running the step again leaves the table unchanged.
                bool columnExists = dsPragma.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "VipLimitPayFlowId") > 0;
                if (!columnExists)
                {
                    strPragma = " alter table RetailPay add VipLimitPayFlowId numeric(16,0) null ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strPragma, null);
                }
            }


            base.UpgradePos(version);
        }
    }
}
