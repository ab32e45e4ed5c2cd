/*
 * Rebuilds eight tables of the sales database in place so that their definitions match the column
 * lists written here, while keeping their rows. For each table it first asks sqlite_master whether
 * the table exists; RetailEntry also needs its stored CREATE text to lack Barcode. Only then does
 * it run a create-copy-drop-rename script: a new table under a fixed temporary name, an
 * INSERT...SELECT of the listed columns, a drop of the old table and a rename of the new one to
 * the old name. Absent tables are skipped, not created, and the tables are handled one at a time
 * in the order shown.
 */
using System;

namespace BelleLin
{
    /// <summary>
    /// Every query and script here goes through the _Sale helpers, unlike the steps derived from
    /// UpgradeHelperBase, which use the _Base calls.
    /// </summary>
    public class Upgrade_V10_2016110101 : UpgradeHelperSale
    {
        /// <summary>
        /// 去掉表字段后 面空格
        /// </summary>
        /// <param name="version"></param>

        public override void UpgradePos(string version)
        {
            // This counts every sqlite_master entry tied to Retail, not just the table itself, so
            // a table with one index gives 2; any count above zero means the table exists, since
            // an index cannot exist without its table.
            string sql = "Select count(1) From sqlite_master where tbl_name='Retail'";
            object retailCount = MiraRen.SQLiteHelper.ExecuteScalar_Sale(sql);
            // count(1) yields exactly one row, so the scalar is a number here; it is turned into
            // text and parsed so it can be compared with zero.
            bool bHaveTable = int.Parse(retailCount.ToString()) > 0;
            if (bHaveTable)
            {
                // The four statements must stay in this order: the copy reads the old table before
                // the drop removes it, and the rename needs the old name to be free. The SELECT
                // names all 21 columns, so an old Retail lacking any of them makes the copy fail,
                // and a column the old table has beyond these is not carried over. If a table
                // named Temp_616284891 already exists, the CREATE fails. Dropping the old table
                // also drops any index or trigger on it, so the rebuilt table has only the key
                // declared here.
                MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(@"
                    Create  TABLE MAIN.[Temp_616284891](
                        [Id] varchar(20) NOT NULL
                        ,[Type] char(2) NOT NULL
                        ,[BranchId] char(20) NOT NULL
                        ,[SellWay] char(1) NOT NULL
                        ,[VoucherId] varchar(20)
                        ,[Amount] numeric(14,2) NOT NULL
                        ,[SheetIntegralAmt] numeric(14,2) NOT NULL
                        ,[EarnedReward] numeric(14,2) NOT NULL
                        ,[CrmReceiptNo] varchar(50)
                        ,[TicketChangedFlag] char(1)
                        ,[ShiftId] char(1)
                        ,[BusinessDate] char(10) NOT NULL
                        ,[VipId] char(20)
                        ,[OperId] char(8) NOT NULL
                        ,[OperDate] varchar(30) NOT NULL
                        ,[OperBranchId] char(20) NOT NULL
                        ,[Memo] varchar(100)
                        ,[TransFlag] varchar(1) DEFAULT 0
                        ,[SheetFlag] char(1)
                        ,[IntegralFlow] numeric(14,2) DEFAULT null
                        ,[UniquenessStr] varchar(40)
                        , Primary Key(Id)   
                        );
                        Insert Into MAIN.[Temp_616284891] ([Id],[Type],[BranchId],[SellWay],[VoucherId],[Amount],[SheetIntegralAmt],[EarnedReward],[CrmReceiptNo],[TicketChangedFlag],[ShiftId],[BusinessDate],[VipId],[OperId],[OperDate],[OperBranchId],[Memo],[TransFlag],[SheetFlag],[IntegralFlow],[UniquenessStr]) 
                         Select [Id],[Type],[BranchId],[SellWay],[VoucherId],[Amount],[SheetIntegralAmt],[EarnedReward],[CrmReceiptNo],[TicketChangedFlag],[ShiftId],[BusinessDate],[VipId],[OperId],[OperDate],[OperBranchId],[Memo],[TransFlag],[SheetFlag],[IntegralFlow],[UniquenessStr] From MAIN.[Retail];
                        Drop Table MAIN.[Retail];
                        Alter Table MAIN.[Temp_616284891] Rename To [Retail];");
            }
            // Every later table follows the same existence check, so each table is rebuilt on its
            // own whether or not the tables before it existed. RetailEntry is rebuilt only while it
            // lacks Barcode, the first column a later step adds, so running the step again keeps
            // Barcode, AllPromotionSheet and the other later columns with their values.
            string sql2 = "Select count(1) From sqlite_master where type='table' and tbl_name='RetailEntry' and sql not like '%Barcode%'";
            // SQLite's LIKE ignores ASCII case and matches anywhere in the stored CREATE text, so
            // a definition that mentions barcode in any casing, or inside a longer name, counts as
            // already having it and is left alone.
            object retailEntryCount = MiraRen.SQLiteHelper.ExecuteScalar_Sale(sql2);
            // The type='table' filter keeps index entries out of the count, so the result here is
            // 0 or 1.
            bool bHaveTable2 = int.Parse(retailEntryCount.ToString()) > 0;
            if (bHaveTable2)
            {
                // FlowId is copied explicitly, so every row keeps its id instead of being
                // renumbered by AUTOINCREMENT, and rows added after the rebuild get ids above the
                // largest copied one. All 19 listed columns must exist in the old table for the
                // copy to succeed.
                MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(@"
                    Create  TABLE MAIN.[Temp_330937768](
                        [FlowId] integer PRIMARY KEY AUTOINCREMENT NOT NULL
                        ,[SheetId] varchar(20) NOT NULL
                        ,[Sequence] smallint NOT NULL
                        ,[ItemId] char(20) NOT NULL
                        ,[ActualQty] numeric(12,3) NOT NULL
                        ,[OriginalPrice] numeric(12,4) NOT NULL
                        ,[ActualPrice] numeric(12,4) NOT NULL
                        ,[SubAmt] numeric(14,2) NOT NULL
                        ,[AssistantId] char(8)
                        ,[CommissionAmt] numeric(14,2)
                        ,[PromotionFlag] char(1) NOT NULL
                        ,[PromotionSheet] varchar(84)
                        ,[TaxRate] numeric(5,4)
                        ,[Memo] varchar(20)
                        ,[InvoiceFlag] char(1) NOT NULL DEFAULT '0'
                        ,[CommisionOper] varchar(20)
                        ,[PickUpType] char(1) DEFAULT '0'
                        ,[ParentId] varchar(30)
                        ,[Deliverybranchid] varchar(20)
   
                        );
                        Insert Into MAIN.[Temp_330937768] ([FlowId],[SheetId],[Sequence],[ItemId],[ActualQty],[OriginalPrice],[ActualPrice],[SubAmt],[AssistantId],[CommissionAmt],[PromotionFlag],[PromotionSheet],[TaxRate],[Memo],[InvoiceFlag],[CommisionOper],[PickUpType],[ParentId],[Deliverybranchid]) 
                         Select [FlowId],[SheetId],[Sequence],[ItemId],[ActualQty],[OriginalPrice],[ActualPrice],[SubAmt],[AssistantId],[CommissionAmt],[PromotionFlag],[PromotionSheet],[TaxRate],[Memo],[InvoiceFlag],[CommisionOper],[PickUpType],[ParentId],[Deliverybranchid] From MAIN.[RetailEntry];
                        Drop Table MAIN.[RetailEntry];
                        Alter Table MAIN.[Temp_330937768] Rename To [RetailEntry];");
            }
            // This uses the same any-entry count as Retail, so RetailPay is rebuilt every time
            // this step runs while the table exists.
            string sql3 = "Select count(1) From sqlite_master where tbl_name='RetailPay'";
            object retailPayCount = MiraRen.SQLiteHelper.ExecuteScalar_Sale(sql3);
            bool bHaveTable3 = int.Parse(retailPayCount.ToString()) > 0;
            if (bHaveTable3)
            {
                // The script copies the ten listed columns with their FlowId values; an old
                // RetailPay lacking any of them makes the copy fail, and columns outside the list
                // are not kept.
                MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(@"
                    Create  TABLE MAIN.[Temp_761690079](
                        [FlowId] integer PRIMARY KEY AUTOINCREMENT NOT NULL
                        ,[SheetId] varchar(20) NOT NULL
                        ,[Sequence] smallint NOT NULL
                        ,[SellWay] char(1) NOT NULL
                        ,[PayWay] char(2) NOT NULL
                        ,[CardId] varchar(20)
                        ,[CoinId] char(3) NOT NULL
                        ,[ExchangeRate] numeric(6,4) NOT NULL
                        ,[PayAmt] numeric(14,2) NOT NULL
                        ,[CardBalance] numeric(12,4)
   
                        );
                        Insert Into MAIN.[Temp_761690079] ([FlowId],[SheetId],[Sequence],[SellWay],[PayWay],[CardId],[CoinId],[ExchangeRate],[PayAmt],[CardBalance]) 
                         Select [FlowId],[SheetId],[Sequence],[SellWay],[PayWay],[CardId],[CoinId],[ExchangeRate],[PayAmt],[CardBalance] From MAIN.[RetailPay];
                        Drop Table MAIN.[RetailPay];
                        Alter Table MAIN.[Temp_761690079] Rename To [RetailPay];");
            }
            string sql4 = "Select count(1) From sqlite_master where tbl_name='RetailCustomer'";
            object retailCustomerCount = MiraRen.SQLiteHelper.ExecuteScalar_Sale(sql4);
            bool bHaveTable4 = int.Parse(retailCustomerCount.ToString()) > 0;
            if (bHaveTable4)
            {
                // Here the AUTOINCREMENT key is Id rather than FlowId, and it is copied as is, so
                // existing customer rows keep their ids.
                MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(@"
                    Create  TABLE MAIN.[Temp_12222250](
                        [Id] integer PRIMARY KEY AUTOINCREMENT NOT NULL
                        ,[SheetId] varchar(20) NOT NULL
                        ,[Consignee] varchar(60)
                        ,[ConMobile] varchar(60)
                        ,[ConAddr] varchar(80)
                        ,[Taker] varchar(60)
                        ,[TakerMobile] varchar(60)
                        ,[SendDate] varchar(60)
                        ,[TakeDate] varchar(60)
                        ,[ConMemo] varchar(200)
                        ,[TakeMemo] varchar(200)
   
                        );
                        Insert Into MAIN.[Temp_12222250] ([Id],[SheetId],[Consignee],[ConMobile],[ConAddr],[Taker],[TakerMobile],[SendDate],[TakeDate],[ConMemo],[TakeMemo]) 
                         Select [Id],[SheetId],[Consignee],[ConMobile],[ConAddr],[Taker],[TakerMobile],[SendDate],[TakeDate],[ConMemo],[TakeMemo] From MAIN.[RetailCustomer];
                        Drop Table MAIN.[RetailCustomer];
                        Alter Table MAIN.[Temp_12222250] Rename To [RetailCustomer];");
            }
            string sql5 = "Select count(1) From sqlite_master where tbl_name='VipCashFlow'";
            object vipCashFlowCount = MiraRen.SQLiteHelper.ExecuteScalar_Sale(sql5);
            bool bHaveTable5 = int.Parse(vipCashFlowCount.ToString()) > 0;
            if (bHaveTable5)
            {
                // AcqtualAmt is created and selected under that exact spelling, so the old table
                // must carry a column by that name for the copy to work. All 15 listed columns are
                // required.
                MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(@"
                    Create  TABLE MAIN.[Temp_321389270](
                        [FlowId] integer PRIMARY KEY AUTOINCREMENT NOT NULL
                        ,[VipId] char(20) NOT NULL
                        ,[AcqtualAmt] numeric(16) NOT NULL
                        ,[PayAmt] numeric(16)
                        ,[BalanceAmt] numeric(16)
                        ,[Type] char(1)
                        ,[OperId] char(20)
                        ,[OperDate] varchar(30)
                        ,[BranchId] char(20)
                        ,[Memo] char(100)
                        ,[TransFlag] char(1) DEFAULT 0
                        ,[RechargeSchemeId] varchar(20)
                        ,[ItemId] char(20)
                        ,[UseCounter] int
                        ,[PresentAmt] numeric(12,4)
   
                        );
                        Insert Into MAIN.[Temp_321389270] ([FlowId],[VipId],[AcqtualAmt],[PayAmt],[BalanceAmt],[Type],[OperId],[OperDate],[BranchId],[Memo],[TransFlag],[RechargeSchemeId],[ItemId],[UseCounter],[PresentAmt]) 
                         Select [FlowId],[VipId],[AcqtualAmt],[PayAmt],[BalanceAmt],[Type],[OperId],[OperDate],[BranchId],[Memo],[TransFlag],[RechargeSchemeId],[ItemId],[UseCounter],[PresentAmt] From MAIN.[VipCashFlow];
                        Drop Table MAIN.[VipCashFlow];
                        Alter Table MAIN.[Temp_321389270] Rename To [VipCashFlow];");
            }
            string sql6 = "Select count(1) From sqlite_master where tbl_name='ZFBRetailEntry'";
            object zfbRetailEntryCount = MiraRen.SQLiteHelper.ExecuteScalar_Sale(sql6);
            bool bHaveTable6 = int.Parse(zfbRetailEntryCount.ToString()) > 0;
            if (bHaveTable6)
            {
                // FundBills is declared VARCHAR with no length; SQLite gives it text affinity
                // either way, and the copied values keep the type they were stored with.
                MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(@"
                    Create  TABLE MAIN.[Temp_141536155](
                        [FlowId] integer PRIMARY KEY AUTOINCREMENT NOT NULL
                        ,[SheetId] VARCHAR(20)
                        ,[OfflineTradeNo] VARCHAR(32)
                        ,[OnlineTradeNo] VARCHAR(50)
                        ,[TradeNo] VARCHAR(30)
                        ,[BuyerLogonID] VARCHAR(100)
                        ,[PayTime] VARCHAR(50)
                        ,[FundBills] VARCHAR
                        ,[PayType] char(1)
                        ,[PayAmt] numeric(14,2)
                        ,[PayCompletedType] char(1)
   
                        );
                        Insert Into MAIN.[Temp_141536155] ([FlowId],[SheetId],[OfflineTradeNo],[OnlineTradeNo],[TradeNo],[BuyerLogonID],[PayTime],[FundBills],[PayType],[PayAmt],[PayCompletedType]) 
                         Select [FlowId],[SheetId],[OfflineTradeNo],[OnlineTradeNo],[TradeNo],[BuyerLogonID],[PayTime],[FundBills],[PayType],[PayAmt],[PayCompletedType] From MAIN.[ZFBRetailEntry];
                        Drop Table MAIN.[ZFBRetailEntry];
                        Alter Table MAIN.[Temp_141536155] Rename To [ZFBRetailEntry];");
            }
            // The column list below has no ReturnDeposit, the column that the VipRecharge step
            // elsewhere in this document adds by ALTER. Since only listed columns survive the
            // rebuild, that column is present after both steps only when the ALTER step runs after
            // this one.
            string sql7 = "Select count(1) From sqlite_master where tbl_name='VipRecharge'";
            object vipRechargeCount = MiraRen.SQLiteHelper.ExecuteScalar_Sale(sql7);
            bool bHaveTable7 = int.Parse(vipRechargeCount.ToString()) > 0;
            if (bHaveTable7)
            {
                // Id is a declared varchar primary key, not a rowid alias, so the copy fails if
                // the old table holds duplicate or null Ids.
                MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(@"
                    Create  TABLE MAIN.[Temp_418506747](
                        [Id] varchar(20) PRIMARY KEY NOT NULL
                        ,[Type] char(2) NOT NULL
                        ,[BranchId] varchar(2000) NOT NULL
                        ,[VipId] char(20) NOT NULL
                        ,[Amount] numeric(14,2) NOT NULL
                        ,[BusinessDate] smalldatetime NOT NULL
                        ,[OperId] char(8) NOT NULL
                        ,[OperDate] smalldatetime NOT NULL
                        ,[OperBranchId] char(20) NOT NULL
                        ,[Memo] varchar(100)
                        ,[TransFlag] varchar(1) DEFAULT 0
                        ,[RechargeSchemeId] char(16)
                        ,[PayAmt] numeric(14,2)
                        ,[PresentAmt] numeric(12,4)
   
                        );
                        Insert Into MAIN.[Temp_418506747] ([Id],[Type],[BranchId],[VipId],[Amount],[BusinessDate],[OperId],[OperDate],[OperBranchId],[Memo],[TransFlag],[RechargeSchemeId],[PayAmt],[PresentAmt]) 
                         Select [Id],[Type],[BranchId],[VipId],[Amount],[BusinessDate],[OperId],[OperDate],[OperBranchId],[Memo],[TransFlag],[RechargeSchemeId],[PayAmt],[PresentAmt] From MAIN.[VipRecharge];
                        Drop Table MAIN.[VipRecharge];
                        Alter Table MAIN.[Temp_418506747] Rename To [VipRecharge];");
            }
            string sql8 = "Select count(1) From sqlite_master where tbl_name='VipRechargeEntry'";
            object vipRechargeEntryCount = MiraRen.SQLiteHelper.ExecuteScalar_Sale(sql8);
            bool bHaveTable8 = int.Parse(vipRechargeEntryCount.ToString()) > 0;
            if (bHaveTable8)
            {
                // CardId is NOT NULL in the new definition, so an old row with a null CardId makes
                // the copy fail.
                MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(@"
                    Create  TABLE MAIN.[Temp_644546059](
                        [FlowId] integer PRIMARY KEY AUTOINCREMENT NOT NULL
                        ,[SheetId] varchar(20) NOT NULL
                        ,[Sequence] smallint NOT NULL
                        ,[PayWay] char(1) NOT NULL
                        ,[CardId] varchar(20) NOT NULL
                        ,[CoinId] char(3) NOT NULL
                        ,[ExchangeRate] numeric(6,4) NOT NULL
                        ,[PayAmt] numeric(14,2) NOT NULL
                        ,[Memo] varchar(100)
                        ,[SellWay] char(1)
   
                        );
                        Insert Into MAIN.[Temp_644546059] ([FlowId],[SheetId],[Sequence],[PayWay],[CardId],[CoinId],[ExchangeRate],[PayAmt],[Memo],[SellWay]) 
                         Select [FlowId],[SheetId],[Sequence],[PayWay],[CardId],[CoinId],[ExchangeRate],[PayAmt],[Memo],[SellWay] From MAIN.[VipRechargeEntry];
                        Drop Table MAIN.[VipRechargeEntry];
                        Alter Table MAIN.[Temp_644546059] Rename To [VipRechargeEntry];");
            }
        }
    }
}
