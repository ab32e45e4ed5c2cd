using System;
using System.Linq;
using MiraRen;
using System.Data;
namespace BelleLin.Base
{
    /// <summary>
    /// 收银员核算模式
    /// </summary>
    public class Upgrade_V10_10_1_20191217 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = string.Empty;
            //收银员表
            sqlStr = "pragma table_info('Operator');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                // Both sides are lowercased, so a column stored as 'hidecostpriceflag' counts as
                // present and its ALTER is skipped.
                bool name_HideCostPriceFlag = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() ==
                "HideCostPriceFlag".ToLower()) > 0;
                if (!name_HideCostPriceFlag)
                {
                    sqlStr = " alter table Operator add column HideCostPriceFlag char(1); ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }


                bool name_HideDeliveryPriceFlag = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() ==
                "HideDeliveryPriceFlag".ToLower()) > 0;
                if (!name_HideDeliveryPriceFlag)
                {
                    sqlStr = " alter table Operator add column HideDeliveryPriceFlag char(1); ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }

                bool name_HideSalesPriceFlag = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() ==
                "HideSalesPriceFlag".ToLower()) > 0;
                if (!name_HideSalesPriceFlag)
                {
                    sqlStr = " alter table Operator add column HideSalesPriceFlag char(1); ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }

                // Runs on each pass where Operator exists, even if nothing was added; trim() lets
                // padded name and funname values still match.
                string box = "  update ts_t_transtype_info set maxflowid=-1 where trim(name)='收银员信息' and trim(funname) =='OperatorEntity' ;  ";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(box);

            }
            base.UpgradePos(version);
        }
    }
}
