/*
 * Each test queues answers in _Db.Results, calls one EntitySession method and compares the SQL
 * that FakeDb logged in _Db.Log ("text | @p=v") with the exact statements expected. The answers
 * are taken in the order the session issues commands, so the queue must follow that order. For
 * example, Load reads the sheet and then its entries, and Insert looks the key up before it
 * writes. The constructor gives every test its own session over a new FakeDb context, with the SQL
 * Server adapter bound. Pager records the total that the session reports back.
 */
using System;
using System.Collections.Generic;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using Xunit;
using ZalvoRa.Core;

namespace Enterprise.Tests.LanteTecBllTests
{
    // Entity -> SQL -> connection, through the public EntitySession as the business objects of
    // 022 use it (DataBiz binds the SQL Server adapter).
    public class EntitySessionTests
    {
        /// <summary>
        /// The select list expected for TestSheet without Memo: each column has an alias (SheetAmt
        /// is read as Amount), and OperName comes from the joined Operator table b. Load appends
        /// ",a.Memo as Memo" to it.
        /// </summary>
        private const string SheetFields = "a.Id as Id,a.BranchId as BranchId,a.OperId as OperId,b.Name as OperName,"
            + "a.ApproveFlag as ApproveFlag,a.SheetAmt as Amount,a.OperDate as OperDate";
        /// <summary>
        /// Assert.Equal compares whole strings, so the line break and spaces inside this verbatim
        /// string must match the generated from-clause exactly.
        /// </summary>
        private const string SheetTables = @"TestSheet a  left join Operator b on b.Id = a.OperId
                   left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'PayWay') d on d.Id = a.PayWay";
        /// <summary>
        /// The whole select for TestSheetEntry, with no where clause; StockQty is a constant empty
        /// string, which the load test expects to read as 0.
        /// </summary>
        private const string EntrySelect = "select a.FlowId as FlowId,a.SheetId as SheetId,a.ItemId as ItemId,c.Name as UnitName,"
            + "a.NewPrice as NewPrice,'' as StockQty from TestSheetEntry a left outer join Item b on b.Id = a.ItemId"
            + " left outer join Unit c on c.Id = b.UnitId";

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so no log or queue carries over
        /// between tests.
        /// </summary>
        private readonly FakeDb _Db = new FakeDb();
        private readonly EntitySession _Session;

        public EntitySessionTests()
        {
            // The instance is dropped at once; only its construction has any effect, and it
            // happens before the session exists.
            new TestEntityGlobal();
            _Session = new EntitySession(_Db.NewContext());
            // The adapter fixes the dialect: the TOP paging SQL and "select @@IDENTITY" expected
            // below are SQL Server syntax.
            _Session.BindSqlAdapter(new MSSQLSERVERSqlAdapter());
        }

        /// <summary>
        /// The tests set Index and Size; the session writes Count through SetRecordCount, so a test
        /// can assert the total afterwards.
        /// </summary>
        private class Pager : IPagerInfo
        {
            public int Index, Size, Count;
            public void SetRecordCount(int value) { Count = value; }
            public int GetPageSize() { return Size; }
            public int GetActiveIndex() { return Index; }
            public int GetRecordCount() { return Count; }
        }

