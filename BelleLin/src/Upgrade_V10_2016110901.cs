/*
 * Adds the LocalPayment row to the base syssetting table when no row with that Id exists.
 */
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2016110901 : UpgradeHelperBase
    {
        /// <summary>
        /// 维护本地付款方式开关
        /// </summary>
        /// <param name="version"></param>
        public override void UpgradePos(string version)
        {
            string sql = " select count(*) from syssetting where Id='LocalPayment' ";
            int obj = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql).ToString());
            // obj is an int, so its text is never empty, and the test comes down to obj == 0.
            if (!string.IsNullOrEmpty(obj.ToString()) && obj == 0)
            {
                // The insert names no columns, so its five values fill the table's columns in
                // their declared order.
                sql = "insert into Syssetting values('LocalPayment','启用本地付款方式','0','1','0:不启用 1:启用')";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql);
            }
        }
    }
}
