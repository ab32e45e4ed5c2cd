/*
 * Each nested class derives from one controller and exposes its protected OnValidate as Check.
 * This lets a test hand a built model straight to the validation and read the ObjResult's Status
 * and Msg, with 1 for a pass and 0 for a refusal. The rule tests cover discount vouchers, VIP
 * class discounts, birthday multiple points, recharge scheme dates, point-to-balance conversion,
 * reset notices, allied-shop settlement and reconcile tolerance. PriceTagWebConfigTests writes
 * Web.config files to a temp folder and runs UpgradeWebConfing's add methods on them. It then
 * counts nodes by XPath to see what was added and whether a second run adds nothing more.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using PelmeRa.Model;
using PelmeRa.Model.Promotion;
using PelmeRa.Model.Vip;
using PelmeRa.Web;
using PelmeRa.Web.Controllers.Account;
using PelmeRa.Web.Controllers.Promotion;
using PelmeRa.Web.Controllers.Vip;
using PelmeRa.Web.Models;
using PelmeRa.Web.ViewModel;
using PelmeRa.Web.ViewModel.Vip;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebPromotionVipFinanceReportsTests
{
    /// <summary>
    /// Rules of the promotion, VIP and finance controllers that answer before any row is read.
    /// </summary>
    public class PromotionVipFinanceRuleTests
    {
        /// <summary>
        /// Check only forwards to the protected OnValidate, so no data access or request is
        /// involved.
        /// </summary>
        private class TicketCls : GiftTicketClsController
        {
            public ObjResult Check(GiftTicketClsInfoM e) { return OnValidate(e); }
        }

        private class Discounts : VipDiscountSettingController
        {
            public ObjResult Check(VipDiscountSetting e) { return OnValidate(e); }
        }

        private class MultiIntegral : IntegralSettingMultiTimeController
        {
            public ObjResult Check(ViewIntegralSetting e) { return OnValidate(e); }
        }

        private class RechargePlan : RechargeSchemePlanController
        {
            public ObjResult Check(RechargeSchemePlan e) { return OnValidate(e); }
        }

        private class ShopSettle : AlliedShopSettleController
        {
            public ObjResult Check(AlliedShopSettle e) { return OnValidate(e); }
        }

        private class AccountSettings : AccountSettingController
        {
            public ObjResult Check(ViewAccountSetting e) { return OnValidate(e); }
        }

        private class ToBalance : IntegralSettingToBalanceController
        {
            public ObjResult Check(ViewIntegralSetting e) { return OnValidate(e); }
        }

        internal class ResetPlan : IntegralResetPlanController
        {
            public ObjResult Check(IntegralResetPlan e) { return OnValidate(e); }
        }

        /// <summary>
        /// 0.85 passes with an empty message, while 1.0 and 0.0 are both refused, so both ends of
        /// the range are excluded.
        /// </summary>
        [Theory]
        [InlineData(0.85, 1, null)]
        [InlineData(1.0, 0, "折扣率必须在0-1之间。")]
        [InlineData(0.0, 0, "折扣率必须在0-1之间。")]
        public void DiscountVoucherRateIsStrictlyBetweenZeroAndOne(double rate, int status, string msg)
        {
            // GiftTicketType "2" with the rate carried in ParValue is the case the theory
            // exercises.
            var cls = new GiftTicketClsInfoM { IsNewEntity = false, Id = "", Name = "九折券", GiftTicketType = "2", ParValue = rate, Memo = "<p>店庆</p>", BranchFlag = "0" };
            ObjResult r = new TicketCls().Check(cls);
            Assert.Equal(status, r.Status);
            Assert.Equal(msg ?? "", r.Msg);
        }

        /// <summary>
        /// The second case refuses 1.2 even though the classes differ. The third keeps the same VIP
        /// class and category "10" for both rows, giving a duplicate. sameCategory defaults to
        /// false for the first two cases.
        /// </summary>
        [Theory]
        [InlineData(0.9, "01", "01", 1, "")]
        [InlineData(1.2, "01", "02", 0, "按商品类别时，折扣必须大于0小于等于1")]
        [InlineData(0.9, "01", "01", 0, "按商品类别时，折扣规则不能重复设置。", true)]
        public void VipClassDiscountRules(double discount, string cls1, string cls2, int status, string msg, bool sameCategory = false)
        {
            var setting = new VipDiscountSetting
            {
                VipClsDiscountList = new List<VipClsDiscount>
                {
                    new VipClsDiscount { VipClsId = cls1, ClsOrBrandId = "10", Discount = 0.9 },
                    new VipClsDiscount { VipClsId = cls2, ClsOrBrandId = sameCategory ? "10" : "11", Discount = discount }
                },
                VipBrandDiscountList = new List<VipClsDiscount>()
            };
            ObjResult r = new Discounts().Check(setting);
            Assert.Equal(status, r.Status);
            Assert.Equal(msg, r.Msg ?? "");
        }

        [Fact]
        public void BirthdayPointsNeedAPositiveMultipleOncePerBranch()
        {
            // rule builds a birthday rule with Type "0". setting leaves the other four lists
            // empty, so only the birthday list decides the result.
            Func<string, string, VipMultipleIntegral> rule = (branch, multi) => new VipMultipleIntegral { BranchId = branch, Type = "0", IntegralMulti = multi };
            Func<List<VipMultipleIntegral>, ViewIntegralSetting> setting = birthdays => new ViewIntegralSetting
            {
                IntegralBirthdayList = birthdays,
                IntegralHolidayList = new List<VipMultipleIntegral>(),
                IntegralPartTimeList = new List<VipMultipleIntegral>(),
                IntegralVipDayOfWeekList = new List<VipMultipleIntegral>(),
                IntegralVipDayOfMonthList = new List<VipMultipleIntegral>()
            };
            var m = new MultiIntegral();
            // Three cases in turn: a multiple of "0" is refused, branch 001 twice is refused, and
            // two different branches pass.
            Assert.Equal("会员生日多倍积分规则，积分倍数必须大于0", m.Check(setting(new List<VipMultipleIntegral> { rule("001", "0") })).Msg);
            Assert.Equal("会员生日多倍积分规则，机构不能重复设置。", m.Check(setting(new List<VipMultipleIntegral> { rule("001", "2"), rule("001", "3") })).Msg);
            Assert.Equal(1, m.Check(setting(new List<VipMultipleIntegral> { rule("001", "2"), rule("002", "3") })).Status);
        }

        /// <summary>
        /// Offsets are in days from today. A begin of 0 passes, so today is allowed; -1 lies before
        /// today; a begin of 3 lies after an end of 1.
        /// </summary>
        [Theory]
        [InlineData(0, 3, 1, "")]
        [InlineData(-1, 3, 0, "单据明细中(RS01)的开始时间必须大于或者等于今天。")]
        [InlineData(3, 1, 0, "单据明细中(RS01)的开始时间不能大于结束时间。")]
        public void RechargeSchemePlanDatesRunFromTodayForward(int beginDays, int endDays, int status, string msg)
        {
            var plan = new RechargeSchemePlan { Memo = "", BranchFlag = "0", PromotionFlag = "0" };
            plan.Details.Add(new RechargeSchemePlanEntry { SchemeId = "RS01", BeginDate = DateTime.Today.AddDays(beginDays), EndDate = DateTime.Today.AddDays(endDays) });
            ObjResult r = new RechargePlan().Check(plan);
            Assert.Equal(status, r.Status);
            Assert.Equal(msg, r.Msg);
        }

        [Fact]
        public void PointsPerUnitOfBalanceMustBeAboveZero()
        {
            // A conversion value of 0 is refused with the message that it must be above zero.
            Assert.Equal("积分转储兑现规则必须大于0", new ToBalance().Check(new ViewIntegralSetting { Vip_Intergral_ToBalance = 0 }).Msg);
        }

        /// <summary>
        /// The culture is switched to zh-CN for the date formatting inside Check, and restored in
        /// finally so later tests on this thread keep their culture.
        /// </summary>
        [Fact]
        public void ResetNoticeBeginDatePlaceholderCountsAsUnsetUnderASlashCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
            try
            {
                // With MessageWay "1" and a send time set, a begin date of 2000-12-31 is expected
                // to count as no date chosen.
                var plan = new IntegralResetPlan { MessageWay = "1", BeginDate = new DateTime(2000, 12, 31), SendTime = "10:00" };
                Assert.Equal("请选择通知发送日期", new ResetPlan().Check(plan).Msg);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SettlementKeepsPaidAndZeroRowsAndRefusesWhenNothingIsPaid()
        {
            var settle = new AlliedShopSettle { Memo = "", AlliedShopId = "A01", PayWay = "01" };
            // Three rows: 100 paid on 200, nothing paid on 50, and an all-zero row.
            settle.Details.Add(new AlliedShopSettleEntry { VoucherId = "", SheetAmt = 200, PayAmt = 100 });
            settle.Details.Add(new AlliedShopSettleEntry { VoucherId = "", SheetAmt = 50, PayAmt = 0 });
            settle.Details.Add(new AlliedShopSettleEntry { VoucherId = "", SheetAmt = 0, PayAmt = 0 });
            var c = new ShopSettle();
            Assert.Equal(1, c.Check(settle).Status);
            // After a pass the SheetAmt list is 200 then 0: the row with 50 and nothing paid was
            // dropped, while the paid and all-zero rows remain.
            Assert.Equal(new[] { 200.0, 0.0 }, settle.Details.ConvertAll(d => d.SheetAmt).ToArray());

            var unpaid = new AlliedShopSettle { Memo = "", AlliedShopId = "A01", PayWay = "01" };
            // The only row has nothing paid, so there is no payment at all and the whole
            // settlement is refused.
            unpaid.Details.Add(new AlliedShopSettleEntry { VoucherId = "", SheetAmt = 80, PayAmt = 0 });
            ObjResult r = c.Check(unpaid);
            Assert.Equal(0, r.Status);
            Assert.Equal("请至少填写一笔实付金额。", r.Msg);
        }

        [Fact]
        public void EmptyReconcileToleranceIsRefusedWithAMessage()
        {
            // An empty tolerance string is refused with a message rather than failing on
            // conversion.
            ObjResult r = new AccountSettings().Check(new ViewAccountSetting { Account_Dzwc_Value = "" });
            Assert.Equal(0, r.Status);
            Assert.Equal("保存失败，对账误差值必须是数字。", r.Msg);
        }
    }

    /// <summary>
    /// UpgradeWebConfing.CreatePriceTagServicesNote on copies of a Web.config: it adds the price-tag
    /// service activation and service where they are missing and leaves a file that has them alone.
    /// </summary>
    public class PriceTagWebConfigTests : IDisposable
    {
        /// <summary>
        /// These names are passed to UpgradeWebConfing and reused in the XPath checks, so both
        /// sides match.
        /// </summary>
        private const string Service = "MireLio.Realize.PrintPriceTag.PrintPriceTagService";
        private const string Svc = "PrintPriceTagService.svc";
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder, and Dispose
        /// deletes it afterwards.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "g13cfg" + Guid.NewGuid().ToString("N"));

        public void Dispose() { Directory.Delete(dir, true); }

        private string Write(string serviceModel)
        {
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "Web.config");
            // The given serviceModel fragment is wrapped in a configuration element with an empty
            // appSettings.
            File.WriteAllText(file, "<configuration><appSettings/>" + serviceModel + "</configuration>");
            return file;
        }

        private static int Count(string file, string xpath)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(file);
            return xml.SelectNodes(xpath).Count;
        }

        /// <summary>
        /// Starting states: nothing present, the service without its activation, and both present.
        /// The method is called twice on each to show a second run adds no duplicate.
        /// </summary>
        [Theory]
        [InlineData("<services/>", 0)]
        [InlineData("<services><service name=\"" + Service + "\"/></services>", 0)]
        [InlineData("<services><service name=\"" + Service + "\"/></services>", 1)]
        public void AddsWhatIsMissingOnce(string services, int activations)
        {
            string file = Write("<system.serviceModel><serviceHostingEnvironment><serviceActivations>"
                + (activations > 0 ? "<add relativeAddress=\"" + Svc + "\" service=\"" + Service + "\"/>" : "")
                + "</serviceActivations></serviceHostingEnvironment>" + services + "</system.serviceModel>");

            UpgradeWebConfing.CreatePriceTagServicesNote(dir, Service, Svc);
            UpgradeWebConfing.CreatePriceTagServicesNote(dir, Service, Svc);

            Assert.Equal(1, Count(file, "//serviceActivations/add[@relativeAddress='" + Svc + "']"));
            Assert.Equal(1, Count(file, "//services/service[@name='" + Service + "']"));
            // After the adds, IsExistsPriceConfig finds both parts.
            Assert.True(UpgradeWebConfing.IsExistsPriceConfig(dir, Service, Svc));
        }

        [Fact]
        public void AppServiceGetsTheMissingActivationAndBindingBesideAnotherWebHttpBinding()
        {
            const string App = "MireLio.Realize.APPService.APPWCFService";
            // An existing webHttpBinding holds a binding named Other; App.Binding must be added
            // inside it rather than in a second webHttpBinding element.
            string file = Write("<system.serviceModel><serviceHostingEnvironment><serviceActivations/></serviceHostingEnvironment>"
                + "<services><service name=\"" + App + "\"/></services>"
                + "<bindings><webHttpBinding><binding name=\"Other\"/></webHttpBinding></bindings></system.serviceModel>");

            UpgradeWebConfing.CreateAPPWCFServiceNote(dir, App, "APPWCFService.svc");

            Assert.Equal(1, Count(file, "//serviceActivations/add[@relativeAddress='APPWCFService.svc']"));
            Assert.Equal(1, Count(file, "//bindings/webHttpBinding"));
            Assert.Equal(1, Count(file, "//bindings/webHttpBinding/binding[@name='App.Binding']"));
        }

        [Fact]
        public void WebConfigWithoutServiceModelIsLeftAsItWas()
        {
            // An empty fragment leaves no system.serviceModel, and the file text must then come
            // back unchanged.
            string file = Write("");
            string before = File.ReadAllText(file);
            UpgradeWebConfing.CreatePriceTagServicesNote(dir, Service, Svc);
            Assert.Equal(before, File.ReadAllText(file));
        }
    }
}
