/*
 * Creates the OverAlllimit table in the base database if no table of that name exists. It then
 * registers an OverAlllimitEntity row in ts_t_transtype_info when none is there yet, and finally
 * runs the base upgrade.
 */
using System.Linq;
using MiraRen;

using System.Windows.Forms;

namespace BelleLin
{
    public class Upgrade_V10_2018041701 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {

           



            //全场限购
            string exec_str = "Select count(1) From sqlite_master where tbl_name='OverAlllimit' and type ='table'";
            bool isHas_Net = (int.Parse(SQLiteHelper.ExecuteScalar_Base(exec_str).ToString()) > 0);
            if (!isHas_Net)
            {
                // FlowId is NUMERIC rather than INTEGER, so it is an ordinary unique key and not
                // the rowid, and any code that inserts rows must supply it.
                SQLiteHelper.ExecuteNonQuery_Base(" Create  TABLE MAIN.[OverAlllimit](\r\n                                        [FlowId] numeric(16,0) PRIMARY KEY NOT NULL\r\n                                        ,[BranchId] varchar(20) NOT NULL\r\n                                        ,[SheetId] varchar(20) NOT NULL\r\n                                        ,[ItemId] char(20) NOT NULL\r\n                                        ,[Barcode] char(16) NULL\r\n                                        ,[OverAlllimitQty] numeric(12,3) NOT NULL\r\n                                        ,[ActualQty] numeric(12,3) NOT NULL\r\n                                        );"
                    );


            }

            exec_str = "select count(1) from ts_t_transtype_info where name='全场限购' and funname='OverAlllimitEntity'";
            // Despite its name, maxFlowId holds the number of matching rows. The insert runs only
            // when that number is 0, so repeated runs add no second row.
            int maxFlowId = int.Parse(SQLiteHelper.ExecuteScalar_Base(exec_str).ToString());
            if (!string.IsNullOrEmpty(maxFlowId.ToString()) && maxFlowId == 0)
            {
                exec_str = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('全场限购','OverAlllimitEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(exec_str);
            }

           
            base.UpgradePos(version);
        }
    }
}
