using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    ///  PaidFlag  VipFee MaxConsAmt  PaidTotalConsAmt 
    /// </summary>
    public class Upgrade_V10_2_1_20190510 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            //Update【VipCls】表添加【PaidFlag】字段 
            string sqlStr = "pragma table_info('VipCls');";
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                // Both sides are lowered, so a column stored as 'paidflag' or 'PAIDFLAG' counts as
                // present. Count(...) > 0 is true for one or more matches.
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PaidFlag".ToLower()) > 0;
                if (!hasColumn)
                {
                    // The column is NOT NULL, so SQLite needs the default '0' to fill rows already
                    // in VipCls.
                    sqlStr = "alter table VipCls add column PaidFlag char(1) not null default('0');";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }

                hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "VipFee".ToLower()) > 0;
                if (!hasColumn)
                {
                    sqlStr = "alter table VipCls add column VipFee numeric(14, 2);";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }

                hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "MaxConsAmt".ToLower()) > 0;
                if (!hasColumn)
                {
                    sqlStr = "alter table VipCls add column MaxConsAmt numeric(14, 2);";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }

                hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "Validity".ToLower()) > 0;
                if (!hasColumn)
                {
                    sqlStr = "alter table VipCls add column Validity int;";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }
            }

            //Update【Vip】表添加【PaidTotalConsAmt】字段
            sqlStr = "pragma table_info('Vip');";
            tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PaidTotalConsAmt".ToLower()) > 0;
                if (!hasColumn)
                {
                    sqlStr = "alter table Vip add column PaidTotalConsAmt numeric(14, 2);";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }
            }
            base.UpgradePos(version);
        }
    }
}
