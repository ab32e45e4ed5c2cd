/*
 * Adds two columns to the Base Promotion table, a char(1) PromotionIntegralFlag and a
 * numeric(16,0) PromotionIntegralSet, each only when absent from one table_info snapshot. Each
 * column is checked on its own, so a run that stopped after the first ALTER adds only the second
 * one next time. base.UpgradePos runs last.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    /// 在活动档案中增加 赠积分活动设置
    /// </summary>
    public class Upgrade_V10_13_6_20200630 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = string.Empty;

            //检查 表Promotion 是否有字段 PromotionIntegralFlag赠积分活动标识
            sqlStr = "pragma table_info('Promotion');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                //是否具有列 PromotionIntegralFlag赠积分活动标识
                bool name_PromotionIntegralFlag = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PromotionIntegralFlag".ToLower()) > 0;
                if (!name_PromotionIntegralFlag)
                {
                    // 添加 PromotionIntegralFlag赠积分活动标识
                    sqlStr = "alter table Promotion add column PromotionIntegralFlag char(1);";
                    // The ALTER runs through ExecuteDataSet_Base, and the returned DataSet is not
                    // used.
                    MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
                }


                //是否具有列 赠积分活动设置
                bool name_PromotionIntegralSet = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PromotionIntegralSet".ToLower()) > 0;
                if (!name_PromotionIntegralSet)
                {
                    // 赠积分活动设置
                    sqlStr = "alter table Promotion add column PromotionIntegralSet numeric(16,0);";
                    MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
                }
            }
            base.UpgradePos(version);
        }
    }
}
