using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_2_2_20190515 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            //Update【VipCls】表添加字段【ShoppingRebateFlag】购物返利标识
            string sqlStr = "pragma table_info('VipCls');";
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "ShoppingRebateFlag".ToLower()) > 0;
                if (!hasColumn)
                {
                    // The column is NOT NULL, so SQLite needs the default '0' to fill rows already
                    // in VipCls.
                    sqlStr = "alter table VipCls add column ShoppingRebateFlag char(1) not null default('0');";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }
            }
            base.UpgradePos(version);
        }
    }
}
