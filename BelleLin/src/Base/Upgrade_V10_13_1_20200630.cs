using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    /// 在门店档案中增加 业务员设置
    /// </summary>
    public class Upgrade_V10_13_1_20200630 : UpgradeHelperBase
    {
        /// <summary>
        /// Adds Branch.SalesManFlag when missing. This step never calls base.UpgradePos.
        /// </summary>
        public override void UpgradePos(string version)
        {
            string sqlStr = string.Empty;

            sqlStr = "pragma table_info('Branch');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                //是否具有列 SalesManFlag业务员设置
                bool name_SalesManFlag = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() ==
                "SalesManFlag".ToLower()) > 0;
                if (!name_SalesManFlag)
                {
                    // 添加 SalesManFlag业务员设置
                    sqlStr = "alter table Branch add column SalesManFlag varchar(1) null;";
                    // The ALTER goes through ExecuteDataSet_Base; its result is ignored.
                    MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
                }
            }
        }
    }
}
