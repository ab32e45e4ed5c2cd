/*
 * Adds DeliveryUnitFactor to the base database's Item table when it is missing, and in the same
 * step sets maxflowid to -1 on the ItemEntity row of ts_t_transtype_info.
 */
using System.Linq;

namespace BelleLin
{
    class Upgrade_V10_2016110301 : UpgradeHelperBase
    {

        /// <summary>
        /// 增加单位转换率字段
        /// </summary>
        /// <param name="version"></param>
        public override void UpgradePos(string version)
        {
            string tableinfo_sql = "pragma table_info('Item');";
            System.Data.DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(tableinfo_sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Both sides are lowercased before comparing, so a column stored under any casing
                // is found.
                bool columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "DeliveryUnitFactor".ToLower()) > 0;
                if (!columnExists)
                {
                    tableinfo_sql = " alter table Item add DeliveryUnitFactor numeric(6,2) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(tableinfo_sql);
                    // This runs only together with the ALTER, so a rerun after the column exists
                    // leaves maxflowid as it is.
                    tableinfo_sql = "update ts_t_transtype_info set maxflowid=-1 where funname='ItemEntity'";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(tableinfo_sql);
                }
            }
        }
    }
}
