/*
 * Reshapes VIP class discount storage in the base database. A VipClsDiscount table that still has
 * the column ClsOrBranchId is dropped, VipCls gains a DiscountType column if it is missing, and
 * VipClsDiscount is then created fresh when absent, now with the column ClsOrBrandId. The drop
 * must come before the existence check below so that the old layout gets replaced.
 */
using System;
using System.Data.SQLite;
using MiraRen;
using System.Linq;
namespace BelleLin
{
    public class Upgrade_V10_2017090801: UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {

            //库表问题处理
            string sql = "pragma table_info('VipClsDiscount');";
            var ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                bool isExist = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "ClsOrBranchId") > 0;
                // A table without ClsOrBranchId, such as one already in the new layout, is kept,
                // and rows of a dropped table are not carried over.
                if (isExist)
                {
                    sql = "DROP TABLE MAIN.[VipClsDiscount];";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
            sql = "pragma table_info('VipCls');";
            var ds1 = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds1.Tables[0].Rows.Count > 0)
            {
                bool isExist = ds1.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DiscountType") > 0;
                if (!isExist)
                {
                    sql = "alter table VipCls add DiscountType char(1);";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
            #region 会员分类折扣表

            string chkSql = "Select count(1) From sqlite_master where tbl_name='VipClsDiscount' and type ='table'";
            // Example: an old table with ClsOrBranchId is dropped above, the count here is 0, and
            // the new table is created.
            bool isExists = int.Parse(SQLiteHelper.ExecuteScalar_Base(chkSql, null).ToString()) > 0;
            if (!isExists)
            {
                // Every column is declared not null.
                SQLiteHelper.ExecuteNonQuery_Base(@" Create  TABLE MAIN.[VipClsDiscount](
                             [FlowId] integer  NOT NULL
                            ,[VipClsId] varchar(20)        not null                          
                            ,[ClsOrBrandId]  nvarchar(20) not null                    
                            ,[Discount] numeric(5,4)       not null 
                            );
                            ", null);
            }
            #endregion


        }
    }
}
