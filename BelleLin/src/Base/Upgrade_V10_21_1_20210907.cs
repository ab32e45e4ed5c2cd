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
    public class Upgrade_V10_21_1_20210907 : UpgradeHelperBase
    {


        /// <summary>
        ///  功    能： POS升级
        /// </summary>
        /// <param name="version">版本</param>
        public override void UpgradePos(string version)
        {
            string FormatSql = string.Empty;
            FormatSql = @"pragma table_info('ItemCls');";
            DataSet ds;
            ds = SQLiteHelper.ExecuteDataSet_Base(FormatSql);
            if ((ds.Tables[0].Rows.Count > 0))
            {//存在该表

                bool isExit;
                isExit = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "EnquiryFlag".ToLower()) > 0;
                if (isExit == false)
                {
                    // SQLite needs the non-null default for a NOT NULL added column, and existing
                    // rows get '0'.
                    FormatSql = @" alter table ItemCls add column EnquiryFlag char(1) not null default('0') ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(FormatSql);
                }
            }

            base.UpgradePos(version);
        }
    }
}
