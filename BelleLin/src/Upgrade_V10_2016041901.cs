/*
 * When ZFBRetailEntry in the sale database lacks it, adds a PayCompletedType char(1) column and
 * gives every existing row the value '1'.
 */
using System.Linq;
using System.Data;
using MiraRen;
namespace BelleLin
{
    public class Upgrade_V10_2016041901 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('ZFBRetailEntry');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The name check is in lower case, so a column stored with any casing counts as
                // present and the whole step is skipped.
                bool PayCompletedTypeExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "paycompletedtype") > 0;
                if (!PayCompletedTypeExists)
                {
                    sql = @"  alter table ZFBRetailEntry add PayCompletedType char(1) ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sql);

                    // Runs only on the run that adds the column. ifnull catches the NULL that a
                    // column added without a default holds, so each existing row gets '1'.
                    sql = @" update ZFBRetailEntry set PayCompletedType = '1' where ifnull(PayCompletedType,'')=''  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sql);
                }
            }
        }
    }
}
