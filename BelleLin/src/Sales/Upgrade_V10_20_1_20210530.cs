using System;
using System.Data;
using System.Linq;

namespace BelleLin.Sales
{
    /// <summary>
    /// Adds Retail.EvtatixOrderCipher when missing, then runs the base step.
    /// </summary>
    public class Upgrade_V10_20_1_20210530 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = string.Empty;
            
            //检查 表Retail 是否有字段 EvtatixOrderCipher
            sqlStr = "pragma table_info('Retail');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                //是否具有列
                bool name_member = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "EvtatixOrderCipher".ToLower()) > 0;
                if (!name_member)
                {
                    // 添加XddOrderCipher信息
                    sqlStr = " alter table Retail add column EvtatixOrderCipher varchar(255); ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sqlStr);
                    
                }
            }
            base.UpgradePos(version);
        }
    }
}
