/*
 * Each fact runs its body through PosLocalDb.Run, which executes the static method in a fresh app
 * domain configured to point at the test databases. The body builds its database in a fixed order:
 * LocalDatabase.Create, then UpgradePosRunner.Run, then any extra tables or rows, and only then
 * the business call. It passes what it found back through PosLocalDb.Result, and the fact compares
 * that array. Theory arguments travel through Run's params and are read back with PosLocalDb.Arg.
 * The PosLocalDb collection turns off parallel runs, so these tests never share the database files
 * or the config file at the same time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelleLin;
using BelleLinExample;
using DorraVik;
using JalnoVo;
using MiraRen;
using Xunit;

namespace Enterprise.Tests.PosLocalDbTests
{
    /// <summary>
    /// The MiraRen DAOs (028) on the local POS databases: the tables that ship in the database file
    /// (not in the repository) are made here with the columns the DAOs use.
    /// </summary>
    [Collection("PosLocalDb")]
    public class MiraRenTests
    {
        /// <summary>
        /// RetailDao.InsertRetail: a sale paid by member card writes one VipCashFlow row per flow.
        /// </summary>
        [Fact]
        public void SaleWithMemberPaymentsSavesEveryCashFlow()
        {
            // The array holds InsertRetail's bool first, then one "VipId PayAmt RechargeSchemeId"
            // string for each VipCashFlow row.
            object[] found = PosLocalDb.Run(SaleWithMemberPayments);

            // Both flows must be present, and the test expects each row's third column to carry
            // the sale id R1.
            Assert.Equal(new object[] { true, "V0001 12.5 R1", "V0001 7.5 R1" }, found);
        }

        /// <summary>
        /// This runs inside the other app domain, so any static state the DAOs set there is dropped
        /// when Run unloads it.
        /// </summary>
        private static void SaleWithMemberPayments()
        {
            LocalDatabase.Create();
            UpgradePosRunner.Run();
            PosDb.SaleRun(@"create table Retail(Id,Type,BranchId,SellWay,VoucherId,Amount,SheetIntegralAmt,EarnedReward,CrmReceiptNo,TicketChangedFlag,ShiftId,BusinessDate,
                              VipId,OperId,OperDate,OperBranchId,Memo,IntegralFlow,SheetFlag,UniquenessStr,DutyTime,SheetSource,UnitDiscountAmt,YSshippingType,
                              Memo2,Memo3,Memo4,Memo5,BusinessOrderNo,EvtatixOrderCipher,PosId);
                          create table RetailEntry(SheetId,Sequence,ItemId,Barcode,ActualQty,OriginalPrice,ActualPrice,SubAmt,AssistantId,CommissionAmt,PromotionFlag,
                              PromotionSheet,TaxRate,Memo,commisionOper,InvoiceFlag,PickUpType,ParentId,UnitFactor,AllPromotionSheet,ActualWeight,FreshNeedWeighing,
                              ItemIntegral,UnitDiscountAmt,YsCashGiftNo,YsDiscountAmt,GiftDiscountNo,ComboFlag,ComboItemId,ComboItemSequence);
                          create table VipCashFlow(FlowId integer primary key,VipId,AcqtualAmt,PayAmt,BalanceAmt,Type,OperId,OperDate,BranchId,Memo,RechargeSchemeId,ItemId,UseCounter);");
            // The single entry is 1 × 20 = 20, which matches Amount and the two flows together:
            // 12.5 + 7.5.
            Retail retail = new Retail { Id = "R1", BranchId = "0001", VipId = "V0001", Amount = 20,
                RetailEntryList = new List<RetailEntry> { new RetailEntry { Sequence = 1, ItemId = "10001", BarCode = "6900000000011", ActualQty = 1, ActualPrice = 20, SubAmt = 20 } } };
            // The two flows are alike apart from PayAmt, so a save that wrote only one flow would
            // leave just one row where two are expected.
            List<VipCashFlow> flows = new List<VipCashFlow>
            {
                new VipCashFlow { VipId = "V0001", PayAmt = 12.5, Type = "1", OperId = "1001", BranchId = "0001" },
                new VipCashFlow { VipId = "V0001", PayAmt = 7.5, Type = "1", OperId = "1001", BranchId = "0001" },
            };
            bool saved = new RetailBLL().InsertRetail(retail, flows);
            List<object> found = new List<object> { saved };
            // Ordering by FlowId yields 12.5 before 7.5, the order in which the flows were listed.
            foreach (DataRow row in PosDb.SaleRows("select VipId, PayAmt, RechargeSchemeId from VipCashFlow order by FlowId").Rows)
            {
                found.Add(row[0] + " " + row[1] + " " + row[2]);
            }
            PosLocalDb.Result(found.ToArray());
        }

        /// <summary>
        /// ItemDAO.SelectItem with an item id and a name: the name widens the id match only, so a
        /// deleted item of that name stays out.
        /// </summary>
        [Fact]
        public void ItemSearchByIdAndNameLeavesOutDeletedItems()
        {
            // Only 10001 is expected, although the name passed also matches item 10002.
            Assert.Equal(new object[] { "10001" }, PosLocalDb.Run(ItemSearchByIdAndName));
        }

        private static void ItemSearchByIdAndName()
        {
            LocalDatabase.Create();
            UpgradePosRunner.Run();
            LocalDatabase.AddBranch("0001", "1");
            LocalDatabase.AddDictionaries();
            LocalDatabase.AddItem("10001", "矿泉水", "6900000000011", 2.0, "0");
            LocalDatabase.AddItem("10002", "面包", "6900000000028", 5.5, "0");
            // ItemStatus '2' is the state the test treats as deleted. Without this update, the
            // name "面包" would also return 10002.
            LocalDatabase.AddRow("update Item set ItemStatus='2' where Id='10002'");
            // The name goes in as the last argument, next to id 10001.
            List<Item> items = new ItemBLL().SelectItem("0001", "10001", "", false, false, false, "面包");
            // Each id is cast to object so the array compares element by element with the object
            // array the fact expects.
            PosLocalDb.Result(items.Select(i => (object)i.Id).ToArray());
        }

        /// <summary>
        /// ItemDAO.SelectItem in a branch with a management scope: an item whose ParentId is NULL
        /// is looked up by its own id in the scope, as one whose ParentId is empty.
        /// </summary>
        [Fact]
        public void ItemSearchInManagedScopeFindsItemWithoutParent()
        {
            Assert.Equal(new object[] { "10001" }, PosLocalDb.Run(ItemSearchInManagedScope));
        }

        private static void ItemSearchInManagedScope()
        {
            LocalDatabase.Create();
            UpgradePosRunner.Run();
            LocalDatabase.AddBranch("0001", "1");
            LocalDatabase.AddDictionaries();
            LocalDatabase.AddItem("10001", "矿泉水", "6900000000011", 2.0, "0");
            // Branch 0001 is placed in scope S1 and the scope lists item 10001. The item's
            // ParentId is set to NULL, which is the case under test.
            LocalDatabase.AddRow(@"update Branch set managescope='S1' where Id='0001';
                                   update Item set ParentId=null where Id='10001';
                                   create table BranchManageScopeEntry(ScopeId varchar(20), ItemId char(20));
                                   insert into BranchManageScopeEntry values('S1','10001');");
            // This overload takes only the branch and the item id.
            List<Item> items = new ItemBLL().SelectItem("0001", "10001");
            PosLocalDb.Result(items.Select(i => (object)i.Id).ToArray());
        }

        /// <summary>
        /// RetailBLL.GetLastDutyTime on a new store, whose Retail table is still empty: today.
        /// </summary>
        [Fact]
        public void LastDutyTimeOfNewStoreIsToday()
        {
            // The expected value is the current date in yyyy-MM-dd form, taken outside the other
            // app domain.
            Assert.Equal(new object[] { DateTime.Now.ToString("yyyy-MM-dd") }, PosLocalDb.Run(LastDutyTimeOfNewStore));
        }

        private static void LastDutyTimeOfNewStore()
        {
            LocalDatabase.Create();
            UpgradePosRunner.Run();
            // The table has only the three columns the method reads, and no rows.
            PosDb.SaleRun("create table Retail(Id varchar(20), OperDate datetime, DutyTime varchar(10))");
            PosLocalDb.Result(new RetailBLL().GetLastDutyTime());
        }

        /// <summary>
        /// VipDao.InsertVip keeps the member's consumption and integral values.
        /// </summary>
        [Fact]
        public void NewMemberKeepsConsumptionAndIntegral()
        {
            // The expected values are doubles, and object-array equality also compares types, so
            // Load must return double values for all three.
            Assert.Equal(new object[] { 320.5, 88.0, 40.0 }, PosLocalDb.Run(NewMember));
        }

        private static void NewMember()
        {
            LocalDatabase.Create();
            UpgradePosRunner.Run();
            // The member below refers to class 01, so that class is added first.
            LocalDatabase.AddVipCls("01", "普通卡");
            VipBLL vipBll = new VipBLL();
            vipBll.InsertVip(new Vip { Id = "V0001", VipClsId = "01", CardFlag = "0", Status = "2", VipName = "张三", BranchId = "0001", Password = "",
                TotalConsAmt = 320.5, TotalIntegral = 88, Integral = 40 });
            // Reading the member back through Load checks what was stored, not the object still in
            // memory.
            Vip back = vipBll.Load("V0001");
            PosLocalDb.Result(back.TotalConsAmt, back.TotalIntegral, back.Integral);
        }

        /// <summary>
        /// RechargeSchemeManageDao.GetList: a scheme is offered to the member classes its
        /// VipClsIdStr lists (each id followed by ';'), not to a class whose id ends another.
        /// </summary>
        [Theory]
        [InlineData("01", "S0")]
        [InlineData("101", "S0,S1")]
        [InlineData("02", "S0,S1")]
        public void RechargeSchemesOfferedToListedMemberClassesOnly(string vipClsId, string expected)
        {
            // Trace: S0 has an empty list and is offered in all three cases. S1 lists "101;02;",
            // so class 101 and class 02 get it, while class 01 does not, even though "01;" appears
            // inside "101;".
            Assert.Equal(expected, PosLocalDb.Run(RechargeSchemes, vipClsId)[0]);
        }

        private static void RechargeSchemes()
        {
            LocalDatabase.Create();
            UpgradePosRunner.Run();
            // The table is created with every column GetList reads, while the inserts fill only
            // the columns this test needs.
            LocalDatabase.AddRow(@"create table RechargeSchemeManage(SchemeId varchar(20), SchemeName varchar(50), VipClsId varchar(20), BranchId char(20),
                                       RechargeAmt numeric(14,2), PresentAmt numeric(14,2), PresentIntegral numeric(14,2), PresentType char(1), VipClsCardFlag char(1),
                                       CashFlag char(1), IntegralFlag char(1), ItemFlag char(1), GiftTicketFlag char(1), GiftNumber int, GiftTicketClsId varchar(20),
                                       BeginDate varchar(30), EndDate varchar(30), EffectFlag char(1), IsStaging char(1), Staging int, Islimit char(1),
                                       IntegralType char(1), IntegralRate numeric(12,4), Validate int, LimitTimes int, PlanId varchar(20), VipClsIdStr varchar(400));
                                   insert into RechargeSchemeManage(SchemeId,SchemeName,BranchId,RechargeAmt,PresentAmt,BeginDate,EndDate,EffectFlag,VipClsIdStr)
                                       values('S0','全部','*',100,10,'2000-01-01','2999-12-31','1','');
                                   insert into RechargeSchemeManage(SchemeId,SchemeName,BranchId,RechargeAmt,PresentAmt,BeginDate,EndDate,EffectFlag,VipClsIdStr)
                                       values('S1','金卡','*',100,20,'2000-01-01','2999-12-31','1','101;02;');");
            DataTable schemes = new RechargeSchemeManageBLL().GetList((string)PosLocalDb.Arg(0), "0", "0001", false, false);
            // The result names its id column Id rather than the table's SchemeId. Sorting makes
            // "S0,S1" independent of row order.
            PosLocalDb.Result(string.Join(",", schemes.Rows.Cast<DataRow>().Select(r => r["Id"].ToString()).OrderBy(s => s)));
        }

        /// <summary>
        /// PromotionBLL.ItemFullCountDiscount: a promotion by item count offers its effective entries only.
        /// </summary>
        [Fact]
        public void ItemCountPromotionOffersItsEffectiveEntriesOnly()
        {
            Assert.Equal("10001", PosLocalDb.Run(ItemCountPromotion)[0]);
        }

        private static void ItemCountPromotion()
        {
            LocalDatabase.Create();
            UpgradePosRunner.Run();
            // PromotionEntry is dropped without "if exists", so the upgraded database must already
            // hold it. Both entries belong to P1: 10001 has EffectFlag '1' and 10002 has '0'.
            LocalDatabase.AddRow(@"drop table if exists Promotion; drop table PromotionEntry;
                                   create table Promotion(Id, ShresholdAmt, Discount, FoldedFlag, VipDiscountFlag, LimitedTimes, PromotionModel, PromotionFun, OperDate,
                                       PromotionDayFlag, WeekdayStr, BranchId, VipBirthdayFlag, BeginDate, EndDate, BeginTime, EndTime, EffectFlag, ApproveFlag, PromotionFlag);
                                   create table PromotionEntry(SheetId, ItemId, Barcode, EffectFlag);
                                   insert into Promotion values('P1', 3, 0.8, '0', '0', 0, '1', '24', '2024-01-01', '0', '1111111', '', '0', '2000-01-01', '2999-12-31', '0000', '2359', 1, 1, '0');
                                   insert into PromotionEntry values('P1', '10001', '6900000000011', '1');
                                   insert into PromotionEntry values('P1', '10002', '6900000000028', '0');");
            DataTable offers = new PromotionBLL().ItemFullCountDiscount("0001", null);
            // The ids are joined in the order returned, so a second offer would show up as
            // "10001,…".
            PosLocalDb.Result(string.Join(",", offers.Rows.Cast<DataRow>().Select(r => r["ItemId"].ToString())));
        }
    }
}
