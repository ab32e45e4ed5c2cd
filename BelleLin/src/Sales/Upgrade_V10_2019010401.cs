/*
 * Creates the NonBusinessFlow table in the sale database when sqlite_master lists nothing under
 * that name, then runs the base upgrade step.
 */
using MiraRen;

namespace BelleLin.Sales
{
    //非营业收入
    public class Upgrade_V10_2019010401 : UpgradeHelperSale
    {


        /// <summary>
        /// 版本升级
        /// </summary>
        /// <param name="version"></param>
        public override void UpgradePos(string version)
        {

            string strSql = "Select count(1) From sqlite_master where tbl_name='NonBusinessFlow'";
            bool tableMissing = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Sale(strSql, null).ToString()) == 0;

            if (tableMissing)
            {
                // Each row is one flow with an AUTOINCREMENT FlowId. BusinessItemId, IOFlag,
                // BranchId, OperId and OperDate have no default and must be supplied on insert,
                // while Amount, PayWay, CoinId and TransFlag fall back to 0, 'A', 'RMB' and '0'.
                strSql = @"CREATE TABLE NonBusinessFlow (
                FlowId integer PRIMARY KEY AUTOINCREMENT NOT NULL,
				[BusinessItemId] [varchar](20) NOT NULL,
		        [Amount] [numeric](12, 4) NOT NULL default 0,
		        [PayWay] [char](2) NOT NULL default('A'),
		        [CoinId] [char](3) NOT NULL default('RMB'),
		        [IOFlag] [smallint]  NOT NULL,
		        [Memo] [varchar](500) null,	
		        [BranchId] [char](20) NOT NULL,
		        [OperId] [varchar](8) NOT NULL,
		        [OperDate] [datetime] NOT NULL,
		        [DutyTime] [varchar](10) null,
                [TransFlag] [char](1) NOT NULL default('0')
			)"; MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSql, null);
            }
            base.UpgradePos(version);

        }
    }
}
