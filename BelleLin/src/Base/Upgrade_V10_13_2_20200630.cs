/*
 * Adds a nullable ItemTare varchar(50) column to the Base Item table when missing, then runs
 * base.UpgradePos whether or not the table exists.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    /// 在item档案中增加 核价器具标识
    /// </summary>
    public class Upgrade_V10_13_2_20200630 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = string.Empty;

            //检查 表item 是否有字段 ItemTare核价器具标识
            sqlStr = "pragma table_info('Item');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                //是否具有列
                bool name_ItemTare = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() ==
                "ItemTare".ToLower()) > 0;
                if (!name_ItemTare)
                {
                    // 添加 ItemTare
                    sqlStr = "  alter table item add ItemTare varchar(50) null ; ";
                    // The statement leaves out the COLUMN keyword, which SQLite treats as
                    // optional; the lower-case table name still matches Item because SQLite table
                    // names ignore case.
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }
            }
            base.UpgradePos(version);
        }
    }
}
