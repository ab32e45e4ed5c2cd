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
    public class Upgrade_V10_1_15_20190509 : UpgradeHelperBase
    {


        /// <summary>
        ///  功    能： POS升级
        /// </summary>
        /// <param name="version">版本</param>
        public override void UpgradePos(string version)
        {
            string FormatSql = string.Empty;

            FormatSql = @"pragma table_info('Payment');";
            DataSet ds;
            ds = SQLiteHelper.ExecuteDataSet_Base(FormatSql);
            if ((ds.Tables[0].Rows.Count > 0))
            {//存在该表

                bool isExit;
                isExit = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "RepeatItemFlag".ToLower()) > 0;
                if (isExit == false)
                {
                    // SQLite only accepts a NOT NULL added column when it has a non-null default,
                    // so existing rows get '0'.
                    FormatSql = @"alter table Payment add column RepeatItemFlag char(1) not null default('0');";
                    SQLiteHelper.ExecuteNonQuery_Base(FormatSql);
                }
            }

            base.UpgradePos(version);
        }
    }
}
