/*
 * Adds a nullable DeliveryUnit char(4) column to Item in the _Base database. In the same run that
 * adds it, it sets maxflowid to -1 on the ItemEntity row of ts_t_transtype_info.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2017071801 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string strSQL = "pragma table_info('Item');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(strSQL, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // isWhole records whether the column was added in this run, so a rerun that finds
                // it present leaves maxflowid untouched.
                bool isWhole = false;
                // The name is matched case-sensitively.
                bool isCol = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "DeliveryUnit") > 0;
                if (isCol == false)
                {
                    strSQL = "alter table Item add column [DeliveryUnit] [char](4)  NULL default null;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
                    isWhole = true;
                }

                if (isWhole)
                {
                    // 更新本地数据时间
                    string upSql = "update ts_t_transtype_info set maxflowid=-1 where funname='ItemEntity'";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(upSql, null);
                }
            }
        }
    }
}
