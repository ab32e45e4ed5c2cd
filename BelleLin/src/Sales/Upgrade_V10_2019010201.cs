/*
 * The backfill runs after the column adds so that wmName exists before it is queried. It touches
 * only rows whose wmName is NULL or empty, so rerunning the step changes nothing that is already
 * named. The base upgrade step runs last.
 */
using System;
using System.Linq;
using MiraRen;
using System.Data.SQLite;
using System.Data;


namespace BelleLin.Sales
{
    /// <summary>
    /// Adds wmName and type to EvtatixRetail, then fills in missing platform names from wmCode.
    /// </summary>
    public class Upgrade_V10_2019010201 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string strSql = "pragma table_info('EvtatixRetail');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSql, null);
            // Zero rows means EvtatixRetail is missing; the base step still runs.
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool columnExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "wmName") > 0;
                if (!columnExists)
                {
                    strSql = "alter table EvtatixRetail add column wmName varchar(50);";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSql, null);
                }

                // The type column is added but not filled here, so existing rows keep NULL in it.
                columnExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "type") > 0;
                if (!columnExists)
                {
                    strSql = "alter table EvtatixRetail add column type varchar(10);";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSql, null);
                }

                string checksql = "select count(1) from EvtatixRetail where Ifnull(wmName,'')='' ";
                // Ifnull(wmName,'')='' treats NULL and empty alike; a count of 0 skips all five
                // updates.
                int checkval = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Sale(checksql, null).ToString());
                if (!string.IsNullOrEmpty(checkval.ToString()) && checkval > 0)
                {
                    // Each update maps a set of wmCode values to one platform name, and the sets
                    // do not overlap, so their order does not matter. For example, a row with
                    // wmCode 'BAIDU_ERP' and a NULL wmName is set by the second update, while a
                    // row whose wmCode is in none of the lists keeps an empty wmName.
                    checksql = "update EvtatixRetail set wmName='饿了么' where Ifnull(wmName,'')='' and wmCode in ('E_PAY','E_AUTH_PAY') ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(checksql, null);
                    checksql = "update EvtatixRetail set wmName='饿了么星选' where Ifnull(wmName,'')='' and wmCode in ('BAIDU_PAY','BAIDU_AUTH','BAIDU_ERP') ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(checksql, null);
                    checksql = "update EvtatixRetail set wmName='美团外卖' where Ifnull(wmName,'')='' and wmCode in ('MEITUAN_PAY','MEITUAN_ERP') ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(checksql, null);
                    checksql = "update EvtatixRetail set wmName='京东到家' where Ifnull(wmName,'')='' and wmCode='JDDJ_AUTH' ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(checksql, null);
                    checksql = "update EvtatixRetail set wmName='饿百零售' where Ifnull(wmName,'')='' and wmCode='EBLS_AUTH' ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(checksql, null);
                }
            }
            base.UpgradePos(version);
        }
    }
}
