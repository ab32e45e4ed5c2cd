using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    /// Update【POSTemplate】外卖小票是否需要按外卖单打印标识XddTakeFlag、回购车小票是否需要按整单逐项打印标识PrintCartFlag，以及外卖小票打印份数设置
    /// </summary>
    public class Upgrade_V10_36_1_20220725 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = string.Empty; ;
            //Update【POSTemplate】表添加字段【EvtatixTakeFlag】、【PrintCartFlag】
            sqlStr = "pragma table_info('POSTemplate');";
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "EvtatixTakeFlag".ToLower()) > 0;
                if (!hasColumn)
                {
                    sqlStr = " alter table POSTemplate add column EvtatixTakeFlag varchar(1); ";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }

                bool hasColumn2 = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PrintCartFlag".ToLower()) > 0;
                if (!hasColumn2)
                {
                    sqlStr = " alter table POSTemplate add column PrintCartFlag varchar(1); ";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }
            }


            string getCountStr = "select count(1) from syssetting where Id='Pos_WMPrintPageNum' ";
            // Convert.ToInt32 turns the scalar count into an int. Any count above 0 keeps the
            // existing row unchanged.
            int remarkCount = System.Convert.ToInt32(SQLiteHelper.ExecuteScalar_Base(getCountStr));
            if (remarkCount == 0)
            {
                sqlStr = @"insert into SysSetting(Id, name, [Value], ModifiableFlag, [Description] ) 
                                       values ('Pos_WMPrintPageNum', '外卖小票打印份数', '1', '', '默认打印一份')";
                SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
            }

            base.UpgradePos(version);
        }

    }
}
