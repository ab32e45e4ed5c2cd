/*
 * Seeds the OpenUnionPayFlag row in SysSetting with the value '0' if no row with that Id exists.
 * It also adds a UnionPayFlag varchar(1) column to Branch if the table exists without it. Then it
 * calls the base UpgradePos.
 */
using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_1_7_20190423 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            //银联开关
            sql = "select count(1) from syssetting where Id='OpenUnionPayFlag' ";
            // count(1) comes back as a boxed integer, which Convert.ToInt32 turns into an int.
            // Only a zero count inserts, so reruns add no duplicate setting row.
            int iCount = Convert.ToInt32(SQLiteHelper.ExecuteScalar_Base(sql, null));
            if (iCount == 0)
            {
                sql = @"insert into SysSetting(Id, name, [Value], ModifiableFlag, [Description] ) 
                                       values ('OpenUnionPayFlag', '开启银联', '0', '', '0:不开启 1:开启')";
                SQLiteHelper.ExecuteNonQuery_Base(sql, null);
            }

            sql = "pragma table_info('Branch');";
            System.Data.DataSet dsLongStageTableInfo = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (dsLongStageTableInfo.Tables[0].Rows.Count > 0)
            {
                // Both sides are lowered, so UnionPayFlag in any casing counts as already present.
                bool isFind = dsLongStageTableInfo.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "UnionPayFlag".ToLower()) > 0;
                if (!isFind)
                {
                    sql = @" alter table Branch add column UnionPayFlag varchar(1); ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
            base.UpgradePos(version);
        }
    }
}
