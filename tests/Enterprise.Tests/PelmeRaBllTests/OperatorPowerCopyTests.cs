/*
 * Drives OperatorBiz.Proxy's update and add saves of an operator-rights copy against FakeSql.
 * FakeSql's Answer callback supplies rows for each read, and its Log records every command text
 * along with "begin" and "commit" entries. Written pulls table names out of the logged deletes,
 * inserts and updates. This lets a test compare the tables touched with the rights flags it set.
 * The "EntityGlobal" collection keeps these tests from running in parallel with others in that
 * collection.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using Xunit;

namespace Enterprise.Tests.PelmeRaBllTests
{
    /// <summary>
    /// Copying an operator's rights (function 1204) through OperatorBiz as the copy page calls it.
    /// </summary>
    [Collection("EntityGlobal")]
    public class OperatorPowerCopyTests
    {
        private static FakeSql Start()
        {
            FakeSql db = FakeSql.Start();
            // Reads are answered by a fragment of their SQL: the target operator, the source's
            // roles r1 and r2, item class c1 and branch 01; any other command gets null.
            db.Answer = cmd =>
            {
                string sql = cmd.CommandText;
                if (sql.Contains("from Operator a")) return FakeSql.Row(cmd, "Id", "T1");
                if (sql.Contains("select RoleId from")) return FakeSql.Rows("RoleId", new object[] { "r1" }, new object[] { "r2" });
                if (sql.Contains("FROM dbo.OperatorItemClsGrant")) return FakeSql.Rows("ItemClsId", new object[] { "c1" });
                if (sql.Contains("from dbo.BaseOperatorBranch")) return FakeSql.Rows("BranchId", new object[] { "01" });
                return null;
            };
            return db;
        }

        private static string Written(FakeSql db)
        {
            // Example: "delete from dbo.RoleOperRelation where ..." yields RoleOperRelation.
            // Distinct keeps first-seen order, so the expected string also fixes the order in
            // which the tables are first written.
            return string.Join(",", db.Log.SelectMany(l => Regex.Matches(l, @"\b(?:delete(?: from)?|insert into|update) +(?:dbo\.)?(\w+)", RegexOptions.IgnoreCase)
                .Cast<Match>().Select(m => m.Groups[1].Value)).Distinct());
        }

        [Theory]
        [InlineData("RolePower,DistributionPower", "RoleOperRelation,BaseOperatorBranch", "@RoleIdStr=;r1;r2;", "@BranchId0=01")]
        [InlineData("BranchPower,ItemPower", "OperatorBranchGrant,OperatorItemClsGrant,Operator", "@BranchIdStr=;01;02;", "@ItemClsIdStr=;c1;")]
        public void ACopyWritesOnlyTheRightGroupsOfTheFlagsSetInOneTransaction(string flags, string written, string value1, string value2)
        {
            FakeSql db = Start();
            OperatorPowerCopy copy = new OperatorPowerCopy { Details = new List<Operator> { new Operator { Id = "T1" } } };
            // Each name in the comma list is a boolean property of OperatorPowerCopy, set to true
            // by reflection; the others stay at their defaults.
            foreach (string f in flags.Split(',')) typeof(OperatorPowerCopy).GetProperty(f).SetValue(copy, true);
            // The source's GrantBranch "01;02;" is what must reach the branch-grant write as
            // @BranchIdStr=;01;02;.
            Operator from = new Operator { Id = "S1", ParticularGrantFlag = true, GrantBranch = "01;02;", GrantItemClsFlag = false };

            // A null return means the save went through without a message.
            Assert.Null(OperatorBiz.Proxy.UpdateSaveEntity(copy, from));

            Assert.Equal(written, Written(db));
            Assert.Contains(db.Log, l => l.Contains(value1));
            Assert.Contains(db.Log, l => l.Contains(value2));
            // Exactly one begin followed by one commit: every write of the copy shares a single
            // transaction.
            Assert.Equal(new[] { "begin", "commit" }, db.Log.Where(l => l == "begin" || l == "commit"));
        }

        [Fact]
        public void AddingRefusesACodeThatExistsAndWritesNothing()
        {
            FakeSql db = Start();
            // This replaces Start's answers: the existence count for the new code returns 1, so
            // the code is taken.
            db.Answer = cmd => cmd.CommandText.StartsWith("select count(*) from Operator") ? (object)1 : null;
            OperatorPowerCopy copy = new OperatorPowerCopy { IsAdd = "1", RolePower = true, Details = new List<Operator> { new Operator { Id = "T1" } } };

            Assert.Equal("用户编码[T1]已存在。", OperatorBiz.Proxy.AddSaveEntity(copy, new Operator { Id = "S1" }));
            // An empty string means no delete, insert or update was logged at all.
            Assert.Equal("", Written(db));
        }
    }
}
