/*
 * Adds three combo columns to RetailEntry in the Sale database: ComboFlag char(1) defaulting to
 * '0', ComboItemId varchar(20) and ComboItemSequence int. CreateConnectionString_Sale is called
 * before any query. Each column gets its own fresh table_info read and lower-case name check, so
 * any mix of columns already present is handled and only the missing ones are added.
 * base.UpgradePos runs after all three checks.
 */
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Sales
{
    public class Upgrade_V10_32_2_20220530 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            MiraRen.SQLiteHelper.CreateConnectionString_Sale();
            string sqlStr = string.Empty;
            
            //检查 表RetailEntry 是否有字段 ComboFlag
            sqlStr = "pragma table_info('RetailEntry');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                //是否具有列
                bool name_member = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "ComboFlag".ToLower()) > 0;
                if (!name_member)
                {
                    // 添加ComboFlag
                    sqlStr = "  alter table RetailEntry add ComboFlag char(1) default('0') ;";
                    // Rows already in RetailEntry read '0' for ComboFlag after this, because
                    // SQLite fills an added column's default into existing rows.
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sqlStr);
                }
            }


            //检查 表RetailEntry 是否有字段 ComboItemId
            sqlStr = "pragma table_info('RetailEntry');";
            resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                //是否具有列
                bool name_member = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "ComboItemId".ToLower()) > 0;
                if (!name_member)
                {
                    // 添加ComboItemId
                    sqlStr = "  alter table RetailEntry add ComboItemId varchar(20) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sqlStr);
                }
            }

            //检查 表RetailEntry 是否有字段 ComboItemSequence
            sqlStr = "pragma table_info('RetailEntry');";
            resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                //是否具有列
                bool name_member = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "ComboItemSequence".ToLower()) > 0;
                if (!name_member)
                {
                    // 添加ComboItemSequence
                    sqlStr = "  alter table RetailEntry add ComboItemSequence int ;";
                    // ComboItemId and ComboItemSequence have no default, so old rows read NULL in
                    // both.
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sqlStr);
                }
            }


            base.UpgradePos(version);
        }
    }
}
