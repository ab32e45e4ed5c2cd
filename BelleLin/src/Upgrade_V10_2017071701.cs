/*
 * Creates the VipCardPay table in the _Sale database when sqlite_master has no entry with that
 * name.
 */
using MiraRen;
using System.Data.SQLite;

namespace BelleLin
{
    class Upgrade_V10_2017071701 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            #region 创建会员卡支付方式日志
            string strSQL = "Select count(1) From sqlite_master where tbl_name='VipCardPay'";
            bool onAddVipCardPay = int.Parse(SQLiteHelper.ExecuteScalar_Sale(strSQL, null).ToString()) == 0;
            if (onAddVipCardPay)
            {
                // The if not exists clause repeats the guard in SQL, so the statement still
                // succeeds if the table appears between the count and the create. FlowId
                // autoincrements. SellWay defaults to 'A' and CoinId to 'RMB'. CardId, OperId and
                // Memo default to empty strings. ExchangeRate, PayAmt and PayDate must be
                // supplied.
                strSQL = @"
            CREATE TABLE if not exists [VipCardPay]
            (
                [FlowId] INTEGER primary key autoincrement,
                  [SheetId] [varchar](20) NOT NULL ,
                  [Sequence] [smallint] NOT NULL ,
                  [SellWay] [char](1) NOT NULL  DEFAULT ( 'A' ) ,
                  [PayWay] [char](2) NOT NULL ,
                  [CardId] [varchar](20) NULL DEFAULT ( '' ) ,
                    [OperId] [varchar](20) NULL DEFAULT ( '' ) ,
                  [CoinId] [char](3) NOT NULL DEFAULT ( 'RMB' ) ,
                  [ExchangeRate] [numeric](6, 4) NOT NULL ,
                  [PayAmt] [numeric](14, 2) NOT NULL ,
                  [Memo] [varchar](100) NULL DEFAULT ( '' ) ,
                  [PayDate] DATETIME  NOT NULL
            ) ";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSQL, null);
            }
            #endregion
        }
    }
}