        [Fact]
        public void ListByParamsBuildsJoinsFiltersAndOrder()
        {
            // The values are all strings; the session converts them: "1" to a true flag, "12.5" to
            // 12.5, and the date text to a DateTime.
            _Db.Results.Enqueue(FakeDb.Rows("Id,BranchId,OperId,OperName,ApproveFlag,Amount,OperDate",
                new object[] { "S1", "01", "9", "Ann", "1", "12.5", "2024-01-02" }));

            List<TestSheet> list = _Session.ListByParams<TestSheet>(new EntityParams
            {
                SqlFilter = "@BranchId = '01'",
                UserFilter = "O'1",
                OrderBy = "OperName desc"
            });

            // The apostrophe in the user filter "O'1" is doubled inside the quoted literal, so the
            // quote stays inside the string.
            string grant = " in (select BranchId from OperatorBranchGrant where OperId = 'O''1')";
            // @BranchId in SqlFilter becomes the qualified a.BranchId, and "1=1" sits before the
            // grant clause. A row passes when its a.BranchId is granted, or when its a.DCBranchId
            // is granted and ApproveFlag is '1'. OrderBy on OperName becomes b.name.
            Assert.Equal(new[] { "select " + SheetFields + " from " + SheetTables + " where a.BranchId = '01' and 1=1 and ("
                + "a.BranchId" + grant + " or (a.DCBranchId" + grant + " and a.ApproveFlag='1') )  order by b.name desc" }, _Db.Log);
            TestSheet sheet = Assert.Single(list);
            Assert.Equal("Ann", sheet.OperName);
            Assert.True(sheet.ApproveFlag);
            Assert.Equal(12.5, sheet.Amount);
            Assert.Equal(new DateTime(2024, 1, 2), sheet.OperDate);
        }

        [Fact]
        public void LoadReadsTheSheetByKeyAndItsChildren()
        {
            // The first table answers the sheet select and the second the entry select; OperDate
            // is null here.
            _Db.Results.Enqueue(FakeDb.Rows("Id,BranchId,OperId,OperName,ApproveFlag,Amount,OperDate,Memo",
                new object[] { "S1", "01", "9", "Ann", "0", "3", null, "m" }));
            _Db.Results.Enqueue(FakeDb.Rows("FlowId,SheetId,ItemId,UnitName,NewPrice,StockQty",
                new object[] { "7", "S1", "I1", "box", null, "" }));

            TestSheet sheet = _Session.Load<TestSheet>("S1");

            // The sheet is read by the @Id key; its entries are then read with the parent's key
            // passed as @SheetId.
            Assert.Equal(new[]
            {
                "select " + SheetFields + ",a.Memo as Memo from " + SheetTables + " where a.Id =@Id  | @Id=S1",
                EntrySelect + " where a.SheetId = @SheetId | @SheetId=S1"
            }, _Db.Log);
            Assert.Equal("m", sheet.Memo);
            // A null date becomes DateTime.MinValue, while a null NewPrice stays null and an empty
            // StockQty becomes 0.
            Assert.Equal(DateTime.MinValue, sheet.OperDate);
            TestSheetEntry entry = Assert.Single(sheet.Details);
            Assert.Equal(7, entry.FlowId);
            Assert.Null(entry.NewPrice);
            Assert.Equal(0, entry.StockQty);
        }

        [Fact]
        public void InsertWritesOwnColumnsThenChildrenWithTheParentKey()
        {
            TestSheet sheet = new TestSheet { Id = "S2", BranchId = "01", OperName = "x", ApproveFlag = true, Amount = 5, Describe = "d" };
            sheet.Details.Add(new TestSheetEntry { ItemId = "I1", NewPrice = 2 });
            // Answers in command order: key lookup, sheet insert, entry insert, then the identity
            // select.
            _Db.Results.Enqueue(FakeDb.Rows("Id"));   // the key is not stored yet
            _Db.Results.Enqueue(1);
            _Db.Results.Enqueue(1);
            _Db.Results.Enqueue(41);                  // identity of the new line

            _Session.Insert(sheet);

            // GetRange(1, 3) skips the key lookup. Only the table's own columns are written:
            // OperName (from the join) and Describe are absent. Unset values go as NULL, true goes
            // as 1, and the entry gets SheetId S2 from its parent.
            Assert.Equal(new[]
            {
                "insert into TestSheet (Id,BranchId,OperId,ApproveFlag,SheetAmt,OperDate,Memo) values (@Id,@BranchId,@OperId,@ApproveFlag,@SheetAmt,@OperDate,@Memo)  "
                    + "| @Id=S2 @BranchId=01 @OperId=NULL @ApproveFlag=1 @SheetAmt=5 @OperDate=NULL @Memo=NULL",
                "insert into TestSheetEntry (SheetId,ItemId,NewPrice) values (@SheetId,@ItemId,@NewPrice)  | @SheetId=S2 @ItemId=I1 @NewPrice=2",
                "select @@IDENTITY"
            }, _Db.Log.GetRange(1, 3));
            // The scalar 41 from the identity select is written back into the new line's FlowId.
            Assert.Equal(41, sheet.Details[0].FlowId);
        }

