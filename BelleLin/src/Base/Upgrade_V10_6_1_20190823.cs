using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_6_1_20190823 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            //Update【Item】表添加字段【AllowPromotionFlag】商品允许促销标识
            string sqlStr = "pragma table_info('Item');";
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "AllowPromotionFlag".ToLower()) > 0;
                if (!hasColumn)
                {
                    // The default '1' fills every existing Item row, which SQLite requires when
                    // adding a NOT NULL column.
                    sqlStr = "alter table Item add column AllowPromotionFlag char(1) default('1') not null;";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }
            }
            base.UpgradePos(version);
        }
    }
}
