/*
 * Adds the NoneMatterCardBranchVip table when sqlite_master lists no table of that name. It then
 * adds a ts_t_transtype_info row for it when no row with the same name and funname exists. Both
 * steps check before they act, so running the upgrade again creates neither a second table nor a
 * second row.
 */
using MiraRen;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_29_1_20220114 : UpgradeHelperBase
    {

        public override void UpgradePos(string version)
        {
            string sqlstrfindtable = "Select count(1) From sqlite_master where tbl_name='NoneMatterCardBranchVip' and type ='table'";
            // ExecuteScalar_Base returns the count as an object, which is turned into text and
            // parsed. A count of 1 or more sets exisTable.
            bool exisTable = int.Parse(SQLiteHelper.ExecuteScalar_Base(sqlstrfindtable).ToString()) > 0;

            if (!exisTable)
            {
                SQLiteHelper.ExecuteNonQuery_Base(@" Create  TABLE MAIN.[NoneMatterCardBranchVip](
                                                    [FlowId]  numeric(16,0) PRIMARY KEY NOT NULL,
                                                    [BranchId] [varchar](20) NOT NULL,
                                                    [VipClsId] [varchar](20)  NOT NULL
                                                   );");
            }

            sqlstrfindtable = "select count(1) from ts_t_transtype_info where name='非实物卡默认类别' and funname='NoneMatterCardBranchVipEntity'";

            int exisInventoryTable = int.Parse(SQLiteHelper.ExecuteScalar_Base(sqlstrfindtable).ToString());

            if (!string.IsNullOrEmpty(exisInventoryTable.ToString()) && exisInventoryTable == 0)
            {
                // The new row starts with laststatus and lastcount at 0, an empty date and time,
                // and maxFlowId '-1'.
                sqlstrfindtable = "insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('非实物卡默认类别','NoneMatterCardBranchVipEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(sqlstrfindtable);
            }

        }

    }
}
