/*
 * Registers a NonBusinessFlowEntity row in ts_t_transtype_info with zero status and count, empty
 * date and time, and maxFlowId '-1', unless a row with the same name and funname already exists.
 */
using MiraRen;
using System;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2019010401 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            // "非营业收支流水" 添加到:  ts_t_transtype_info 
            string sql = "select count(1) from ts_t_transtype_info where name='非营业收支流水' and funname='NonBusinessFlowEntity'";
            Boolean isExist = Convert.ToInt32(SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) == 0;
            // The insert runs only on a zero count, so repeated runs add at most one row.
            if (isExist)
            {
                sql = "insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('非营业收支流水','NonBusinessFlowEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(sql, null);
            }
        }
    }
}