        [Fact]
        public void InsertOfAStoredKeyIsRefused()
        {
            _Db.Results.Enqueue(FakeDb.Rows("Id,BranchId,OperId,OperName,ApproveFlag,Amount,OperDate,Memo",
                new object[] { "S1", "01", "9", "Ann", "0", "3", null, null }));

            // The key lookup finds a stored row, so KeyExistsException is raised before any insert
            // is logged.
            Assert.Throws<KeyExistsException>(() => _Session.Insert(new TestSheet { Id = "S1" }));
            Assert.DoesNotContain(_Db.Log, s => s.StartsWith("insert"));
        }

        [Fact]
        public void UpdateWritesChangedColumnsAndDeletesRemovedChildren()
        {
            // Update first reads the stored sheet and its entries (log entries 0 and 1) and then
            // compares them with the object.
            _Db.Results.Enqueue(FakeDb.Rows("Id,BranchId,OperId,OperName,ApproveFlag,Amount,OperDate,Memo",
                new object[] { "S1", "01", "9", "Ann", "0", "3", "2024-01-02", "m" }));
            _Db.Results.Enqueue(FakeDb.Rows("FlowId,SheetId,ItemId,UnitName,NewPrice,StockQty",
                new object[] { "7", "S1", "I1", "box", "1", "" }, new object[] { "8", "S1", "I2", "box", "1", "" }));
            // OperName differs, but it comes from the join, so only ApproveFlag ("0" stored, true
            // here) yields a set clause.
            TestSheet sheet = new TestSheet { Id = "S1", BranchId = "01", OperId = "9", OperName = "changed only on screen",
                ApproveFlag = true, Amount = 3, OperDate = new DateTime(2024, 1, 2), Memo = "m" };
            // Entry 7 equals its stored row, so it gets no statement; the stored entry 8 is
            // missing here, so it is deleted.
            sheet.Details.Add(new TestSheetEntry { FlowId = 7, SheetId = "S1", ItemId = "I1", NewPrice = 1 });

            _Session.Update(sheet);

            Assert.Equal(new[]
            {
                "update TestSheet set ApproveFlag = @ApproveFlag where Id=@Id  | @ApproveFlag=1 @Id=S1",
                "delete from TestSheetEntry where FlowId=@FlowId  | @FlowId=8"
            }, _Db.Log.GetRange(2, 2));
            // Four log lines: the two reads and the two writes, and nothing more.
            Assert.Equal(4, _Db.Log.Count);
        }

        [Fact]
        public void ALeafMovedToAnotherBoughUnchangedIsWrittenUnderItsNewBough()
        {
            // Queued answers for the stored tree, its two boughs and the leaf L1 stored under B1.
            _Db.Results.Enqueue(FakeDb.Rows("Id", new object[] { "T1" }));
            _Db.Results.Enqueue(FakeDb.Rows("Id,TreeId", new object[] { "B1", "T1" }, new object[] { "B2", "T1" }));
            _Db.Results.Enqueue(FakeDb.Rows("Id,BoughId,Name", new object[] { "L1", "B1", "leaf" }));
            TestTree tree = new TestTree { Id = "T1" };
            tree.Boughs.Add(new TestBough { Id = "B1", TreeId = "T1" });
            tree.Boughs.Add(new TestBough { Id = "B2", TreeId = "T1" });
            // L1 sits under B2 but still says BoughId B1. The expected update writes B2, so the
            // key is taken from the new parent, and the leaf's absence from B1 causes no delete.
            tree.Boughs[1].Leaves.Add(new TestLeaf { Id = "L1", BoughId = "B1", Name = "leaf" });

            _Session.Update(tree);

            Assert.Contains("update TestLeaf set BoughId = @BoughId where Id=@Id  | @BoughId=B2 @Id=L1", _Db.Log);
            Assert.DoesNotContain(_Db.Log, s => s.StartsWith("delete"));
        }

