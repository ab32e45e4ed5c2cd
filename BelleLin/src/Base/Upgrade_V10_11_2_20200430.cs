/*
 * Registers two transtype rows in the Base database, '有数订单' and '有数退款订单'. Each is inserted only
 * when a count of rows with the same name and funname is zero, so repeated runs add no duplicates.
 */
using System.Linq;
using MiraRen;

namespace BelleLin.Base
{
    public class Upgrade_V10_11_2_20200430 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            //有数订单
            string sqlStr = "select count(1) from ts_t_transtype_info where name='有数订单' and funname='YSOrderEntity'";
            int resNum = int.Parse(SQLiteHelper.ExecuteScalar_Base(sqlStr).ToString());
            if (!string.IsNullOrEmpty(resNum.ToString()) && resNum == 0)
            {
                // New rows start with laststatus and lastcount 0, empty lastdate and lasttime, and
                // maxFlowId '-1'.
                sqlStr = "insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('有数订单','YSOrderEntity',0,0,'','','-1')";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
            }
            //有数退单
            sqlStr = "select count(1) from ts_t_transtype_info where name='有数退款订单' and funname='YSReturnOrderEntity'";
            resNum = int.Parse(SQLiteHelper.ExecuteScalar_Base(sqlStr).ToString());
            if (!string.IsNullOrEmpty(resNum.ToString()) && resNum == 0)
            {
                sqlStr = "insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('有数退款订单','YSReturnOrderEntity',0,0,'','','-1')";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
            }
        }
    }
}
