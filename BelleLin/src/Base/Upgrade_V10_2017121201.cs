using MiraRen;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_2017121201 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "select count(1) from ts_t_transtype_info where name='外卖订单' and funname='EvtatixRetailEntity'";
            // ExecuteScalar_Base result is parsed as text; a null result would throw before the
            // check.
            int cnt = int.Parse(SQLiteHelper.ExecuteScalar_Base(sql, null).ToString());
            if (!string.IsNullOrEmpty(cnt.ToString()) && cnt==0)
            {
                // maxFlowId starts at -1 for the new EvtatixRetailEntity row, the same value other
                // steps use when resetting a marker. base.UpgradePos is not called here.
                sql = "insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('外卖订单','EvtatixRetailEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(sql, null);
            }
        }
    }
}
