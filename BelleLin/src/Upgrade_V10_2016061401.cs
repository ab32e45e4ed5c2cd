/*
 * Runs three steps against the base database, each checking before it writes so repeat runs change
 * nothing. It inserts the RetailRightShowJin setting with value '0' (kilograms), adds IsNewItem
 * char(1) to Item, and inserts System_Retail_rejectCls with an empty value.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using MiraRen;


namespace BelleLin
{
    internal class Upgrade_V10_2016061401 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            //添加商品列表显示市斤信息syssetting
            string sql = @"select count(*) from syssetting where Id='RetailRightShowJin' ";
            // Convert.ToInt32 turns the scalar count into an int. Zero means no row has this Id.
            int x = Convert.ToInt32(ExecuteScalar_Base(sql));
            if (x == 0)
            {
                // The five columns are named explicitly, so this insert does not depend on
                // SysSetting's column order. ModifiableFlag is left empty.
                string addSql = @"insert into SysSetting(Id, name, [Value], ModifiableFlag, [Description] ) 
                                       values ('RetailRightShowJin', '商品列表显示市斤', '0', '', '0:显示公斤 1:显示市斤')";
                ExecuteNonQuery_Base(addSql);
            }

            //添加商品新品标识IsNewItem字段
            sql = "pragma table_info('Item');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Both names are lower-cased, so an IsNewItem column stored with any casing counts
                // as present.
                bool isNewItemExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "IsNewItem".ToLower()) > 0;
                if (!isNewItemExists)
                {
                    sql = @" alter table Item add IsNewItem char(1) ;";
                    SQLiteHelper.ExecuteNonQuery_Base(sql);
                }
            }

            //添加不销售类别rejectCls选项集
            sql = @"select count(*) from syssetting where Id='System_Retail_rejectCls' ";
            x = Convert.ToInt32(ExecuteScalar_Base(sql));
            if (x == 0)
            {
                // Starts with an empty Value. The Description records the expected format, class
                // codes separated by commas.
                string addSql = @"insert into SysSetting(Id, name, [Value], ModifiableFlag, [Description] ) 
                                       values ('System_Retail_rejectCls', '不销售的类别', '', '', '格式为 0101,0102,0103')";
                ExecuteNonQuery_Base(addSql);
            }
        }
    }
}
