using System;
using System.Linq;
using MiraRen;
using System.Data;
namespace BelleLin.Base
{
    /// <summary>
    /// 满就赠组号
    /// </summary>
    public class Upgrade_V10_10_2_20191227 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = string.Empty;
            //活动替代明细表
            sqlStr = "pragma table_info('PromotionEntry');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                bool name_GroupNum = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() ==
                "GroupNum".ToLower()) > 0;
                if (!name_GroupNum)
                {
                    // SQLite accepts NOT NULL on an added column only with a non-null default, so
                    // rows already in the table read 0.
                    sqlStr = " alter table PromotionEntry add column GroupNum int not null default(0) ; ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }
            }

            base.UpgradePos(version);
        }
    }
}
