using System;
using System.Data;
using System.Linq;
using MiraRen;

namespace BelleLin
{
	public class Upgrade_V10_2016061402 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
            string sql = "pragma table_info('RechargeSchemeManage');";
            var ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                var isHave = (from DataRow dr in ds.Tables[0].Rows
                              where dr["name"].ToString().ToLower() == "sheetflowid"
                              select dr).Count() > 0;

                if (!isHave)
                {
                    sql = "  alter table RechargeSchemeManage add SheetFlowId integer ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);

                    // Clearing maxFlowId happens only in the run that adds the column, so later
                    // runs keep the stored value.
                    sql = "update ts_t_transtype_info set maxFlowId='' where funname='RechargeSchemeManageEntity' ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);


                }
            }
        }
    }
}
