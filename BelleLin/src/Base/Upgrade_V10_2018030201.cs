/*
 * Merges a Payment row stored under Id XS into Id OP in the base database. It then repoints
 * retailpay rows in the sale database from XS to OP and runs the base upgrade.
 */
using MiraRen;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018030201 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string sql = "select count(1) from Payment where Id='OP' and Name='线上支付'";
            int opPaymentCount = int.Parse(SQLiteHelper.ExecuteScalar_Base(sql).ToString());
            sql = "select count(1) from Payment where Id='XS' and Name='线上支付'";
            int xsPaymentCount= int.Parse(SQLiteHelper.ExecuteScalar_Base(sql).ToString());

            // Both counts are read before any change. With OP 0 and XS 1 the XS row is renamed,
            // with OP 1 and XS 1 it is deleted, and any other pair changes nothing, so at most one
            // branch runs.
            if (!string.IsNullOrEmpty(opPaymentCount.ToString()) && opPaymentCount == 0 && !string.IsNullOrEmpty(xsPaymentCount.ToString())  && xsPaymentCount == 1)
            {
                sql = "update Payment set Id='OP' where Id='XS' and Name='线上支付'";
                SQLiteHelper.ExecuteNonQuery_Base(sql);

                // Every retailpay row with PayWay XS is moved, with no filter on the payment name.
                sql = "update retailpay set PayWay='OP' where PayWay='XS'";
                SQLiteHelper.ExecuteNonQuery_Sale(sql);
            }

            if (!string.IsNullOrEmpty(opPaymentCount.ToString()) && opPaymentCount == 1 && !string.IsNullOrEmpty(xsPaymentCount.ToString()) && xsPaymentCount == 1)
            {
                sql = "delete from Payment where Id='XS' and Name='线上支付'";
                SQLiteHelper.ExecuteNonQuery_Base(sql);

                sql = "update retailpay set PayWay='OP' where PayWay='XS'";
                SQLiteHelper.ExecuteNonQuery_Sale(sql);
            }

            base.UpgradePos(version);
        }
    }
}
