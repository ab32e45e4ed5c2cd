using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_5_1_20190725 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = "pragma table_info('VipCls');";
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "ShoppingRebateAmt".ToLower()) > 0;
                if (!hasColumn)
                {
                    // No default is given, so existing rows read NULL in the new column.
                    sqlStr = "alter table VipCls add column ShoppingRebateAmt numeric(14, 2);";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }
            }
            base.UpgradePos(version);
        }
    }
}
