using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018080801 : UpgradeHelperBase
    {       
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('Vip');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "IdentityCardId") > 0;
                if (!isNameField)
                {
                    sql = "alter table Vip add column IdentityCardId char(18)  null;";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
            // The same sql and ds variables are reused for the second table, which is checked
            // independently of the first.
            sql = "pragma table_info('Item');";
            ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "Memo") > 0;
                if (!isNameField)
                {
                    sql = "alter table Item add column Memo char(100)  null;";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
        }        
    }
}
