using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018101701 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('Branch');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);

            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "Addr".ToLower()) > 0;
                if (!isNameField)
                {
                    sql = " alter table Branch add column Addr varchar(80) ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }

                // Checked on its own, so a database that already has Addr still gets Tel.
                isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "Tel".ToLower()) > 0;
                if (!isNameField)
                {
                    sql = " alter table Branch add column Tel varchar(18) ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }


            base.UpgradePos(version);
        }
    }
}
