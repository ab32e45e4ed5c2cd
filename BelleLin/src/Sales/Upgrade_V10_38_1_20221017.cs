using System;
using System.Data;
using System.Linq;

namespace BelleLin.Sales
{
    /// <summary>
    /// Adds two numeric platform total columns to EvtatixRetail, each checked on its own so that a
    /// partial earlier run can finish.
    /// </summary>
    public class Upgrade_V10_38_1_20221017 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            MiraRen.SQLiteHelper.CreateConnectionString_Sale();
            string sqlStr = string.Empty;
            
            //检查 表XddRetail 是否有字段 platformBearTotal
            sqlStr = "pragma table_info('EvtatixRetail');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                //是否具有列
                bool name_member = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "platformBearTotal".ToLower()) > 0;
                if (!name_member)
                {
                    // 添加platformBearTotal
                    sqlStr = "  alter table EvtatixRetail add platformBearTotal numeric(14,4) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sqlStr);
                }
            }
            
            //检查 表XddRetail 是否有字段 platformMarkupTotal
            sqlStr = "pragma table_info('EvtatixRetail');";
            resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                //是否具有列
                bool name_member = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "platformMarkupTotal".ToLower()) > 0;
                if (!name_member)
                {
                    // 添加platformMarkupTotal
                    sqlStr = "  alter table EvtatixRetail add platformMarkupTotal numeric(14,4) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sqlStr);
                }
            }
            // Runs even when EvtatixRetail is absent.
            base.UpgradePos(version);
        }
    }
}
