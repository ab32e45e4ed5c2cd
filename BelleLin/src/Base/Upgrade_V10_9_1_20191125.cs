using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_9_1_20191125 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = string.Empty; ;

            sqlStr = "pragma table_info('Payment');";
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "VirtualPayFlag".ToLower()) > 0;
                if (!hasColumn)
                {
                    // Existing payments get '0', the default SQLite needs to add a NOT NULL
                    // column.
                    sqlStr = " alter table Payment add column VirtualPayFlag char(1) not null default('0') ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }
            }

            base.UpgradePos(version);
        }
    }
}
