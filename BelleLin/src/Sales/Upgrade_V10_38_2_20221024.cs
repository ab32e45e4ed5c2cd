using System;
using System.Data;
using System.Linq;

namespace BelleLin.Sales
{
    /// <summary>
    /// Adds EvtatixRetail.OfflineMemo when missing, then runs the base step.
    /// </summary>
    public class Upgrade_V10_38_2_20221024 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            // The sale connection string must exist before ExecuteDataSet_Sale.
            MiraRen.SQLiteHelper.CreateConnectionString_Sale();
            string sqlStr = string.Empty;

            //检查 表XddRetail 是否有字段 OfflineMemo
            sqlStr = "pragma table_info('EvtatixRetail');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sqlStr);
            // No rows means EvtatixRetail is absent, and then nothing is added.
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                //是否具有列
                bool name_member = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "OfflineMemo".ToLower()) > 0;
                if (!name_member)
                {
                    // 添加OfflineMemo
                    sqlStr = "  alter table EvtatixRetail add OfflineMemo varchar(1000) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sqlStr);
                }
            }
            base.UpgradePos(version);
        }
    }
}
