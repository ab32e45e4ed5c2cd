/*
 * Adds the OffTheNetSale setting to SysSetting with value 0 when it is absent, and a RepeatFlag
 * char(1) column to Payment when that is missing, then calls the base UpgradePos. The two steps
 * are independent, so a missing Payment table skips only the second.
 */
using System;
using System.Data;
using System.Linq;
using MiraRen;

namespace BelleLin
{
    /// <summary>
    /// 1.0.0.38升级
    /// </summary>
    public class Upgrade_V10_2018011001 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
            #region 断网销售
            //判断 OffTheNetSale 这个参数是否存在
            string sql = "Select count(1) From SysSetting where Id='OffTheNetSale'";

            bool B = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
            if (!B)
            {
                // The positional insert relies on SysSetting having exactly five columns, with the
                // Id tested above first.
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@"
                    insert into syssetting values('OffTheNetSale','断网销售',0,'','0:正常销售 1:断网销售')",null);
            }
            #endregion

            string sql1 = string.Empty;
            sql1 = "pragma table_info('Payment');";
            var ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sql1, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                var hasRepeatFlag = (from DataRow dr in ds.Tables[0].Rows
                                           where dr["name"].ToString().ToLower() == "RepeatFlag".ToLower()
                                           select dr).Count() > 0;
                if (!hasRepeatFlag)
                {
                    // RepeatFlag is left NULL in every existing Payment row; nothing here fills
                    // it.
                    sql1 = "  alter table Payment add RepeatFlag char(1) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql1, null);
                }
            }

            base.UpgradePos(version);
		}
	}
}
