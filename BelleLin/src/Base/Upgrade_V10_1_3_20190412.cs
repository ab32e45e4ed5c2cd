using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using MiraRen;
namespace BelleLin.Base
{
    /// <summary>  
    /// 功    能：升级库
    /// </summary>              
    public class Upgrade_V10_1_3_20190412 : UpgradeHelperBase
    {


        /// <summary>
        ///  功    能： POS升级
        /// </summary>
        /// <param name="version">版本</param>
        public override void UpgradePos(string version)
        {
            string FormatSql = string.Empty;
            FormatSql = @"pragma table_info('itemBarcodeUnitBranch');";
            DataSet ds;
            ds = SQLiteHelper.ExecuteDataSet_Base(FormatSql);
            if ((ds.Tables[0].Rows.Count > 0))
            {//存在该表
                bool isExit;
                isExit = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "MinRetailPrice".ToLower()) > 0;
                if (isExit == false)
                {
                    FormatSql = @" alter table itemBarcodeUnitBranch add column MinRetailPrice numeric(12, 4) NULL; ";
                    SQLiteHelper.ExecuteNonQuery_Base(FormatSql);
                }
            }

            // The DataSet is refilled for the second table, so the checks below see only
            // Operator's columns.
            FormatSql = @"pragma table_info('Operator');";
            ds = SQLiteHelper.ExecuteDataSet_Base(FormatSql);
            if ((ds.Tables[0].Rows.Count > 0))
            {//存在该表
                bool isExit;
                isExit = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PurchasePriceFlag".ToLower()) > 0;
                if (isExit == false)
                {
                    // NOT NULL with DEFAULT '0' lets SQLite add the column to a table that already
                    // has rows; they all start at '0'.
                    FormatSql = @" alter table Operator add column PurchasePriceFlag char(1) NOT NULL DEFAULT '0'; ";
                    SQLiteHelper.ExecuteNonQuery_Base(FormatSql);
                }
                isExit = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PurchasePriceRaiseRateFlag".ToLower()) > 0;
                if (isExit == false)
                {
                    FormatSql = @" alter table Operator add column PurchasePriceRaiseRateFlag char(1) NOT NULL DEFAULT '0'; ";
                    SQLiteHelper.ExecuteNonQuery_Base(FormatSql);
                }
                isExit = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PurchasePriceRaiseRate".ToLower()) > 0;
                if (isExit == false)
                {
                    // Existing Operator rows get a rate of 0.
                    FormatSql = @" alter table Operator add column PurchasePriceRaiseRate numeric(16, 4) NOT NULL DEFAULT 0; ";
                    SQLiteHelper.ExecuteNonQuery_Base(FormatSql);
                }
                // This update runs every time the Operator table exists, whether or not any column
                // was just added. trim lets padded name and funname values still match, and == is
                // SQLite's equality operator.
                FormatSql = @"  update ts_t_transtype_info set maxflowid=-1 where trim(name)='收银员信息' and trim(funname) =='OperatorEntity' ;  ";
                SQLiteHelper.ExecuteNonQuery_Base(FormatSql);
            }

            base.UpgradePos(version);
        }
    }
}
