using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    /// Update【RechargeSchemeManage】表添加字段【GiftNumber】每天充值赠送次数 
    /// </summary>
    public class Upgrade_V10_3_1_20190521 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            //Update【RechargeSchemeManage】表添加【GiftNumber】字段 
            string sqlStr = "pragma table_info('RechargeSchemeManage');";
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "GiftNumber".ToLower()) > 0;
                if (!hasColumn)
                {
                    // SQLite needs the default to add a NOT NULL column, so every existing row
                    // gets GiftNumber 1.
                    sqlStr = "alter table RechargeSchemeManage add column GiftNumber int not null default(1);";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }
            }
            base.UpgradePos(version);
        }
    }
}
