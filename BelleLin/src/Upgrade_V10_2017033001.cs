/*
 * Adds a SerialNumberFlag char(1) column with default '0' to the Item table of the _Base database
 * when it is absent, so reruns change nothing.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin
{
    /// <summary>
    /// 增量升级sql语句
    /// </summary>
    public class Upgrade_V10_2017033001 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string strSQL = "pragma table_info('Item');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(strSQL, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isCol = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "serialnumberflag") > 0;
                if (isCol == false)
                {
                    strSQL = @"  alter table Item add SerialNumberFlag char(1) default('0') ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
                }
            }
        }
    }
}
