/*
 * Adds the ts_t_transtype_info row that registers SysLogEntity for sync, with zero counts, empty
 * last date and time and maxFlowId '-1'.
 */
using MiraRen;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2017090401 : UpgradeHelperBase
    {
        /// <summary>
        /// Registers the system-log sync entry, following the same once-only pattern as the barcode
        /// entry.
        /// </summary>
        public override void UpgradePos(string version)
        {
            // Both name and funname must match, so a row with this funname under another name does
            // not count.
            string strSQL = "select count(1) from ts_t_transtype_info where name='系统日志' and funname='SysLogEntity'";
            int intval = 0;
            intval = int.Parse(SQLiteHelper.ExecuteScalar_Base(strSQL, null).ToString());
            if (!string.IsNullOrEmpty(intval.ToString()) && intval == 0)
            {
                strSQL = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('系统日志','SysLogEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
            }
        }
    }
}
