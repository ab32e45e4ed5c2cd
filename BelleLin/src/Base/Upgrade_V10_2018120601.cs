using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018120601 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('Branch');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);

            if (ds.Tables[0].Rows.Count > 0)
            {
                //营业开始结束日期
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "BranchDutyTime".ToLower()) > 0;
                if (!isNameField)
                {
                    // SQLite accepts a NOT NULL column added to an existing table only because a
                    // non-null default is supplied.
                    sql = "alter table Branch add BranchDutyTime varchar(10) default('') not null";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }

                isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "DutyTimeFlag".ToLower()) > 0;
                if (!isNameField)
                {
                    // As with BranchDutyTime, the non-null default is what allows NOT NULL here,
                    // and existing Branch rows take that default.
                    sql = "alter table Branch add DutyTimeFlag varchar(1) default 0 not null";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }

            }

            base.UpgradePos(version);
        }
    }
}
