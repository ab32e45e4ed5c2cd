using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using MiraRen;

namespace BelleLin.Base
{
    public class Upgrade_V10_2018113009 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('Operator');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);

            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "WeixinId".ToLower()) > 0;
                if (!isNameField)
                {
                    sql = " alter table Operator add column WeixinId varchar(100) ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }

                // Checked separately, so a database holding only WeixinId still gets WeixinPhoto.
                isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "WeixinPhoto".ToLower()) > 0;
                if (!isNameField)
                {
                    sql = " alter table Operator add column WeixinPhoto varchar(500) ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }

            base.UpgradePos(version);
        }
    }
}
