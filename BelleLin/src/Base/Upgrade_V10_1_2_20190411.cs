using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    /// Adds nullable ItemBranch.MinRetailPrice as numeric(12,4), which allows up to 8 integer
    /// digits and 4 decimals; existing rows hold NULL.
    /// </summary>
    public class Upgrade_V10_1_2_20190411 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('ItemBranch');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);

            if (ds.Tables[0].Rows.Count > 0)
            {                
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>()
                    .Count(t => t["name"].ToString().ToLower() == "MinRetailPrice".ToLower()) > 0;
                if (!isNameField)
                {
                    sql = " alter table ItemBranch add column MinRetailPrice numeric(12, 4) NULL; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }

            base.UpgradePos(version);
        }
        
    }
}
