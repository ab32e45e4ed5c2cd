/*
 * Adds a ts_t_transtype_info row named 一品多码 for ItemBarcodeEntity, starting at maxFlowId '-1',
 * unless a matching row already exists.
 */
using MiraRen;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin
{
    /// <summary>
    /// 增量升级sql语句
    /// </summary>
    public class Upgrade_V10_2017030701 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string strSQL = "select count(1) from ts_t_transtype_info where name='一品多码' and funname='ItemBarcodeEntity'";
            int intval = 0;
            intval = int.Parse(SQLiteHelper.ExecuteScalar_Base(strSQL, null).ToString());
            // A count of 0 means no row has this name and funname pair, so the insert runs once;
            // reruns find 1 and skip it.
            if (!string.IsNullOrEmpty(intval.ToString()) && intval == 0)
            {
                strSQL = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('一品多码','ItemBarcodeEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
            }
        }
    }
}
