/*
 * Adds a CashBoxFlag char(1) column to Payment when it is missing. On every run it then sets the
 * flag from each payment's name: '1' for the three listed names and '0' for the rest. The column
 * list is read a second time so the update step sees a column the first step has just added. The
 * base UpgradePos is called last.
 */
using System;
using System.Data;
using System.Linq;
using MiraRen;

namespace BelleLin
{
	public class Upgrade_V10_2017113002 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
            #region 付款方式收银箱流向设置
            string sql = string.Empty;
            sql = "pragma table_info('Payment');";
            var ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                var isHaveGiftBeginDate = (from DataRow dr in ds.Tables[0].Rows
                                           where dr["name"].ToString().ToLower() == "CashBoxFlag".ToLower()
                                           select dr).Count() > 0;
                if (!isHaveGiftBeginDate)
                {
                    sql = "  alter table Payment add CashBoxFlag char(1) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }


            string sql2 = string.Empty;
            sql2 = "pragma table_info('Payment');";
            var ds2 = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sql2, null);
            if (ds2.Tables[0].Rows.Count > 0)
            {
                var isHaveCashBoxFlag = (from DataRow dr in ds2.Tables[0].Rows
                                         where dr["name"].ToString().ToLower() == "CashBoxFlag".ToLower()
                                         select dr).Count() > 0;
                if (isHaveCashBoxFlag)
                {
                    sql2 = "update Payment set CashBoxFlag = '1' where Name in('现金','礼券','银行卡')";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql2, null);
                    // A row whose Name is NULL matches neither IN nor NOT IN, so its CashBoxFlag
                    // stays as it was, which is NULL after the column is added.
                    sql2 = "update Payment set CashBoxFlag = '0' where Name not in('现金','礼券','银行卡')";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql2, null);
                }
            }

            #endregion
            base.UpgradePos(version);
        }
    }
}
