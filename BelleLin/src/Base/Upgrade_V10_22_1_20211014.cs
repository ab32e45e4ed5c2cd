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
    public class Upgrade_V10_22_1_20211014 : UpgradeHelperBase
    {

        /// <summary>
        ///  功    能： POS升级
        /// </summary>
        /// <param name="version">版本</param>
        public override void UpgradePos(string version)
        {
            string FormatSql = string.Empty;
            FormatSql = @"pragma table_info('Item');";
            DataSet ds;
            ds = SQLiteHelper.ExecuteDataSet_Base(FormatSql);
            if ((ds.Tables[0].Rows.Count > 0))
            {//存在该表

                bool isExit;
                isExit = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "ItemStorSaleQty".ToLower()) > 0;
                if (isExit == false)
                {
                    // Existing Item rows start at 0, which SQLite requires when a NOT NULL column
                    // is added.
                    FormatSql = @" alter table Item add column ItemStorSaleQty numeric(16,3) not null default(0); ";
                    SQLiteHelper.ExecuteNonQuery_Base(FormatSql);
                }
            }
            base.UpgradePos(version);
        }
    }
}
