/*
 * Ensures GiftTicketCls has a PresentBarcode column, then fills it from the Barcode of the Item
 * row each ticket class points to through PresentItem. The table's columns are read twice: once to
 * decide whether to add the column, and again afterwards so the fill only runs when the column is
 * now there. The fill runs on every call, not just when the column was added. The base upgrade
 * runs last.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018080401 : UpgradeHelperBase
    {

        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('GiftTicketCls');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PresentBarcode".ToLower()) > 0;
                if (!isNameField)
                {
                    sql = "  alter table GiftTicketCls add PresentBarcode varchar(16) ;";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }                
            }
           
            string sqls = string.Empty;
            sqls = "pragma table_info('GiftTicketCls');";
            DataSet ds1 = SQLiteHelper.ExecuteDataSet_Base(sqls, null);
            if (ds1.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds1.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PresentBarcode".ToLower()) > 0;
                if (isNameField)
                {
                    // Correlated subquery: a row whose PresentItem matches no Item id gets NULL,
                    // and rows with an empty or NULL PresentItem are left alone because NULL <> ''
                    // is not true.
                    sqls = " update  GiftTicketCls set  PresentBarcode = (select Barcode from Item where id = GiftTicketCls.PresentItem)   where  GiftTicketCls.PresentItem <> '' ";
                    SQLiteHelper.ExecuteNonQuery_Base(sqls, null);
                }

            }
            base.UpgradePos(version);           
        }                
    }
}
