using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_22_3_20211016 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            #region 更新客户档案表和客户档案接口
            // sqlite_master holds one row per schema object. Filtering on tbl_name and
            // type='table' gives 1 when a table named Customer exists and 0 otherwise. An index or
            // trigger on Customer also has tbl_name='Customer', but the type filter excludes it,
            // so it cannot make the table look present.
            string str = "Select count(1) From sqlite_master where tbl_name='Customer' and type ='table'";
            // count(1) always returns exactly one row, so the scalar is always present; its text
            // is parsed to int and compared with 0. Example: with Customer already present the
            // count is 1, blnExist is true and the create below is skipped.
            bool blnExist = int.Parse(SQLiteHelper.ExecuteScalar_Base(str).ToString()) > 0;
            // The table is only created, never altered, so a Customer table that already exists
            // keeps whatever columns it has.
            if (!blnExist)
            {
                // SQLite keeps bracketed type names such as [char](20) and [varchar](60) only as
                // declared types. They get TEXT affinity and their lengths are not enforced, while
                // numeric(14,2) gets NUMERIC affinity. No primary key is declared, so nothing
                // stops two rows with the same Id. Inserts that omit them get Status '1',
                // LeagueFlag '0', SettleFlag '0' and AcceptMessageFlag '1'.
                SQLiteHelper.ExecuteNonQuery_Base(@"create table Customer
	                                            (
                                                [Id] [char](20) NOT NULL,[CustomerRegionId] [char](8) NOT NULL,[Status] [char](1) NOT NULL DEFAULT ('1'),
                                                [Name] [varchar](60) NOT NULL,[MnemonicCode] [varchar](10) NULL,[Addr][varchar](200) NOT NULL,
                                                [SalesMan] [char](8) NOT NULL,[Linkman] [varchar](18) NULL,[Tel] [varchar](18) NULL,
                                                [Fax] [varchar](18) NULL,[Zip] [char](10) NULL,[Mobile] [varchar](18) NULL,[Email] [varchar](30) NULL,
                                                [LeagueFlag] [char](1) NOT NULL DEFAULT ('0'),[SettleFlag] [char](1) NOT NULL  DEFAULT ('0'),
                                                [AcceptMessageFlag] [char](1) NOT NULL  DEFAULT ('1'),[SettleDays] [numeric](2, 0) NULL,
                                                [SettlePeriod] [numeric](3, 0) NULL DEFAULT ((0)),[CreditLine] [numeric](14, 2) NULL DEFAULT 0,
                                                [Bank] [varchar](40) NULL,[AccountNo] [varchar](40) NULL,[TaxNo] [varchar](40) NULL,
                                                [BusinessLicenseNo] [varchar](40) NULL,[CashBank] [varchar](40) NULL,[CashBankHolder] [varchar](16)  NULL,
                                                [CashBankAcctNo] [varchar](40)  NULL,[BranchId] [char](20)  NOT NULL,[OperId] [char](8) NOT NULL,
                                                [OperDate] varchar(30) NOT NULL,[ModifyOper] [char](8)  NULL,[ModifyDate] vachar(10) NULL,
                                                [Other1] [varchar](20) NULL,[Other2] [varchar](20) NULL,[Other3] [varchar](20) NULL,
                                                [Num1] numeric(14,2) NULL DEFAULT 0,[Num2] numeric(14,2) NULL  DEFAULT 0,[Num3] numeric(14, 2) NULL  DEFAULT 0,
                                                [Addr1] [varchar](40) NULL,[Tel1] [varchar](30)  NULL,[CustomerTradeId] [char](4)  NULL,[GradeId] [char] (16) NULL,
                                                [Memo] [varchar](8000)  NULL );");
            }

            // Looks for the registration row of the customer interface by its exact name and
            // funname pair. Both must match, so a row with funname CustomerEntity under a
            // different name is not counted and would not stop the insert below.
            str = "select count(1) from ts_t_transtype_info where name='客户档案信息' and funname='CustomerEntity'";
            // rst is the number of matching rows. With one row already registered it is 1 and
            // nothing is inserted, so reruns never add a second registration.
            int rst = int.Parse(SQLiteHelper.ExecuteScalar_Base(str).ToString());
            // The insert runs only when no matching row was counted.
            if (!String.IsNullOrEmpty(rst + "") && rst == 0)
            {
                // A new registration starts with laststatus 0, lastcount 0, empty lastdate and
                // lasttime, and maxFlowId '-1'. That -1 is the same value the later sections write
                // back for the entities whose tables they widen. Every value is a literal, so no
                // outside input reaches the SQL text.
                str = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('客户档案信息','CustomerEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(str);
            }
            #endregion

            #region 更新供应商档案表和供应商档案接口
            // Same sqlite_master test as for Customer, now for Supplier. str and blnExist are
            // reused from the customer section, so each check overwrites them before they are
            // read.
            str = "Select count(1) From sqlite_master where tbl_name='Supplier' and type ='table'";
            blnExist = int.Parse(SQLiteHelper.ExecuteScalar_Base(str).ToString()) > 0;
            if (!blnExist)
            {
                // Supplier also declares no primary key. Unlike Customer, Name is nullable while
                // MnemonicCode is NOT NULL. An insert must therefore supply Id, SupplierRegionId,
                // MnemonicCode, Addr, SalesMan, BranchId, OperId and OperDate. SellWay defaults to
                // 'A', Status to '1', and SettleFlag and DistributionFlag to '0'.
                SQLiteHelper.ExecuteNonQuery_Base(@"create table Supplier
	                                                (
		                                              [Id] [char](20) NOT NULL,
                                                        [SellWay] [char](1)  NOT NULL  DEFAULT ('A'),
                                                        [SupplierRegionId] [char](8) NOT NULL,
                                                        [Name] [varchar](60)  NULL,
                                                        [MnemonicCode] [varchar](10)  NOT NULL,
                                                        [Addr] [varchar](80)  NOT NULL,
                                                        [SalesMan] [char](8)  NOT NULL,
                                                        [PurchasePeriod] [numeric](2, 0) NULL,
                                                        [DeliverDays] [numeric](2, 0) NULL,
                                                        [Status] [char](1)  NOT NULL DEFAULT ('1'),
                                                        [Linkman] [varchar](18)  NULL,
                                                        [Tel] [varchar](18)  NULL,
                                                        [Fax] [varchar](18)  NULL,
                                                        [Zip] [char](10)  NULL,
                                                        [Mobile] [varchar](18)  NULL,
                                                        [Email] [varchar](30)  NULL,
                                                        [SettleFlag] [char](1)  NOT NULL  DEFAULT ('0'),
                                                        [SettleDays] [numeric](3, 0) NULL,
                                                        [SettleDay] [numeric](2, 0) NULL  DEFAULT 0,
                                                        [SettleBranchId] [char](20)  NULL,
                                                        [CreditLine] [numeric](14, 2) NULL  DEFAULT 0,
                                                        [Bank] [varchar](40)  NULL,
                                                        [AccountNo] [varchar](40)  NULL,
                                                        [TaxNo] [varchar](40)  NULL,
                                                        [BusinessLicenseNo] [varchar](40)  NULL,
                                                        [CashBank] [varchar](40)  NULL,
                                                        [CashBankHolder] [varchar](16)  NULL,
                                                        [CashBankAcctNo] [varchar](40)  NULL,
                                                        [BranchId] [char](20)  NOT NULL,
                                                        [OperId] [char](8)  NOT NULL,
                                                        [OperDate] varchar(30) NOT NULL,
                                                        [ModifyOper] [char](8)  NULL,
                                                        [ModifyDate] varchar(10) NULL,
                                                        [Other1] [varchar](20)  NULL,
                                                        [Other2] [varchar](20)  NULL,
                                                        [Other3] [varchar](20)  NULL,
                                                        [Num1] numeric(14, 2) NULL DEFAULT (0),
                                                        [Num2] numeric(14, 2) NULL DEFAULT (0),
                                                        [Num3] numeric(14, 2) NULL  DEFAULT (0),
                                                        [Addr1] [varchar](40)  NULL,
                                                        [Tel1] [varchar](30)  NULL,
                                                        [DistributionFlag] [char](1)  NOT NULL DEFAULT ('0'),
                                                        [PoolRate] [numeric](16, 4) NULL
	                                                ); ");
            }

            // Registration check for the supplier interface, keyed on the exact name and funname
            // pair just as for customers.
            str = "select count(1) from ts_t_transtype_info where name='供应商档案信息' and funname='SupplierEntity'";
            // rst is overwritten with the supplier count; the customer count is no longer needed
            // at this point.
            rst = int.Parse(SQLiteHelper.ExecuteScalar_Base(str).ToString());
            if (!String.IsNullOrEmpty(rst + "") && rst == 0)
            {
                // Starts the supplier interface with the same initial values as the customer one,
                // including maxFlowId '-1'.
                str = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('供应商档案信息','SupplierEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(str);
            }
            #endregion


            #region 创建一品多商表和同步接口-ItemSup
            // Existence test for ItemSup, the table that links items to suppliers. It works the
            // same way as the two tests above.
            str = "Select count(1) From sqlite_master where tbl_name='ItemSup' and type ='table'";
            blnExist = int.Parse(SQLiteHelper.ExecuteScalar_Base(str).ToString()) > 0;
            if (!blnExist)
            {
                // FlowId is the only declared primary key among the three tables created here.
                // Because it is declared numeric(16,0) rather than INTEGER, SQLite does not make
                // it an alias for the rowid. With NOT NULL and no default, every insert must give
                // an explicit FlowId. SupplierId char(20) matches the width of Supplier.Id, but no
                // REFERENCES clause is declared, so SQLite does not check that the supplier
                // exists. MasterFlag defaults to '0' and PurchasePrice to 0.
                SQLiteHelper.ExecuteNonQuery_Base(@"create table ItemSup
	                                                (
		                                               [FlowId]  numeric(16,0) PRIMARY KEY NOT NULL,
                                                        [ItemId] [char](20) NOT NULL,
                                                        [SupplierId] [char](20)  NOT NULL,
                                                        [MasterFlag] [char](1)  DEFAULT ('0'),
                                                        [PurchasePrice] [numeric](12, 4) NOT NULL DEFAULT 0,
                                                        [LastPurchasePrice] [numeric](12, 4) NULL,
                                                        [LastPurchaseDate] varchar(10) NULL
	                                                ); ");
            }

            // Registration check for the ItemSup interface by its name and funname pair.
            str = "select count(1) from ts_t_transtype_info where name='一品多商' and funname='ItemSupEntity'";
            rst = int.Parse(SQLiteHelper.ExecuteScalar_Base(str).ToString());
            if (!String.IsNullOrEmpty(rst + "") && rst == 0)
            {
                // Same initial registration values as the other two new interfaces, so all three
                // start from maxFlowId '-1'.
                str = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('一品多商','ItemSupEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(str);
            }
            #endregion

            #region 创建商品档案表和同步接口-Item
            str = "pragma table_info('Item');";
            // ds is read once, before any ALTER in this section runs, so it describes the columns
            // as they were at the start. That is enough because each column name appears only once
            // in the checks below.
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(str);
            // A missing Item table gives zero rows, and the whole section, including the maxflowid
            // reset, is skipped. This section never creates Item; it only widens it.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Rows is the non-generic DataRowCollection, so Cast<DataRow> is needed before the
                // LINQ Count. A table lists each column once, so the count is 0 or 1, and 0 means
                // the column must be added. The comparison is ordinal and case-sensitive while
                // SQLite column names are not, so the string here has to match the stored
                // spelling.
                var anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "ThirdPartyID");
                if (anyFlag == 0)
                {
                    // ADD COLUMN appends at the end of the column list, and existing rows read
                    // NULL for a nullable column added without a default.
                    str = " alter table Item add column ThirdPartyID [varchar] (30) NULL;  ";
                    // The ALTER goes through the data set helper; the DataSet it returns is not
                    // kept.
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                // anyFlag is reused for every column check in this section, and each assignment
                // replaces the previous result before it is tested.
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SellWay");
                if (anyFlag == 0)
                {
                    // SellWay is the only column added anywhere in this method as NOT NULL. SQLite
                    // allows ADD COLUMN ... NOT NULL only with a non-null default, so the default
                    // 'A' lets this run on a table that already has rows, and all of those rows
                    // then read 'A', the same default Supplier.SellWay has.
                    str = " alter table Item add column SellWay varchar(1) not null default 'A';  ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "ProductPlace");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column ProductPlace [varchar](100) NULL;;  ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                // SupplierId char(20) has the same width as Supplier.Id and ItemSup.SupplierId
                // above. It is nullable, so items without a supplier stay valid.
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SupplierId");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column SupplierId char(20)  NULL ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "CombineFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column CombineFlag char(1)  NULL ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                // numeric(12,4) gets NUMERIC affinity. A value such as 12.5 is stored as a REAL
                // and 12 as an INTEGER, and the declared scale of 4 is not applied on storage.
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SalesPrice");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column SalesPrice numeric(12,4) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DeliveryPrice");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column DeliveryPrice numeric(12,4) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PurchaseUnit");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column PurchaseUnit char(4) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PurchaseUnitFactor");
                if (anyFlag == 0)
                {
                    // Like the price columns, the factor keeps no declared precision in SQLite and
                    // holds whatever numeric value is written.
                    str = " alter table Item add column PurchaseUnitFactor numeric(12,4) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PurchaseTaxRate");
                if (anyFlag == 0)
                {
                    // numeric(5,4) is only a declared type. SQLite does not cap a stored rate at
                    // 9.9999 and does not round it to four decimals.
                    str = " alter table Item add column PurchaseTaxRate numeric(5,4) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SalesTaxRate");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column SalesTaxRate numeric(5,4) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "BranchPriceAdjustFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column BranchPriceAdjustFlag char(1) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "POSSwapDays");
                if (anyFlag == 0)
                {
                    // smallint contains INT, so the column gets INTEGER affinity and whole numbers
                    // are stored as integers of any size SQLite supports.
                    str = " alter table Item add column POSSwapDays smallint null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PoolRate");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column PoolRate numeric(12,4) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AssistantCommissionFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column AssistantCommissionFlag char(1) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AssistantCommissionRate");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column AssistantCommissionRate numeric(12,4) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AssistantCommissionAmt");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column AssistantCommissionAmt numeric(12,4) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                // OperId char(8) and OperDate varchar(30) are declared the same way as in the
                // Customer and Supplier tables created above.
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "OperId");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column OperId char(8) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "OperDate");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column OperDate VARCHAR(30) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "ModifyOper");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column ModifyOper char(8) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "ModifyDate");
                if (anyFlag == 0)
                {
                    // The date columns here are text, so their ordering and comparison follow the
                    // string format written by whatever fills them.
                    str = " alter table Item add column ModifyDate VARCHAR(30) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "LastPurchasePrice");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column LastPurchasePrice numeric(12,4) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "LastPurchaseDate");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column LastPurchaseDate varchar(30) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "ItemGrade");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column ItemGrade char(1) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Flag1");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column Flag1 char(1) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Flag2");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column Flag2 char(1) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Flag3");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column Flag3 char(1) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DisPreDays");
                if (anyFlag == 0)
                {
                    // DisPreDays is declared numeric(12,4), so fractional values are accepted.
                    str = " alter table Item add column DisPreDays numeric(12,4) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "ColourOptionId");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column ColourOptionId varchar(20) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SizeOptionId");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column SizeOptionId varchar(20) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DictionaryId");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column DictionaryId varchar(20) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DefaultRetailPriceRate");
                if (anyFlag == 0)
                {
                    str = " alter table Item add column DefaultRetailPriceRate numeric(12,4) null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "EVTATIXLimitStockQty");
                if (anyFlag == 0)
                {
                    // The column is matched and added exactly as spelled, so queries must use the
                    // same spelling.
                    str = " alter table Item add column EVTATIXLimitStockQty int null; ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                //变更商品档案修改日期
                str = "update ts_t_transtype_info set maxflowid=-1 where funname='ItemEntity'";
                // Runs whenever Item exists, even if every column was already present, so each run
                // sets maxflowid to -1 again on the ItemEntity row. If no ItemEntity row exists
                // the update changes nothing and raises no error.
                SQLiteHelper.ExecuteNonQuery_Base(str);
            }
            #endregion

            #region 创建商品分类档案和同步接口-ItemCls
            // Same snapshot-then-add pattern for ItemCls. ds is overwritten, so from here on it
            // describes ItemCls, not Item.
            str = "pragma table_info('ItemCls');";
            ds = SQLiteHelper.ExecuteDataSet_Base(str);
            // No rows means ItemCls does not exist; the four rate columns and the ItemClsEntity
            // reset are then skipped.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // ItemCls and ItemBrand receive the same four rate columns, SalesPriceRate,
                // RetailPriceRate, DeliveryPriceRate and VipPriceRate, with identical nullable
                // numeric(12,4) types.
                var anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SalesPriceRate");
                if (anyFlag == 0)
                {
                    str = " alter table ItemCls add column SalesPriceRate numeric(12,4) NULL;  ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "RetailPriceRate");
                if (anyFlag == 0)
                {
                    str = " alter table ItemCls add column RetailPriceRate  numeric(12,4) NULL;  ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DeliveryPriceRate");
                if (anyFlag == 0)
                {
                    str = " alter table ItemCls add column DeliveryPriceRate  numeric(12,4) NULL;  ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "VipPriceRate");
                if (anyFlag == 0)
                {
                    str = " alter table ItemCls add column VipPriceRate  numeric(12,4) NULL;  ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                //变更分类档案修改日期
                str = "update ts_t_transtype_info set maxflowid=-1 where funname='ItemClsEntity'";
                // Resets the ItemClsEntity registration to maxflowid -1 on every run in which
                // ItemCls exists, whether or not a column was added.
                SQLiteHelper.ExecuteNonQuery_Base(str);
            }
            #endregion

            #region 创建商品品牌档案和同步接口-ItemBrand
            // Snapshot of the ItemBrand columns, taken before any of the ALTERs below.
            str = "pragma table_info('ItemBrand');";
            ds = SQLiteHelper.ExecuteDataSet_Base(str);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The anyFlag declared here is scoped to this block, separate from the ones in the
                // earlier sections.
                var anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SalesPriceRate");
                if (anyFlag == 0)
                {
                    str = " alter table ItemBrand add column SalesPriceRate numeric(12,4) NULL;  ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "RetailPriceRate");
                if (anyFlag == 0)
                {
                    str = " alter table ItemBrand add column RetailPriceRate  numeric(12,4) NULL;  ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DeliveryPriceRate");
                if (anyFlag == 0)
                {
                    str = " alter table ItemBrand add column DeliveryPriceRate  numeric(12,4) NULL;  ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "VipPriceRate");
                if (anyFlag == 0)
                {
                    str = " alter table ItemBrand add column VipPriceRate  numeric(12,4) NULL;  ";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                //变更品牌档案修改日期
                str = "update ts_t_transtype_info set maxflowid=-1 where funname='ItemBrandEntity'";
                // Same unconditional reset as for items and classes, applied to the
                // ItemBrandEntity row.
                SQLiteHelper.ExecuteNonQuery_Base(str);
            }
            #endregion

            #region 创建分店档案表和分店档案接口 -- Branch
            // Snapshot of the Branch columns. The checks below compare against this list only, so
            // a column added by one ALTER in this block does not show up in later checks of the
            // same block.
            str = "pragma table_info('Branch');";
            ds = SQLiteHelper.ExecuteDataSet_Base(str);
            // A missing Branch table skips both the additions and the BranchEntity reset.
            if (ds.Tables[0].Rows.Count > 0)
            {
                var anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DeliveryPriceFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column DeliveryPriceFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DeliveryRisingRate");
                if (anyFlag == 0)
                {
                    // DeliveryRisingRate is added as nullable numeric(12,4), so existing branches
                    // read NULL here rather than 0.
                    str = " alter table Branch add column DeliveryRisingRate numeric(12,4) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DeliveryFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column DeliveryFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "ReplenishCycle");
                if (anyFlag == 0)
                {
                    // ReplenishCycle and DeliveryDays are smallint, so both get INTEGER affinity.
                    str = " alter table Branch add column ReplenishCycle smallint NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DeliveryDays");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column DeliveryDays smallint NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "LeagueId");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column LeagueId char(20) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "BranchClsId");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column BranchClsId char(15) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "BranchRegion");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column BranchRegion char(8) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "MnemonicCode");
                if (anyFlag == 0)
                {
                    // MnemonicCode on Branch is declared varchar(60), wider than the varchar(10)
                    // used in Customer and Supplier. SQLite enforces neither length.
                    str = " alter table Branch add column MnemonicCode varchar(60) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Linkman");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column Linkman varchar(16) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Fax");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column Fax varchar(18) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Zip");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column Zip varchar(10) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Email");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column Email varchar(40) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "OperatingArea");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column OperatingArea numeric(10,2) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DisplayFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column DisplayFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "InOutStockFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column InOutStockFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Relation");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column Relation varchar(100) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PaymentBank");
                if (anyFlag == 0)
                {
                    // A varchar with no length is accepted by SQLite and still gets TEXT affinity.
                    str = " alter table Branch add column PaymentBank varchar NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PaymentAccountNo");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column PaymentAccountNo varchar(100) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Other1");
                if (anyFlag == 0)
                {
                    // Branch.Other1 is varchar(100), while the Customer and Supplier Other1
                    // columns are varchar(20) and Vip.Other1 below is varchar(30). These are
                    // declared types only.
                    str = " alter table Branch add column Other1 varchar(100) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PosPrintTemplate");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column PosPrintTemplate varchar(16) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PriceType");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column PriceType char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "MacAdr");
                if (anyFlag == 0)
                {
                    // The large declared length has no effect on storage in SQLite.
                    str = " alter table Branch add column MacAdr varchar(8000) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AuthBelongOperId");
                if (anyFlag == 0)
                {
                    str = " alter table Branch add column AuthBelongOperId varchar(20) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AuthMemo");
                if (anyFlag == 0)
                {
                    // Branch.AuthMemo is declared varchar(200), while Operator.AuthMemo below is
                    // varchar(50). Each table is checked on its own, so the same name can be added
                    // to both.
                    str = " alter table Branch add column AuthMemo varchar(200) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "People");
                if (anyFlag == 0)
                {
                    // People is declared int, which gives INTEGER affinity.
                    str = " alter table Branch add column People int NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "IsAutoRecieved");
                if (anyFlag == 0)
                {
                    // The name is matched and added exactly as IsAutoRecieved, so queries must use
                    // that spelling.
                    str = " alter table Branch add column IsAutoRecieved char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                //变更分店档案修改日期
                str = "update ts_t_transtype_info set maxflowid=-1 where funname='BranchEntity'";
                // Resets the BranchEntity registration to maxflowid -1 every time Branch exists.
                SQLiteHelper.ExecuteNonQuery_Base(str);
            }
            #endregion

            #region 创建员工档案表和员工档案接口 -- Operator
            // Snapshot of the Operator columns, read once before this section's ALTERs.
            str = "pragma table_info('Operator');";
            ds = SQLiteHelper.ExecuteDataSet_Base(str);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Each Operator column below is nullable and added without a default, so existing
                // rows read NULL until they are written.
                var anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DepartmentId");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column DepartmentId char(10) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Caption");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column Caption char(10) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Tel");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column Tel varchar(20) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Addr");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column Addr varchar(30) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "OperatorFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column OperatorFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "GrantBranchGroup");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column GrantBranchGroup varchar(200) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "GrantBranch");
                if (anyFlag == 0)
                {
                    // GrantBranch is declared varchar(1000) and GrantBranchGroup varchar(200).
                    // Neither length is enforced, so longer lists are stored as written.
                    str = " alter table Operator add column GrantBranch varchar(1000) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "HideActualPriceFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column HideActualPriceFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "UseFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column UseFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Memo");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column Memo varchar(100) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "GrantSaleMans");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column GrantSaleMans varchar(1000) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "BrowserAllSaleMansFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column BrowserAllSaleMansFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AddType");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column AddType char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "CommissionRate");
                if (anyFlag == 0)
                {
                    // CommissionRate uses the same numeric(12,4) declaration as the rate columns
                    // added to Item.
                    str = " alter table Operator add column CommissionRate numeric(12,4) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AuthBelongBranchId");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column AuthBelongBranchId varchar(50) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AuthBelongBranchName");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column AuthBelongBranchName varchar(50) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AuthMemo");
                if (anyFlag == 0)
                {
                    // This is the Operator copy of AuthMemo; its check reads the Operator
                    // snapshot, so the Branch column of the same name does not affect it.
                    str = " alter table Operator add column AuthMemo varchar(50) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "GrantItemClsFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column GrantItemClsFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "GrantSupplierFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column GrantSupplierFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "IsFirstLoginFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column IsFirstLoginFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "LastModifyPwdDate");
                if (anyFlag == 0)
                {
                    // LastModifyPwdDate is text like the other date columns here, so its value is
                    // kept in whatever format it is written in.
                    str = " alter table Operator add column LastModifyPwdDate varchar(30) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SalesPriceLowerRate");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column SalesPriceLowerRate numeric(12,4) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SalesPriceLowerRateFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column SalesPriceLowerRateFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "RemindersFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column RemindersFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "HbPurchasePriceFlag");
                if (anyFlag == 0)
                {
                    // HbPurchasePriceFlag is declared varchar(1) where the other flags are
                    // char(1). Both get TEXT affinity in SQLite, so they behave the same.
                    str = " alter table Operator add column HbPurchasePriceFlag varchar(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PickerFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Operator add column PickerFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                //变更员工档案修改日期
                str = "update ts_t_transtype_info set maxflowid=-1 where funname='OperatorEntity'";
                // Resets the OperatorEntity registration to maxflowid -1 on every run in which
                // Operator exists.
                SQLiteHelper.ExecuteNonQuery_Base(str);
            }
            #endregion

            #region 创建门店商品档案表和门店商品档案接口-ItemBranchEntity
            // Snapshot of the ItemBranch columns before its five possible additions.
            str = "pragma table_info('ItemBranch');";
            ds = SQLiteHelper.ExecuteDataSet_Base(str);
            // When ItemBranch is missing, nothing in this section runs and the ItemBranchEntity
            // row keeps its current maxflowid.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // PurchasePrice, SalesPrice and DeliveryPrice are added here with the same
                // numeric(12,4) type they have on Item.
                var anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PurchasePrice");
                if (anyFlag == 0)
                {
                    str = " alter table ItemBranch add column PurchasePrice numeric(12,4) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SalesPrice");
                if (anyFlag == 0)
                {
                    str = " alter table ItemBranch add column SalesPrice numeric(12,4) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DeliveryPrice");
                if (anyFlag == 0)
                {
                    str = " alter table ItemBranch add column DeliveryPrice numeric(12,4)  NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "ItemStatus");
                if (anyFlag == 0)
                {
                    str = " alter table ItemBranch add column ItemStatus char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "MinRetailPrice");
                if (anyFlag == 0)
                {
                    // MinRetailPrice is nullable, so existing rows read NULL here rather than 0.
                    str = " alter table ItemBranch add column MinRetailPrice numeric(12,4)  NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                //变更门店商品档案修改日期
                str = "update ts_t_transtype_info set maxflowid=-1 where funname='ItemBranchEntity'";
                // Resets the ItemBranchEntity registration on every run in which ItemBranch
                // exists.
                SQLiteHelper.ExecuteNonQuery_Base(str);
            }
            #endregion

            #region 创建商品档案多条码表和同步接口-ItemBarcodeUnit
            // Snapshot of the ItemBarcodeUnit columns, used by the three checks below.
            str = "pragma table_info('ItemBarcodeUnit');";
            ds = SQLiteHelper.ExecuteDataSet_Base(str);
            if (ds.Tables[0].Rows.Count > 0)
            {
                var anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PurchaseFlag");
                if (anyFlag == 0)
                {
                    str = " alter table ItemBarcodeUnit add column PurchaseFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "DistributeFlag");
                if (anyFlag == 0)
                {
                    str = " alter table ItemBarcodeUnit add column DistributeFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "LastPurchasePrice");
                if (anyFlag == 0)
                {
                    // LastPurchasePrice has the same numeric(12,4) declaration as the Item column
                    // of the same name.
                    str = " alter table ItemBarcodeUnit add column LastPurchasePrice numeric(12,4) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                //变更商品档案多条码单位修改日期
                str = "update ts_t_transtype_info set maxflowid=-1 where funname='ItemBarcodeUnitEntity'";
                // Resets the ItemBarcodeUnitEntity registration to maxflowid -1 whenever
                // ItemBarcodeUnit exists.
                SQLiteHelper.ExecuteNonQuery_Base(str);
            }
            #endregion

            #region 创建会员表和会员档案接口VipEntity
            // Snapshot of the Vip columns. This section has the longest run of checks, and all of
            // them read this single snapshot.
            str = "pragma table_info('Vip');";
            ds = SQLiteHelper.ExecuteDataSet_Base(str);
            // A missing Vip table skips every addition and the VipEntity reset; the table is never
            // created here.
            if (ds.Tables[0].Rows.Count > 0)
            {
                var anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "OriginalId");
                if (anyFlag == 0)
                {
                    // OriginalId uses the same char(20) declaration as the Id columns of the
                    // tables created above.
                    str = " alter table Vip add column OriginalId char(20) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "MakeDate");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column MakeDate varchar(30) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "RegistDate");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column RegistDate varchar(30) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Height");
                if (anyFlag == 0)
                {
                    // Height and Weight are declared char(6), so they get TEXT affinity and
                    // numbers written to them are kept as text.
                    str = " alter table Vip add column Height char(6) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Grade");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column Grade char(2) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Weight");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column Weight char(6) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Tel");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column Tel varchar(16) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Zip");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column Zip char(10) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "QQ");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column QQ varchar(30) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "WorkUnit");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column WorkUnit varchar(40) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "VipRegionId");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column VipRegionId char(8) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Dues");
                if (anyFlag == 0)
                {
                    // Dues and RechargingAmt use numeric(14,2), the same declaration as CreditLine
                    // in Customer and Supplier.
                    str = " alter table Vip add column Dues numeric(14,2) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "TotalConsTimes");
                if (anyFlag == 0)
                {
                    // numeric(6,0) gets NUMERIC affinity, so whole counts are stored as integers
                    // and a count above six digits is still accepted.
                    str = " alter table Vip add column TotalConsTimes numeric(6,0) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "RechargingAmt");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column RechargingAmt numeric(14,2) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AncillaryId1");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column AncillaryId1 varchar(30) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AncillaryId2");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column AncillaryId2 varchar(30) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Other1");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column Other1 varchar(30) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Other2");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column Other2 varchar(30) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Num1");
                if (anyFlag == 0)
                {
                    // Vip.Num1 to Num3 are declared numeric(12,4), while Customer and Supplier use
                    // numeric(14,2) for the same names.
                    str = " alter table Vip add column Num1 numeric(12,4) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Num2");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column Num2 numeric(12,4) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "Num3");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column Num3 numeric(12,4) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "LastConsumeDate");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column LastConsumeDate varchar(30)  NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "OperId");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column OperId char(8)  NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "OperDate");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column OperDate varchar(30)  NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AcceptMessageFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column AcceptMessageFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "LoginAccount");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column LoginAccount varchar(60) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "LoginPassword");
                if (anyFlag == 0)
                {
                    // Added as a plain nullable text column, the same way as the other Vip
                    // columns.
                    str = " alter table Vip add column LoginPassword varchar(100) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "VipOnlinePayFlag");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column VipOnlinePayFlag char(1) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SettlePeriod");
                if (anyFlag == 0)
                {
                    // SettlePeriod is declared int here, while the Customer SettlePeriod created
                    // above is numeric(3,0) with default 0.
                    str = " alter table Vip add column SettlePeriod int NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }

                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SmallChange");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column SmallChange varchar(50) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "WeddingDate");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column WeddingDate varchar(30)  NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "BabyBirthday");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column BabyBirthday varchar(30)  NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "RemindDate");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column RemindDate varchar(30)  NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "SalesMan");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column SalesMan char(8) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "FaceId");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column FaceId varchar(40) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "OpenId");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column OpenId varchar(50) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PaidTotalRebateAmt");
                if (anyFlag == 0)
                {
                    // PaidTotalRebateAmt is nullable with no default, so existing members read
                    // NULL rather than 0 after the upgrade.
                    str = " alter table Vip add column PaidTotalRebateAmt numeric(12,4) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "LunarBirthday");
                if (anyFlag == 0)
                {
                    str = " alter table Vip add column LunarBirthday varchar(30)  NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                anyFlag = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "AssistantId");
                if (anyFlag == 0)
                {
                    // AssistantId is the last column this method adds; after it, only the
                    // VipEntity reset remains.
                    str = " alter table Vip add column AssistantId char(8) NULL;";
                    SQLiteHelper.ExecuteDataSet_Base(str);
                }
                //变更会员档案修改日期
                str = "update ts_t_transtype_info set maxflowid=-1 where funname='VipEntity'";
                // The final statement of the upgrade. Like every other reset, it runs whenever its
                // table exists, so repeated calls leave the VipEntity row at maxflowid -1.
                SQLiteHelper.ExecuteNonQuery_Base(str);
            }
            #endregion
        }
    }
}