        [Fact]
        public void AnEntityWithoutKeyGetsNoSql()
        {
            // The check fails before any SQL is built, which the empty log confirms.
            Exception e = Assert.ThrowsAny<Exception>(() => _Session.ListAll<NoKeyRow>());
            Assert.Contains("NoKeyRow has no PK field", e.Message);
            Assert.Empty(_Db.Log);
        }

        // A page index past the end reads the last page: the 5 rows after the first 20.
        [Theory]
        [InlineData(1, 10, 20)]
        [InlineData(5, 5, 25)]
        public void PagedListReadsThePageByTop(int index, int top, int inner)
        {
            // The only queued answer is the count; beyond that the test checks only the text of
            // the page query.
            _Db.Results.Enqueue(25);
            // Trace of the first case: Index 1 and Size 10 give an inner TOP 20, and the outer TOP
            // 10 of those keys is rows 11 to 20.
            Pager pager = new Pager { Index = index, Size = 10 };

            _Session.ListAll<TestSheetEntry>(pager);

            Assert.Equal(25, pager.Count);
            // The count uses the same joins with "where 1=1" and has no order by.
            Assert.Equal("select count(*)  from TestSheetEntry a left outer join Item b on b.Id = a.ItemId left outer join Unit c on c.Id = b.UnitId where 1=1", _Db.Log[0]);
            Assert.Contains("SELECT TOP " + top + " KeyID FROM", _Db.Log[1]);
            // The key column FlowId is aliased KeyID for the TOP layers.
            Assert.Contains("(SELECT TOP " + inner + " * FROM (select a.FlowId as KeyID ", _Db.Log[1]);
            // The page query starts with the entity's own select list, followed by two spaces
            // before "from".
            Assert.StartsWith(EntrySelect.Substring(0, EntrySelect.IndexOf(" from ")) + "  from TestSheetEntry a", _Db.Log[1]);
        }

        [Fact]
        public void PagerKeepsNamedParameters()
        {
            DbContext context = _Db.NewContext();
            // Answers the count that Convert runs itself, so it is Log[0]; the paged read that
            // follows is Log[1].
            _Db.Results.Enqueue(3);
            SqlTable table = new SqlTable("select * from (select Id, OperDate from Promotion where OperId = @UserId) a where 1=1 order by a.OperDate desc ",
                new[] { new System.Data.SqlClient.SqlParameter("@UserId", "u1") }, "Id");

            SqlTable paged = new AutoPagerByTop(context).Convert(table, new Pager { Index = 0, Size = 10 });
            // Running the paged table shows that @UserId is still passed to the command and is
            // still referenced in the inner query.
            context.GetRecordReader(paged);

            Assert.EndsWith("| @UserId=u1", _Db.Log[1]);
            Assert.Contains("OperId = @UserId", _Db.Log[1]);
        }

        // The count keeps a subquery's order by; a DESC sort in capitals is reversed for the TOP
        // layers like a lowercase one.
        [Fact]
        public void PagerCountsToTheOuterOrderByAndReadsACapitalDescSort()
        {
            DbContext context = _Db.NewContext();
            _Db.Results.Enqueue(30);
            // The subquery has its own "top 100 … order by Id"; the outer query sorts by a.Name
            // DESC.
            SqlTable table = new SqlTable("select * from (select top 100 Id, Name from Item order by Id) a where 1=1 order by a.Name DESC", null, "Id");

            SqlTable paged = new AutoPagerByTop(context).Convert(table, new Pager { Index = 1, Size = 10 });

            // Only the outer order by is removed for the count; the subquery's order by stays in
            // place.
            Assert.Equal("select count(*)  from (select top 100 Id, Name from Item order by Id) a where 1=1", _Db.Log[0]);
            // In the paged SQL the sort column appears as alias f0, followed by KeyID, inside the
            // layer named t.
            Assert.Contains("ORDER BY f0 desc,KeyID) as t", paged.Sql);
        }
    }
}
