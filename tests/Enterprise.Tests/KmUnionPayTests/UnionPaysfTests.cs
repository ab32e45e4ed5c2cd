/*
 * Runs Km_UnionPaysf.UnionPay_Sale against the terminal library found through the current
 * directory, with a fresh temporary AppDir for each test. The constructor creates the AppDir and
 * points the current directory at the test assembly's folder; Dispose restores the old directory
 * and deletes the AppDir.
 */
using System;
using System.IO;
using km_unionpay_com.Km_UnionPayAll;
using Xunit;

namespace Enterprise.Tests.KmUnionPayTests
{
    /// <summary>
    /// Km_UnionPaysf against the MIS-POS terminal stand-in (stubs/Proxydll), which sits beside the
    /// test assembly; the driver looks for Proxydll.dll in the current directory, which these tests
    /// change, so they run apart from the others.
    /// </summary>
    [CollectionDefinition("CurrentDirectory", DisableParallelization = true)]
    public class CurrentDirectoryCollection
    {
    }

    [Collection("CurrentDirectory")]
    public class UnionPaysfTests : IDisposable
    {
        /// <summary>
        /// The 'N' format gives 32 hex digits with no dashes, keeping each test instance's folder
        /// apart.
        /// </summary>
        private readonly string appDir = Path.Combine(Path.GetTempPath(), "unionpay-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured by the field initializer, before the constructor changes the directory, so
        /// Dispose can put it back.
        /// </summary>
        private readonly string oldDir = Environment.CurrentDirectory;

        public UnionPaysfTests()
        {
            Directory.CreateDirectory(appDir);
            Environment.CurrentDirectory = Path.GetDirectoryName(typeof(UnionPaysfTests).Assembly.Location);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDir;
            Directory.Delete(appDir, true);
        }

        [Fact]
        public void Sale_sends_the_amount_in_cents_and_takes_card_and_amount_from_the_reply()
        {
            // The test expects this card number, read from config.ini in AppDir, to come back in
            // parm.CardNo.
            File.WriteAllText(Path.Combine(appDir, "config.ini"), "CardNo=6222020200001234567\n");
            Km_UnionPayParm parm = new Km_UnionPayParm { AppDir = appDir, SaleMoney = 12.34 };

            Assert.Equal(1, new Km_UnionPaysf().UnionPay_Sale(parm));
            // The card number comes back with a trailing space.
            Assert.Equal("6222020200001234567 ", parm.CardNo);
            Assert.Equal(12.34, parm.SaleMoney);
            // 12.34 goes to the journal as 1234 cents, zero-padded to twelve digits:
            // '000000001234'.
            Assert.StartsWith("000001 01 000000001234 ", File.ReadAllText(Path.Combine(appDir, "pos_journal.txt")));
        }

        [Fact]
        public void Sale_fails_when_the_terminal_call_fails()
        {
            // No config.ini is written here; the sale is expected to return -1 and leave its
            // failure message in parm.msg.
            Km_UnionPayParm parm = new Km_UnionPayParm { AppDir = appDir, SaleMoney = 5 };

            Assert.Equal(-1, new Km_UnionPaysf().UnionPay_Sale(parm));
            Assert.Equal("银行卡消费失败！", parm.msg);
        }
    }
}
