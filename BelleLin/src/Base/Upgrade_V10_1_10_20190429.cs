using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using MiraRen;
namespace BelleLin.Base
{
    /// <summary>  
    /// 功    能：升级库
    /// </summary>              
    public class Upgrade_V10_1_10_20190429 : UpgradeHelperBase
    {


        /// <summary>
        ///  功    能： POS升级
        /// </summary>
        /// <param name="version">版本</param>
        public override void UpgradePos(string version)
        {
            string FormatSql = string.Empty;
            FormatSql = @"pragma table_info('PromotionEntry');";
            DataSet ds;
            ds = SQLiteHelper.ExecuteDataSet_Base(FormatSql);
            if ((ds.Tables[0].Rows.Count > 0))
            {//存在该表

                bool isExit;
                isExit = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "VipDayLimitQty".ToLower()) > 0;
                if (isExit == false)
                {
                    FormatSql = @"alter table PromotionEntry add column VipDayLimitQty numeric(12, 3);";
                    SQLiteHelper.ExecuteNonQuery_Base(FormatSql);
                }
                // This check uses the snapshot taken before the first ALTER, which is still
                // correct here because the column added above has a different name.
                isExit = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "VipMonthLimitQty".ToLower()) > 0;
                if (isExit == false)
                {
                    FormatSql = @"alter table PromotionEntry add column VipMonthLimitQty numeric(12, 3);";
                    SQLiteHelper.ExecuteNonQuery_Base(FormatSql);
                }
    }

            // The base call runs only after this version's columns are in place.
            base.UpgradePos(version);
        }
    }
}
