/*
 * Each test starts a fresh FakeSql and answers selects containing "from Vip a" with one card row
 * built by FakeSql.Row, then reads Log to see what the card code wrote. The tests follow an
 * encrypted balance from a deposit into the model, check that a failed flow ends the deposit in
 * rollback, and check that every reader handed out is closed.
 */
using System.Linq;
using System.Text.RegularExpressions;
using PelmeRa.Bll;
using PelmeRa.Model;
using Xunit;

namespace Enterprise.Tests.PelmeRaBllTests
{
    /// <summary>
    /// Shares the collection with the other FakeSql tests, so no parallel test replaces
    /// FakeSql.Current.
    /// </summary>
    [Collection("EntityGlobal")]
    public class VipBalanceTests
    {
        /// <summary>
        /// A deposit (VipCashFlowBiz) writes the card's balance encrypted; the model (VipM, 024)
        /// reads that balance back with its own key.
        /// </summary>
        [Fact]
        public void TheBalanceADepositWritesIsReadByTheModel()
        {
            FakeSql db = FakeSql.Start();
            // The stored card row has an empty EncryptBalance.
            db.Answer = cmd => cmd.CommandText.Contains("from Vip a") ? FakeSql.Row(cmd, "Id", "V1", "EncryptBalance", "") : null;

            VipCashFlowBiz.Proxy.InsertAndUpdateVipInfo(new VipCashFlow { VipId = "V1", AcqtualAmt = 100.5 });

            // Takes the parameter value from the single update of Vip; \S+ stops at the next
            // space.
            string written = Regex.Match(db.Log.Single(l => l.StartsWith("update Vip")), @"@EncryptBalance=(\S+)").Groups[1].Value;
            Assert.Equal(100.5, new VipM { EncryptBalance = written }.DecryptBalance);
        }

        [Fact]
        public void ACardDepositWhoseFlowFailsRollsItsBalanceBack()
        {
            FakeSql db = FakeSql.Start();
            db.Answer = cmd =>
            {
                // The flow insert fails after the Vip update has run, so the last log entry must
                // be rollback.
                if (cmd.CommandText.StartsWith("insert into VipCashFlow", System.StringComparison.OrdinalIgnoreCase))
                    throw new System.InvalidOperationException("Cannot insert the value NULL.");
                return cmd.CommandText.Contains("from Vip a") ? FakeSql.Row(cmd, "Id", "V1", "EncryptBalance", "") : null;
            };

            Assert.ThrowsAny<System.Exception>(() => VipMBiz.Proxy.Deposit_VipCardInsert("V1", 100, 0, 100, "001", "0001", false, false));

            Assert.Contains(db.Log, l => l.StartsWith("update Vip"));
            Assert.Equal("rollback", db.Log.Last());
        }

        [Fact]
        public void CardQueriesCloseTheirReadersAlsoWhenAnIdRepeats()
        {
            FakeSql db = FakeSql.Start();
            // Every reader gets the same two rows, whose Ids differ only by a trailing space.
            db.Answer = cmd => FakeSql.Rows("Id,Name", new object[] { "V1", "甲" }, new object[] { "V1 ", "乙" });

            VipMBiz.Proxy.WriteCardQuery("01", "V1", "V9");
            Assert.ThrowsAny<System.Exception>(() => VipMBiz.Proxy.GetAllVipNameWithIds());

            // One reader per call, and both closed, including the one from the call that threw.
            Assert.Equal(2, db.Readers.Count);
            Assert.All(db.Readers, r => Assert.True(r.IsClosed));
        }
    }
}
