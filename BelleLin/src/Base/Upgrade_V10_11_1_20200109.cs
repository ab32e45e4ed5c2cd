using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    /// 取整标识
    /// </summary>
    public class Upgrade_V10_11_1_20200109 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = string.Empty;
            sqlStr = "pragma table_info('Branch');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                bool name_RoundFlag = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() ==
                "RoundFlag".ToLower()) > 0;
                if (!name_RoundFlag)
                {
                    // Rows already in Branch take the default '5', since NOT NULL on an added
                    // column needs a default.
                    sqlStr = " alter table Branch add column RoundFlag varchar(1) not null default('5') ; ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }

                string box = "  update ts_t_transtype_info set maxflowid=-1 where trim(name)='门店信息' and trim(funname) =='BranchEntity' ;  ";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(box);

            }
            base.UpgradePos(version);
        }
    }
}
