using System;
using System.Linq;
using MiraRen;
using System.Data;

namespace BelleLin
{
    /// <summary>
    /// 添加管理信用额度
    /// </summary>
    public class Upgrade_V10_2016082901 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            //生成加盟信用额度管理param
            string sql = @" select count(*) from syssetting where Id='ssLeague_Branch_CreditLine_Manage' ";
            int x = int.Parse(SQLiteHelper.ExecuteScalar_Base(sql).ToString());
            if (!string.IsNullOrEmpty(x.ToString()) && x == 0)
            {
                // Inserted with value '0' and ModifiableFlag '1'. The description records that 0
                // disables the feature and 1 enables it.
                sql = "insert into Syssetting values('ssLeague_Branch_CreditLine_Manage','加盟商信用额度管理','0','1','0不启用1启用，默认0')";
                SQLiteHelper.ExecuteNonQuery_Base(sql);
            }

            //加盟门店添加信用额度
            sql = "pragma table_info('Branch');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // This name match is case-sensitive: only a column spelled exactly
                // LeagueCreditLine counts as present.
                bool exists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "LeagueCreditLine") > 0;
                if (!exists)
                {
                    // Runs only when the column is missing, so repeat runs of this step leave
                    // Branch unchanged.
                    sql = "alter table Branch add column LeagueCreditLine numeric(14,2)";
                    SQLiteHelper.ExecuteNonQuery_Base(sql);
                }
            }
        }
    }
}
