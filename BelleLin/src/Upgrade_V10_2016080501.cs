/*
 * Makes two changes to the base database. It adds the Pos_Scale_SuccessionWeight setting, disabled
 * by default, and adds a PresentBalance numeric(12,4) column to Vip. On the run that adds the
 * column it also sets maxflowid to -1 for the VipEntity row in ts_t_transtype_info.
 */
using System;
using System.Linq;
using MiraRen;
using System.Data;

namespace BelleLin
{
    /// <summary>
    /// 添加连称功能
    /// 会员表字段添加赠送余额
    /// </summary>
    public class Upgrade_V10_2016080501 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = @"select count(1) from SysSetting where id='Pos_Scale_SuccessionWeight'";
            int x = int.Parse(SQLiteHelper.ExecuteScalar_Base(sql).ToString());
            if (!string.IsNullOrEmpty(x.ToString()) && x == 0)
            {
                // The values are given by position: Id, name, value '0', ModifiableFlag '1' and a
                // description stating that 0 disables and 1 enables.
                sql = @"insert into SysSetting values ('Pos_Scale_SuccessionWeight','启用连续称重','0','1','0不启用1启用，默认0')";
            }
            SQLiteHelper.ExecuteNonQuery_Base(sql);

            //会员表添加赠送余额
            sql = "pragma table_info('Vip');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Unlike most steps, this match is case-sensitive. Only a column spelled exactly
                // PresentBalance counts as present.
                bool exists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "PresentBalance") > 0;
                if (!exists)
                {
                    sql = "alter table Vip add column PresentBalance numeric(12,4)";
                    SQLiteHelper.ExecuteNonQuery_Base(sql);
                    // Runs only together with the column add, so maxflowid for VipEntity is set to
                    // -1 once, on the run that adds PresentBalance.
                    sql = "update ts_t_transtype_info set maxflowid=-1 where funname='VipEntity'";
                    SQLiteHelper.ExecuteNonQuery_Base(sql);
                }
            }
        }
    }
}
