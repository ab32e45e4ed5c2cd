/*
 * Creates the ItemTare table when sqlite_master has no entry under that table name. It then adds a
 * ts_t_transtype_info row named '商品皮重' with funname ItemTareEntity, unless such a row already
 * exists. Each step checks first, so a second run adds neither again.
 */
using MiraRen;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_30_1_20220226 : UpgradeHelperBase
    {

        public override void UpgradePos(string version)
        {
            string sqlstrfindtable = "Select count(1) From sqlite_master where tbl_name='ItemTare'";
            bool tableMissing = int.Parse(SQLiteHelper.ExecuteScalar_Base(sqlstrfindtable).ToString()) == 0;

            if (tableMissing)
            {
                // FlowId numeric(16,0) is the primary key, and Weight is stored as text of up to
                // 50 characters.
                sqlstrfindtable = @"CREATE TABLE ItemTare (
                            [FlowId] numeric(16,0) PRIMARY KEY NOT NULL,
                            [ItemId] CHAR(20) NOT NULL,
                            [Name] Varchar(20) NOT NULL,
	                        [Weight] Varchar(50) NOT NULL );  ";

                SQLiteHelper.ExecuteNonQuery_Base(sqlstrfindtable);
            }

            sqlstrfindtable = "select count(1) from ts_t_transtype_info where name='商品皮重' and funname='ItemTareEntity'";

            int exisInventoryTable = int.Parse(SQLiteHelper.ExecuteScalar_Base(sqlstrfindtable).ToString());

            if (!string.IsNullOrEmpty(exisInventoryTable.ToString()) && exisInventoryTable == 0)
            {
                // The row starts with zero status and count, an empty date and time, and maxFlowId
                // '-1', like the other ts_t_transtype_info rows these upgrades insert.
                sqlstrfindtable = "insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('商品皮重','ItemTareEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(sqlstrfindtable);
            }
        }

    }
}
