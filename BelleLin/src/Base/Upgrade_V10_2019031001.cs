/*
 * Registers a VipGroupRelationEntity row in ts_t_transtype_info, with the same starting values as
 * the NonBusinessFlowEntity entry, unless a row with the same name and funname already exists. No
 * base upgrade call follows.
 */
using MiraRen;
using System;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2019031001 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "select count(1) from ts_t_transtype_info where name='会员群体数据' and funname='VipGroupRelationEntity'";
            Boolean isExist = Convert.ToInt32(SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) == 0;
            if (isExist)
            {
                sql = "insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('会员群体数据','VipGroupRelationEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(sql, null);
            }
        }
    }
}
