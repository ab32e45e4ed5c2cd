/*
 * Switches the base syssetting value Retail_MoneyBox_Port from NONE to COM1.
 */
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2016120901 : UpgradeHelperBase
    {
        /// <summary>
        /// 钱箱开启默认
        /// </summary>
        /// <param name="version"></param>
        public override void UpgradePos(string version)
        {
            string sql = " select value from syssetting where Id='Retail_MoneyBox_Port'  ";
            string obj = MiraRen.SQLiteHelper.ExecuteScalar_Base(sql).ToString();
            // The match is exact and case-sensitive, so any other stored value, including none in
            // lowercase, is kept.
            if (obj == "NONE")
            {
                sql = "  update syssetting set value='COM1'  where Id='Retail_MoneyBox_Port' ";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql);
            }
        }
    }
}
