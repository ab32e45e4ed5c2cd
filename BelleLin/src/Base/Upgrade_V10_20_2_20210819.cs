/*
 * Adds a PrintSalePriceDecimal flag, char(1) not null defaulting to '0', to the base PosTemplate
 * table when no column of that name exists in any letter case. It then runs the base upgrade.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_20_2_20210819:UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('PosTemplate');";
            var ds = SQLiteHelper.ExecuteDataSet_Base(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool On = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString().ToLower() == "PrintSalePriceDecimal".ToLower()).Count() > 0;
                if (!On)
                {
                    // Existing template rows receive '0' through the default.
                    sql = " alter table PosTemplate add column PrintSalePriceDecimal char(1) not null default('0') ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql);
                }
            }
            base.UpgradePos(version);
        }
    }
}
