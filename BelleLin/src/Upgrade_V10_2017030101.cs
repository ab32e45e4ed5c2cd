/*
 * Adds ReturnCardFlag to the base database's VipCls table when the table exists and lacks that
 * column.
 */
using System.Linq;

namespace BelleLin
{
    /// <summary>
    /// 会员卡类别增加是否需要退卡开关
    /// </summary>
    public class Upgrade_V10_2017030101 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string tableinfo_sql = "pragma table_info('VipCls');";
            System.Data.DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(tableinfo_sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The comparison is lowercased, so the stored name matches in any casing.
                bool columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "returncardflag") > 0;
                if (!columnExists)
                {
                    // Existing VipCls rows read the default '0' in the new column.
                    tableinfo_sql = "  alter table VipCls add ReturnCardFlag char(1) default('0') ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(tableinfo_sql);
                }
            }
        }
    }
}
