using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_2019022801 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('item');";
            System.Data.DataSet dsLongStageTableInfo = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (dsLongStageTableInfo.Tables[0].Rows.Count > 0)
            {
                // Only the row side is lowered, but the literal is already lower case, so the
                // check ignores case.
                bool isFind = dsLongStageTableInfo.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "salesunit") > 0;
                if (!isFind)
                {
                    sql = "alter table Item add column [SalesUnit] [char](4)  NULL default null;";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }

                bool isFind1 = dsLongStageTableInfo.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "salesunitfactor") > 0;
                if (!isFind1)
                {
                    // Existing items get a factor of 1.00, which the NOT NULL rule requires when
                    // the column is added.
                    sql = "  alter table item add SalesUnitFactor decimal(12,2) not null default(1.00) ;  ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);

                    // trim() lets a row still match when its name or funname has surrounding
                    // spaces. In SQLite, == is another way to write =.
                    sql = "  update ts_t_transtype_info set maxflowid=-1 where trim(name)='商品信息' and trim(funname) =='ItemEntity' ;  ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }

            base.UpgradePos(version);
        }
    }
}
