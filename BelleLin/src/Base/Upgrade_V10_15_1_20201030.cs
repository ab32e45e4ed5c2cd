/*
 * Adds an Other3 varchar(30) column to Vip if the table exists and lacks it. In that same case it
 * sets maxflowid to -1 on the VipEntity row of ts_t_transtype_info. The base UpgradePos is called
 * last.
 */
using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_15_1_20201030 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            #region 会员表添加字段

            string sql = "pragma table_info('Vip');";
            System.Data.DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isFind = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Other3") > 0;
                if (!isFind)
                {
                    // The maxflowid reset sits inside this branch, so it happens only on the run
                    // that adds the column, never on later runs.
                    sql = "alter table Vip add column Other3 varchar(30)";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);

                    //更新实体初始值
                    sql = "update ts_t_transtype_info set maxflowid=-1 where funname='VipEntity'";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }

            #endregion
            base.UpgradePos(version);
        }
    }
}
