using System;
using System.Linq;
using System.Data;
namespace BelleLin.Sales
{
    /// <summary>
    /// 会员储值预留支付宝退款单号
    /// </summary>
    public class Upgrade_V10_6_2_20190903 : UpgradeHelperSale
    {
        /// <summary>
        /// Adds VipRechargeEntry.EvtatixPayMemo when missing; the column name must match its exact
        /// case.
        /// </summary>
        public override void UpgradePos(string version)
        {
            
            string sqlStr = "pragma table_info('VipRechargeEntry');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sqlStr);
            // Zero rows means VipRechargeEntry does not exist, and no ALTER is attempted.
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                bool name_member = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "EvtatixPayMemo") > 0;
                if (!name_member)
                {
                    // The column has no default, so existing rows read NULL.
                    sqlStr = "alter table VipRechargeEntry add column EvtatixPayMemo varchar(200) null;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sqlStr);
                }
            }

            base.UpgradePos(version);
        }
    }
}
