/*
 * Drives VIP controllers through their public or protected entry points while FakeSql answers the
 * queries they send. Each test starts FakeSql and then sets Answer, a function from command to
 * result, where null means no row. The cases are an integral reset plan, a gift award lookup, a
 * card deposit check and a gift voucher pick.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using Enterprise.Tests.PelmeRaBllTests;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Vip;
using PelmeRa.Web.Models;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebPromotionVipFinanceReportsTests
{
    /// <summary>
    /// VIP controllers that read rows: the business objects go through PelmeRaBizGlobal with 022's
    /// FakeSql for the database.
    /// </summary>
    [Collection("EntityGlobal")]
    public class VipRuleTests
    {
        /// <summary>
        /// Subclassing exposes the protected OnGetDataById so the test can call it directly.
        /// </summary>
        private class GiftPlan : GiftExChangePlanController
        {
            public ObjResult Get(object query, object param) { return (ObjResult)OnGetDataById(query, param); }
        }

        /// <summary>
        /// A command matches when its text contains the given FROM clause and the value appears
        /// either quoted inline or as a SqlParameter value. A test therefore holds whether the
        /// controller inlines the value or binds it.
        /// </summary>
        private static bool Asks(IDbCommand cmd, string from, string value)
        {
            return cmd.CommandText.Contains(from)
                && (cmd.CommandText.Contains("'" + value + "'") || cmd.Parameters.Cast<SqlParameter>().Any(p => value.Equals(p.Value)));
        }

        [Fact]
        public void ResetPlanWithNoticeWayTwoNeedsNoSendTime()
        {
            FakeSql.Start();
            // MessageWay "2" comes with no send time. The check must still pass, with Status 1.
            var plan = new IntegralResetPlan { MessageWay = "2", IntegralDate = DateTime.Today, ResetDate = DateTime.Today.AddDays(2), Days = 1, MsgContent = "积分将清零" };
            // Reuses the ResetPlan wrapper declared in PromotionVipFinanceRuleTests.
            Assert.Equal(1, new PromotionVipFinanceRuleTests.ResetPlan().Check(plan).Status);
        }

        [Fact]
        public void AnUnknownMemberGetsAMessage()
        {
            FakeSql.Start();
            // No Answer is set, so the member lookup returns nothing and the controller reports
            // the expected message.
            ObjResult r = (ObjResult)new GiftAwardListController().VipNext(new GiftAwardModel { VipId = "NOSUCH" });
            Assert.Equal("会员不存在。", r.Msg);
        }

        [Fact]
        public void AnExpiredCardTakesNoDeposit()
        {
            FakeSql db = FakeSql.Start();
            // The card row has Status 2, CardFlag 1 and an end date already past. The SysSetting
            // answer switches on Vip_ICBalance_Flag, which the deposit check reads.
            db.Answer = cmd => Asks(cmd, "from Vip a", "V1") ? FakeSql.Row(cmd, "Id", "V1", "Status", "2", "CardFlag", "1", "EndDate", "2020-01-01", "EncryptBalance", "")
                : Asks(cmd, "from SysSetting a", "Vip_ICBalance_Flag") ? FakeSql.Row(cmd, "Id", "Vip_ICBalance_Flag", "Value", "1") : null;
            object r = new VipCardDepositController().ChangeIOId(new VipCardDepositController.VipCardDepositModel { IOId = "V1", ICCardID = "" });
            // ChangeIOId returns an object whose data property holds the ObjResult, so it is read
            // by reflection.
            Assert.Equal("此储值卡已过期。", ((ObjResult)r.GetType().GetProperty("data").GetValue(r)).Msg);
        }

        [Fact]
        public void AGiftVoucherPickedWithASuffixIsLoadedByItsId()
        {
            FakeSql db = FakeSql.Start();
            db.Answer = cmd => Asks(cmd, "from GiftTicketCls a", "G1") ? FakeSql.Row(cmd, "Id", "G1", "Name", "十元券") : null;
            dynamic query = new ExpandoObject(), param = new ExpandoObject();
            // The picked id carries a suffix after the # and a trailing semicolon. Only G1 may
            // reach the query, because Answer matches on G1 alone.
            query.Id = "G1#1;";
            param.SheetType = "VP";
            param.IsEnable = "1";
            param.BranchId = "";
            DataTable dt = (DataTable)new GiftPlan().Get(query, param).Data;
            Assert.Equal("G1", Assert.Single(dt.Rows.Cast<DataRow>())["ItemId"]);
        }
    }
}
