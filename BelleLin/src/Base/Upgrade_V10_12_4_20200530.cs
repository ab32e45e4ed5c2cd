/*
 * Adds a Barcode column to the base database's RechargeSchemeEntry table unless one already
 * exists, matching names case-insensitively.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_12_4_20200530:UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('RechargeSchemeEntry');";
            var ds = SQLiteHelper.ExecuteDataSet_Base(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool On = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString().ToLower() == "Barcode".ToLower()).Count() > 0;
                if (!On)
                {
                     sql = "alter table RechargeSchemeEntry add column Barcode varchar(20);";
                     SQLiteHelper.ExecuteDataSet_Base(sql);
                }
            }


        }
    }
}
