/*
 * Both theories run their bodies in separate app domains through PosLocalDb.Run, and read the
 * inline data back with PosLocalDb.Arg by position. The address check uses only the freshly
 * created database plus two SysMacAddr rows. The bulk-goods check also runs the upgrades, then
 * adds two branches and one bulk-to-component binding before calling CheckBulkItem.
 */
using System.Data.SQLite;
using BelleLin;
using BelleLinExample;
using DorraVik;
using JalnoVo;
using MiraRen;
using Xunit;

namespace Enterprise.Tests.PosLocalDbTests
{
    /// <summary>
    /// Sharing the non-parallel collection with MiraRenTests keeps the config file that Run
    /// rewrites, and the test databases, from being used by two tests at once.
    /// </summary>
    [Collection("PosLocalDb")]
    public class PosDaoTests
    {
        /// <summary>
        /// SysMacAddrDao: the address is a parameter of a LIKE; a POS is registered only when
        /// exactly one approved row holds it, and 10 characters or fewer never match.
        /// </summary>
        [Theory]
        [InlineData("00-1A-2B-3C-4D-5E", true)]
        [InlineData("3C-4D-5E", false)]
        [InlineData("00-1A-2B-3C-4D-6F", false)]
        [InlineData("1A-2B-3C-4D-", false)]
        public void MacAddrExists_MatchesOneApprovedAddress(string macAddr, bool expected)
        {
            Assert.Equal(expected, PosLocalDb.Run(MacAddrExists, macAddr)[0]);
        }

        private static void MacAddrExists()
        {
            LocalDatabase.Create();
            string insert = "insert into SysMacAddr(MacAddr,ApproveFlag) values(@MacAddr,@ApproveFlag)";
            // One approved row holds two addresses separated by ';'. The full first address
            // matches here, and the 8-character "3C-4D-5E" is also contained in it but is expected
            // not to match.
            LocalDatabase.AddRow(insert, new SQLiteParameter("@MacAddr", "00-1A-2B-3C-4D-5E;A0-1A-2B-3C-4D-7F"), new SQLiteParameter("@ApproveFlag", "1"));
            // This address exists only in an unapproved row, so the third case expects false.
            LocalDatabase.AddRow(insert, new SQLiteParameter("@MacAddr", "00-1A-2B-3C-4D-6F"), new SQLiteParameter("@ApproveFlag", "0"));
            PosLocalDb.Result(new SysMacAddrDao().MacAddrExists((string)PosLocalDb.Arg(0)));
        }

        /// <summary>
        /// ItemBLL.CheckBulkItem at the POS (type 1): bulk goods only in branches of property 7/8,
        /// there only with components bound, and a component never on its own.
        /// </summary>
        [Theory]
        [InlineData("0007", "B1", "1", true, "此散装商品未绑定成分商品，不允许销售。")]
        [InlineData("0007", "B2", "1", false, "")]
        [InlineData("0007", "C1", "0", true, "该商品为散装商品的成分，此机构不允许销售。")]
        [InlineData("0001", "B2", "1", true, "该商品为散装商品，此机构不允许销售。")]
        [InlineData("0001", "C1", "0", false, "")]
        public void CheckBulkItem_RefusesBulkGoodsWhereNotAllowed(string branchId, string itemId, string bulkFlag, bool refused, string expectedMessage)
        {
            object[] found = PosLocalDb.Run(CheckBulkItem, branchId, itemId, bulkFlag);

            Assert.Equal(refused, found[0]);
            Assert.Equal(expectedMessage, found[1]);
        }

        /// <summary>
        /// Arg 0 is the branch, Arg 1 the item id and Arg 2 the bulk flag, in the order of the
        /// inline data.
        /// </summary>
        private static void CheckBulkItem()
        {
            LocalDatabase.Create();
            UpgradePosRunner.Run();
            LocalDatabase.AddBranch("0001", "1");
            // Branch 0001 gets property 1 and branch 0007 property 7. C1 is refused as a component
            // only in 0007, while 0001 allows it but refuses the bulk item B2.
            LocalDatabase.AddBranch("0007", "7");
            // Only B2 is bound to a component (C1), so B1 is refused in 0007 for having none.
            LocalDatabase.AddRow("insert into BulkItemEntry(FlowId,BulkItemId,ItemId) values(1,@BulkItemId,@ItemId)",
                new SQLiteParameter("@BulkItemId", "B2"), new SQLiteParameter("@ItemId", "C1"));
            string message;
            Item item = new Item { Id = (string)PosLocalDb.Arg(1), BulkItemFlag = (string)PosLocalDb.Arg(2) };
            bool refused = new ItemBLL().CheckBulkItem((string)PosLocalDb.Arg(0), item, out message, 1);
            PosLocalDb.Result(refused, message);
        }
    }
}
