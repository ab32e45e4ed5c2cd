/*
 * Builds new SQLite base and sale databases for the example and fills the base one with
 * back-office style rows. Create must come first: it makes the connection strings through the
 * inherited SQLiteHelper members, deletes any earlier files and creates the starting tables. Every
 * Add method then writes into the base database through ExecuteNonQuery_Base. AddItem writes
 * columns that the Item table made here lacks, so it works only after the upgrade steps have added
 * them, which is why Program calls it after UpgradePosRunner.Run.
 */
using System.Data.SQLite;
using System.IO;
using MiraRen;

namespace BelleLinExample
{
    /// <summary>
    /// Makes new, empty POS databases with the tables the POS ships before any upgrade step (the
    /// shipped database file is not in the repository): the rows of these tables come down from the
    /// back office, the upgrade steps add the rest.
    /// </summary>
    public class LocalDatabase : SQLiteHelper
    {
        /// <summary>
        /// Both paths come straight from the inherited SQLiteHelper fields, and Program prints them
        /// after Create.
        /// </summary>
        public static string BasePath { get { return DataPath_Base; } }
        public static string SalePath { get { return DataPath_Sale; } }

        /// <summary>
        /// Each call starts over: the earlier database files are removed, so every row from a
        /// previous run is lost, including any stored upgrade version.
        /// </summary>
        public static void Create()
        {
            CreateConnectionString_Base();
            CreateConnectionString_Sale();
            // File.Delete raises no error when the file does not exist. Removing the files keeps
            // the plain create table statements below from failing on tables left by an earlier
            // run.
            File.Delete(DataPath_Base);
            File.Delete(DataPath_Sale);
            // SysSetting is the only table that gets a row, and no System_Version_SQL row is
            // written. If the version the runner reads back is null or empty, VersionKey gives it
            // an empty key that sorts before every step, so all steps run.
            ExecuteNonQuery_Base(@"
                create table SysSetting(Id varchar(50) primary key, Name varchar(50), Value varchar(500), ModifiableFlag char(1), Description varchar(200));
                insert into SysSetting values('Retail_MoneyBox_Port','钱箱端口','NONE','1','');
                create table ts_t_transtype_info(name varchar(50), funname varchar(100), laststatus varchar(10), lastcount int, lastdate varchar(20), lasttime varchar(20), maxFlowId numeric(18,0));
                create table DictTable(DictType varchar(50), OptionId varchar(20), OptionName varchar(50));
                create table Branch(Id char(20) primary key, Name varchar(50), ParentId char(20), POSFlag char(1), SystemId varchar(20),
                    UseFlag char(1), DefaultPOSStorage varchar(20), Property char(1), ReceiptPrintFlag char(1), SavingCardFlag char(1),
                    DeliveryBranchId char(20), Other2 varchar(50), managescope varchar(20));
                create table SysHotKeyConfig(FuncId int, FuncName varchar(50), KeyCode int, KeyName varchar(50), FuncDesc varchar(100));
                create table Payment(Id char(2) primary key, Name varchar(50), IsshowNo char(1), keyName varchar(20), PosFlag char(1), Flag char(1), Memo varchar(100), OrderNum int);
                create table PromotionEntry(SheetId varchar(30), ItemId char(20));
                create table SysMacAddr(MacAddr varchar(200), ApproveFlag char(1));
                create table unit(Id varchar(20) primary key, Name varchar(20));
                create table ItemCls(Id varchar(20) primary key, Name varchar(50), ParentId varchar(20));
                create table ItemBrand(Id varchar(20) primary key, Name varchar(50));
                create table Item(Id char(20) primary key, Name varchar(100), Barcode varchar(30), SubName varchar(100), ItemBrandId varchar(20),
                    ItemClsId varchar(20), ParentId char(20) default '', RetailSetPriceFlag char(1), POSBargainingFlag char(1), ItemStatus char(1),
                    POSDiscountFlag char(1), POSPresentFlag char(1), PickUpType char(1), POSSwapFlag char(1), ValuationFlag char(1),
                    MnemonicCode varchar(50), UnitId varchar(20), StockFlag char(1), RetailPrice numeric(14,4), MinRetailPrice numeric(14,4),
                    VipPrice numeric(14,4), ServesItemFlag char(1), IntegralFlag char(1), IntegralScore numeric(14,4), Size varchar(50), ShelfLife int);
                create table ItemBranch(FlowId int, BranchId char(20), ItemId char(20), RetailPrice numeric(14,4), VipPrice numeric(14,4),
                    VipPrice2 numeric(14,4), VipPrice3 numeric(14,4), VipPrice4 numeric(14,4), VipPrice5 numeric(14,4));
                create table VipCls(Id varchar(20) primary key, Name varchar(50), VipClsCardFlag char(1), SavingFlag char(1), Discount numeric(6,4));
                create table Vip(Id varchar(30) primary key, VipClsId varchar(20), CardFlag char(1), Status char(1), BeginDate datetime, Enddate datetime,
                    BranchId char(20), Name varchar(50), Mobile varchar(20), TotalConsAmt numeric(14,4), Totalintegral numeric(14,4), Integral numeric(14,4),
                    Sex char(1), Balance numeric(14,4), EncryptBalance varchar(100), Password varchar(100), Sn varchar(50), TradeId varchar(50),
                    Addr varchar(200), Deposit numeric(14,4), IntroduceCard varchar(30), Birthday varchar(20), Memo varchar(200),
                    TradeId2 varchar(50), TradeId3 varchar(50), CreditAmt numeric(14,4), ValidCreditAmt numeric(14,4), SendDate datetime);");
            // The sale database starts with only the settings and hot-key tables and receives no
            // rows here.
            ExecuteNonQuery_Sale(@"
                create table SysSetting(Id varchar(50) primary key, Name varchar(50), Value varchar(500), ModifiableFlag char(1), Description varchar(200));
                create table SysHotKeyConfig(FuncId int, FuncName varchar(50), KeyCode int, KeyName varchar(50), FuncDesc varchar(100));");
        }

        /// <summary>
        /// Rows that come down from the back office: a branch (Property: its kind), and a unit, a
        /// class and a brand.
        /// </summary>
        public static void AddBranch(string branchId, string property)
        {
            // ParentId is empty, and POSFlag and UseFlag are '1'. The name is a fixed prefix
            // followed by the id, so branch 0001 gets that prefix plus 0001. Calling this twice
            // with the same id violates the Branch primary key.
            ExecuteNonQuery_Base("insert into Branch(Id,Name,ParentId,POSFlag,UseFlag,Property) values(@Id,@Name,'','1','1',@Property)",
                new SQLiteParameter("@Id", branchId), new SQLiteParameter("@Name", "门店" + branchId), new SQLiteParameter("@Property", property));
        }

        public static void AddDictionaries()
        {
            // Each table gets the single id '01', which AddItem writes as the unit, class and
            // brand of every item. A second call violates their primary keys.
            ExecuteNonQuery_Base("insert into unit(Id,Name) values('01','个'); insert into ItemCls(Id,Name) values('01','食品'); insert into ItemBrand(Id,Name) values('01','自有');");
        }

        /// <summary>
        /// Other back-office rows (used by the tests).
        /// </summary>
        public static void AddRow(string sql, params SQLiteParameter[] parameters)
        {
            // The statement and its parameters pass unchanged to the base database, so the caller
            // supplies the table and column names.
            ExecuteNonQuery_Base(sql, parameters);
        }

        public static void AddVipCls(string id, string name)
        {
            // New classes get VipClsCardFlag '0', SavingFlag '1' and a Discount of 1.
            ExecuteNonQuery_Base("insert into VipCls(Id,Name,VipClsCardFlag,SavingFlag,Discount) values(@Id,@Name,'0','1',1)",
                new SQLiteParameter("@Id", id), new SQLiteParameter("@Name", name));
        }

        /// <summary>
        /// An item row as the back office sends it.
        /// </summary>
        public static void AddItem(string id, string name, string barcode, double retailPrice, string bulkItemFlag)
        {
            // One price fills both RetailPrice and VipPrice, so an item at 5.5 starts with a VIP
            // price of 5.5. Brand, class and all three unit columns are '01' from AddDictionaries.
            // DeliveryUnit, SalesUnit and BulkItemFlag are not in the Item table that Create
            // makes, so this insert needs the upgrade steps to have run first.
            ExecuteNonQuery_Base(@"insert into Item(Id,Name,Barcode,ItemBrandId,ItemClsId,ParentId,ItemStatus,UnitId,DeliveryUnit,SalesUnit,RetailPrice,VipPrice,BulkItemFlag)
                                   values(@Id,@Name,@Barcode,'01','01','','0','01','01','01',@RetailPrice,@RetailPrice,@BulkItemFlag)",
                new SQLiteParameter("@Id", id), new SQLiteParameter("@Name", name), new SQLiteParameter("@Barcode", barcode),
                new SQLiteParameter("@RetailPrice", retailPrice), new SQLiteParameter("@BulkItemFlag", bulkItemFlag));
        }
    }
}
