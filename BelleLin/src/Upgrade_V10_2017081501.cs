using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2017081501 : UpgradeHelperBase
    {
        /// <summary>
        /// Adds Promotion.VipBirthdayFlag with default 0 for existing rows when the column is
        /// missing.
        /// </summary>
        public override void UpgradePos(string version)
        {
            string strSQL = "pragma table_info('Promotion');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(strSQL, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Names are lowered before comparing, so the column counts as present in any
                // casing.
                bool isCol = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "vipbirthdayflag") > 0;
                if (isCol == false)
                {
                    // No sync reset follows this ALTER, unlike the steps that add Item columns.
                    strSQL = "alter table Promotion add column VipBirthdayFlag  varchar(1) DEFAULT 0;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
                }
            }
        }
    }
}
