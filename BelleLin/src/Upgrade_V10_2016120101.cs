/*
 * Adds PosPrintFlag to the base database's Item table when the table exists and the column is
 * missing.
 */
using System;
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2016120101 : UpgradeHelperBase
    {
        /// <summary>
        /// 增加是否POS打印商品图片标记开关
        /// </summary>
        /// <param name="version"></param>
        public override void UpgradePos(string version)
        {
            string tableinfo_sql = "pragma table_info('Item');";
            System.Data.DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(tableinfo_sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The comparison is lowercased, so the stored name matches in any casing.
                bool columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "posprintflag") > 0;
                if (!columnExists)
                {
                    // Because of default('0'), rows already in Item read '0' in the new column
                    // rather than null.
                    tableinfo_sql = "  alter table Item add PosPrintFlag char(1) default('0') ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(tableinfo_sql);
                }
            }
        }
    }
}
