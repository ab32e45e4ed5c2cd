using System;
using System.Data;
using System.Linq;
using MiraRen;

namespace BelleLin
{
    /// <summary>
    /// 添加会员类别活动专享
    /// </summary>
    public class Upgrade_V10_2016051801 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('RechargeSchemeManage');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The name is compared in lower case, so the column is added at most once whatever
                // casing it was stored with.
                bool VipClsIdStrExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "vipclsidstr") > 0;
                if (!VipClsIdStrExists)
                {
                    sql = @"  alter table RechargeSchemeManage add VipClsIdStr varchar(400) ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql);
                }
            }

            //添加整单减最大折扣限制
            sql = "pragma table_info('Operator');";
            // This check runs whatever the first one found, so a missing RechargeSchemeManage does
            // not skip the Operator change.
            ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Same lower-case match as above. The column is added only when no existing column
                // name matches.
                bool SheetDiscountAmtRateExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "sheetdiscountamtrate") > 0;
                if (!SheetDiscountAmtRateExists)
                {
                    sql = @"  alter table Operator add SheetDiscountAmtRate numeric(12, 4) ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql);
                }
            }
        }
    }
}
