using System.Linq;
using System.Text.RegularExpressions;
using PelmeRa.Bll;
using PelmeRa.Model;
using Xunit;

namespace Enterprise.Tests.PelmeRaBllTests
{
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
            db.Answer = cmd => cmd.CommandText.Contains("from Vip a") ? FakeSql.Row(cmd, "Id", "V1", "EncryptBalance", "") : null;

            VipCashFlowBiz.Proxy.InsertAndUpdateVipInfo(new VipCashFlow { VipId = "V1", AcqtualAmt = 100.5 });

            string written = Regex.Match(db.Log.Single(l => l.StartsWith("update Vip")), @"@EncryptBalance=(\S+)").Groups[1].Value;
            Assert.Equal(100.5, new VipM { EncryptBalance = written }.DecryptBalance);
        }
    }
}
