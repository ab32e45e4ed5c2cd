using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_17_1_20210130 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('RechargeSchemeManage');";
            System.Data.DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // All five checks read the same snapshot ds, taken before any ALTER. That works
                // because each ALTER adds a different column name, so none of them changes the
                // answer for a later check.
                bool isFind = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "IsStaging") > 0;
                if (!isFind)
                {
                    // SQLite requires a non-null default when a NOT NULL column is added by ALTER
                    // TABLE, and every existing row takes '0' here.
                    sql = @" alter table RechargeSchemeManage add IsStaging varchar(1) not null default '0';  ";
                    SQLiteHelper.ExecuteDataSet_Base(sql, null);
                }
                bool isFindTwo = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Islimit") > 0;
                if (!isFindTwo)
                {
                    sql = @" alter table RechargeSchemeManage add Islimit varchar(1) not null default '0';  ";
                    SQLiteHelper.ExecuteDataSet_Base(sql, null);
                }
                bool isFindThree = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Staging") > 0;
                if (!isFindThree)
                {
                    // Staging defaults to the integer 1 rather than a '0' text flag, so rows
                    // already present read as 1.
                    sql = @" alter table RechargeSchemeManage add Staging int not null default 1;  ";
                    SQLiteHelper.ExecuteDataSet_Base(sql, null);
                }
                bool isFindFour = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "IntegralType") > 0;
                if (!isFindFour)
                {
                    sql = @" alter table RechargeSchemeManage add IntegralType varchar(1) not null default('0')  ";
                    SQLiteHelper.ExecuteDataSet_Base(sql, null);
                }
                bool isFindFour2 = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "IntegralRate") > 0;
                if (!isFindFour2)
                {
                    // IntegralRate is nullable with no default, so existing rows get NULL.
                    sql = @" alter table RechargeSchemeManage add IntegralRate numeric(14,2) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(sql, null);
                }
            }

            sql = "pragma table_info('RechargeSchemeEntry');";
            System.Data.DataSet ds1 = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds1.Tables[0].Rows.Count > 0)
            {
                bool isFind = ds1.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "RechargeType") > 0;
                if (!isFind)
                {
                    sql = @" alter table RechargeSchemeEntry add RechargeType varchar(1) not null default '0';  ";
                    SQLiteHelper.ExecuteDataSet_Base(sql, null);
                }
                bool isFindTwo = ds1.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Validate") > 0;
                if (!isFindTwo)
                {
                    // Validate is a nullable int with no default, so existing entries get NULL.
                    sql = @" alter table RechargeSchemeEntry add Validate int null;  ";
                    SQLiteHelper.ExecuteDataSet_Base(sql, null);
                }
            }
            base.UpgradePos(version);
        }
    }
}
