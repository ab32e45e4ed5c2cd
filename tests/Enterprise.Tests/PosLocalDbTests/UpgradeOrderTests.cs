/*
 * Runs the POS local-database upgrade inside the separate app domain that PosLocalDb.Run sets up.
 * Each body creates the database, calls UpgradePosRunner.Run, and returns its findings through
 * PosLocalDb.Result. The stored version decides which steps run: UpgradePosVersion sets it back,
 * and the next Run applies only the steps after it. The PosLocalDb collection disables parallel
 * runs, because every body uses the same database file names.
 */
using BelleLin;
using BelleLinExample;
using DorraVik;
using Xunit;

namespace Enterprise.Tests.PosLocalDbTests
{
    [Collection("PosLocalDb")]
    public class UpgradeOrderTests
    {
        [Fact]
        public void Run_TakesStepsInVersionOrderAndSkipsAppliedOnes()
        {
            // found holds, in order: every step of the first run, the steps after going back to
            // V10.38.1, the steps of a third run, and the version finally stored.
            object[] found = PosLocalDb.Run(UpgradeTwice);
            string[] run = (string[])found[0];

            // Dated steps first, then the numbered ones in numeric order.
            Assert.Equal("V10.2016.03.29.01", run[0]);
            // Dated versions such as V10.2019 come before V10.1.1, even though 2019 is the larger
            // number.
            Assert.True(System.Array.IndexOf(run, "V10.2019.03.31.02") < System.Array.IndexOf(run, "V10.1.1.20190404"));
            // The numbered steps sort by number and not by text: 2 comes before 11.
            Assert.True(System.Array.IndexOf(run, "V10.2.2.20190515") < System.Array.IndexOf(run, "V10.11.1.20200109"));
            Assert.Equal("V10.38.2.20221024", run[run.Length - 1]);
            // With V10.38.1 stored only the last version runs again; then nothing is left.
            Assert.Equal(new[] { "V10.38.2.20221024" }, (string[])found[1]);
            Assert.Empty((string[])found[2]);
            // The stored System_Version_SQL setting ends at the last step that ran.
            Assert.Equal("V10.38.2.20221024", found[3]);
        }

        /// <summary>
        /// Items that exist before V10.2018.02.27.01 get DisplayObsoleteFlag '1'; a rerun from
        /// V10.2016.10.31.01 keeps RetailEntry's later columns and their values.
        /// </summary>
        [Fact]
        public void Run_FlagsExistingItemsAndKeepsRetailEntryOnASecondRun()
        {
            // found holds the item's DisplayObsoleteFlag after the first run, then RetailEntry's
            // AllPromotionSheet and Barcode after the rerun.
            object[] found = PosLocalDb.Run(UpgradeOldDatabaseTwice);

            Assert.Equal("1", found[0]);
            Assert.Equal("P001;P002", found[1]);
            Assert.Equal("6900000000011", found[2]);
        }

        /// <summary>
        /// RetailEntry starts in an older shape with no Barcode or AllPromotionSheet column. The
        /// insert after the first run only works if the upgrade has added them.
        /// </summary>
        private static void UpgradeOldDatabaseTwice()
        {
            LocalDatabase.Create();
            LocalDatabase.AddRow("insert into Item(Id,Name) values('10001','Water')");
            PosDb.Sale(@"create table RetailEntry([FlowId] integer PRIMARY KEY AUTOINCREMENT NOT NULL,[SheetId] varchar(20) NOT NULL,
                [Sequence] smallint NOT NULL,[ItemId] char(20) NOT NULL,[ActualQty] numeric(12,3) NOT NULL,[OriginalPrice] numeric(12,4) NOT NULL,
                [ActualPrice] numeric(12,4) NOT NULL,[SubAmt] numeric(14,2) NOT NULL,[AssistantId] char(8),[CommissionAmt] numeric(14,2),
                [PromotionFlag] char(1) NOT NULL,[PromotionSheet] varchar(84),[TaxRate] numeric(5,4),[Memo] varchar(20),
                [InvoiceFlag] char(1) NOT NULL DEFAULT '0',[CommisionOper] varchar(20),[PickUpType] char(1) DEFAULT '0',[ParentId] varchar(30),
                [Deliverybranchid] varchar(20))");
            // The first run starts from a new database. The flag is read here, before any rerun.
            UpgradePosRunner.Run();
            string flag = PosDb.Base("select DisplayObsoleteFlag from Item where Id='10001'").ToString();
            PosDb.Sale(@"insert into RetailEntry(SheetId,Sequence,ItemId,ActualQty,OriginalPrice,ActualPrice,SubAmt,PromotionFlag,Barcode,AllPromotionSheet)
                values('S001',1,'10001',1,2,2,2,'1','6900000000011','P001;P002')");
            // Going back to V10.2016.10.31.01 makes the later steps run again over a table that
            // now holds a row, and that row's values must survive.
            UpgradeHelperBase.UpgradePosVersion("V10.2016.10.31.01");
            UpgradePosRunner.Run();
            PosLocalDb.Result(flag, PosDb.Sale("select AllPromotionSheet from RetailEntry where SheetId='S001'").ToString(),
                PosDb.Sale("select Barcode from RetailEntry where SheetId='S001'").ToString());
        }

        /// <summary>
        /// All three runs and the version read happen inside the separate domain. Only the arrays
        /// and the string come back, because the domain is unloaded afterwards.
        /// </summary>
        private static void UpgradeTwice()
        {
            LocalDatabase.Create();
            string[] all = UpgradePosRunner.Run().ToArray();
            // Storing V10.38.1.20221017 leaves only the steps after it for the next Run.
            UpgradeHelperBase.UpgradePosVersion("V10.38.1.20221017");
            string[] rest = UpgradePosRunner.Run().ToArray();
            PosLocalDb.Result(all, rest, UpgradePosRunner.Run().ToArray(), new SysSettingBLL().Load("System_Version_SQL").Value);
        }
    }
}
