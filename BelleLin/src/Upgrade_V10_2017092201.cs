/*
 * Adds a GiftBeginValidDays varchar(10) column to promotion when the table exists and lacks it,
 * matching column names case-insensitively, then calls the base UpgradePos. Upgrade_V10_2017102101
 * adds a column of the same name to RechargeSchemeManage, declared there as numeric(16,0).
 */
using System;
using System.Data;
using System.Linq;
using MiraRen;

namespace BelleLin
{

    class Upgrade_V10_2017092201 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            #region 1.0.0.28 库表结构调整
            string sql = string.Empty;
            sql = "pragma table_info('promotion');";
            var ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The variable name mentions GiftBeginDate, but the lookup is for
                // GiftBeginValidDays.
                var isHaveGiftBeginDate = (from DataRow dr in ds.Tables[0].Rows
                                           where dr["name"].ToString().ToLower() == "GiftBeginValidDays".ToLower()
                                           select dr).Count() > 0;
                if (!isHaveGiftBeginDate)
                {
                    sql = "  alter table promotion add GiftBeginValidDays varchar(10) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }

            #endregion

            base.UpgradePos(version);
        }
    }
}
