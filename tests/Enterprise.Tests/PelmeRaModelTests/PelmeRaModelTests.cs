/*
 * Checks the SQL that the PelmeRa entity mappings build, and the values they bind, by running
 * loads and inserts through an EntitySession whose database is a RecordingDriver. Each test makes
 * a fresh driver and queues the DataTables that reads should return. It then calls Session(db) and
 * inspects db.Commands, which lists commands in the order the session created them. A read with
 * nothing queued gets an empty table. Session constructs a new PelmeRaEntityGlobal on every call
 * before it binds the SQL Server adapter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Bll;
using LanteTec.Dal;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Model.BaseInfo;
using Xunit;

namespace Enterprise.Tests.PelmeRaModelTests
{
    /// <summary>
    /// The PelmeRa records run through the LanteTec session as the program joins them
    /// (PelmeRaEntityGlobal, MSSQLSERVERSqlAdapter, DbContext); the database is a driver that keeps
    /// each command and answers with the tables queued for it. EntityGlobal.Instance is the last
    /// global made, so tests that make one share the "EntityGlobal" collection and run in turn.
    /// </summary>
    [Collection("EntityGlobal")]
    public class PelmeRaModelTests
    {
        [Fact]
        public void LoadingAPurchaseOrderJoinsItsLookupsAndReadsItsLines()
        {
            // The master read takes the first queued table: one row of 60 columns whose first
            // value is the key, the rest DBNull. The detail read takes the second: one row whose
            // first two values are 7.0 and the key, and the last assertion expects 7.0 back as the
            // single line's FlowId.
            var db = new RecordingDriver();
            db.Answers.Enqueue(Rows(60, "PO0001"));
            db.Answers.Enqueue(Rows(80, 7.0, "PO0001"));
            PurchaseOrder order = Session(db).Load<PurchaseOrder>("PO0001");

            // Commands[0] is the master select. Its text is matched in pieces because it holds the
            // full column list and every lookup join, and the key must arrive as the bound @Id
            // parameter rather than inside the text.
            string master = db.Commands[0].CommandText;
            Assert.Contains("a.Id as Id", master);
            Assert.Contains("z.SheetName as TypeName", master);
            Assert.Contains("from PurchaseOrder a  left join Operator b on b.Id = a.OperId", master);
            Assert.Contains("left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'SaleWay') x on x.Id = a.SaleWay", master);
            // TsStatus is derived in code from ApproveFlag (see the last test), so it must not
            // appear among the selected columns.
            Assert.DoesNotContain("TsStatus", master);
            Assert.EndsWith("where a.Id =@Id ", master);
            Assert.Equal("PO0001", ((SqlParameter)db.Commands[0].Parameters[0]).Value);

            // Commands[1] is the detail read for the loaded sheet. It is keyed by SheetId with the
            // same value and ordered by Sequence, so lines come back in entry order.
            string lines = db.Commands[1].CommandText;
            Assert.Contains("from PurchaseOrderEntry a  left join Item b on b.Id = a.ItemId", lines);
            Assert.EndsWith("where a.SheetId = @SheetId order by a.Sequence", lines);
            Assert.Equal("PO0001", ((SqlParameter)db.Commands[1].Parameters[0]).Value);

            Assert.Equal("PO0001", order.Id);
            Assert.Equal(7.0, order.Details.Single().FlowId);
        }

        [Fact]
        public void InsertingAnItemClsWritesCharBoolsAsTextAndLeavesOutCalcAndDerivedFields()
        {
            var db = new RecordingDriver();
            // ScopeId and PName are filled in so the test can show they are still left out of the
            // insert's column list.
            var cls = new ItemCls { Id = "01", Name = "Food", BottomClsFlag = true, PosSale = false, ScopeId = "S1", PName = "Top" };
            Session(db).Insert(cls);

            // Insert first issues a select by Id, which becomes Commands[0], and only then the
            // insert, which becomes Commands[1].
            Assert.Contains("from ItemCls a left outer join ItemCls p on p.id = a.ParentId where a.Id =@Id", db.Commands[0].CommandText);
            string insert = db.Commands[1].CommandText;
            Assert.StartsWith("insert into ItemCls (Id,Name,ParentId,", insert);
            Assert.DoesNotContain("ScopeId", insert);
            Assert.DoesNotContain("PName", insert);
            // Parameters are read by name so the check does not depend on column order. The bools
            // true and false are bound as the strings "1" and "0".
            var ps = db.Commands[1].Parameters.Cast<SqlParameter>().ToDictionary(p => p.ParameterName, p => p.Value);
            Assert.Equal("1", ps["@BottomClsFlag"]);
            Assert.Equal("0", ps["@PosSale"]);
        }

        [Fact]
        public void ACustomerSheetStatusIsReadFromTheCustomerStatusTable()
        {
            var db = new RecordingDriver();
            // Nothing is queued, so the read gets an empty table; only the command text matters
            // here.
            Session(db).Load<CustSheetStatus>("XS0001");

            Assert.Contains(" from CustSheetStatus a ", db.Commands[0].CommandText);
        }

        [Fact]
        public void SheetStatusesNameTheirReceiptPaymentFlagFromTheFlagDictionary()
        {
            var db = new RecordingDriver();
            Session(db).Load<CustSheetStatus>("XS0001");
            Session(db).Load<SupSheetStatus>("PI0001");
            Session(db).Load<AlliedShopSheetStatus>("AY0001");
            Session(db).Load<VipCreditStatus>("VC0001");

            // Each of the four status types issues one command here, and every one must select the
            // flag name through the RPFlag dictionary joined as alias r.
            Assert.All(db.Commands, c => Assert.Contains("r.Name as RPFlagName", c.CommandText));
            Assert.All(db.Commands, c => Assert.Contains("'RPFlag') r on r.Id = a.RPFlag", c.CommandText));
        }

        [Fact]
        public void SettingCategoriesAreReadFromTheCategoryTable()
        {
            var db = new RecordingDriver();
            Session(db).Load<SysSettingCls>("01");

            Assert.Contains(" from SysSettingCls a ", db.Commands[0].CommandText);
        }

        [Fact]
        public void AnItemMappingTakesCategoryAndUnitFromTheItem()
        {
            var db = new RecordingDriver();
            Session(db).Load<PelmeRa.Model.SysManagement.ItemRelation>("T1");

            Assert.Contains("left join ItemCls d on d.Id = b.ItemClsId", db.Commands[0].CommandText);
            Assert.Contains("left join Unit c on c.Id = b.UnitId", db.Commands[0].CommandText);
        }

        [Fact]
        public void APlanLineJoinsTheEntriesAndGiftOfItsScheme()
        {
            var db = new RecordingDriver();
            // The key here is the number 1.0 rather than a sheet code.
            Session(db).Load<PelmeRa.Model.Vip.RechargeSchemePlanEntry>(1.0);

            Assert.Contains("left join RechargeSchemeEntry d on d.SheetId=a.SchemeId", db.Commands[0].CommandText);
            // TOP 1 keeps the gift lookup to one value per row, even when a scheme has several
            // gifts.
            Assert.Contains("(SELECT TOP 1 FlowId FROM RechargeSchemeGifts WHERE SchemeId = a.SchemeId)", db.Commands[0].CommandText);
        }

        [Fact]
        public void CostAdjustLinesAssignedToTheSheetAreInsertedWithIt()
        {
            var db = new RecordingDriver();
            var sheet = new ReceivingCostAdjust { Id = "RA0001" };
            // The line sets only ItemId, so the later check shows that the header's Id is what
            // gets bound to the line's @SheetId.
            sheet.Details = new List<ReceivingCostAdjustEntry> { new ReceivingCostAdjustEntry { ItemId = "I1" } };
            Session(db).Insert(sheet);

            // Assert.Single also fails if the line is inserted more than once.
            IDbCommand line = Assert.Single(db.Commands, c => c.CommandText.StartsWith("insert into ReceivingCostAdjustEntry"));
            Assert.Equal("RA0001", ((SqlParameter)line.Parameters["@SheetId"]).Value);
        }

        [Fact]
        public void AnApprovedSalesOrderWithoutValidityDateIsInEffect()
        {
            // ApproveFlag is set and no validity date is given, so TsStatus is expected to be
            // exactly the status text shown.
            Assert.Equal("已生效", new SalesOrder { ApproveFlag = true }.TsStatus);
        }

        private static EntitySession Session(RecordingDriver db)
        {
            // This is constructed only for its side effect: EntityGlobal.Instance becomes this
            // newest global, which is why the class belongs to the EntityGlobal collection.
            new PelmeRaEntityGlobal();
            var session = new EntitySession(new DbContext(db, null));
            // The SQL Server adapter is bound before the session is handed out, so every statement
            // the tests inspect is built in its dialect.
            session.BindSqlAdapter(new MSSQLSERVERSqlAdapter());
            return session;
        }

        /// <summary>One row of the given width: the leading values, then nulls.</summary>
        private static DataTable Rows(int width, params object[] leading)
        {
            // Columns are typed object so that any value fits. For example, Rows(80, 7.0,
            // "PO0001") gives c0=7.0, c1="PO0001" and c2 to c79 as DBNull.
            var table = new DataTable();
            for (int i = 0; i < width; i++)
            {
                table.Columns.Add("c" + i, typeof(object));
            }
            object[] row = new object[width];
            for (int i = 0; i < width; i++)
            {
                row[i] = i < leading.Length ? leading[i] : DBNull.Value;
            }
            table.Rows.Add(row);
            return table;
        }

        /// <summary>
        /// Stands in for the database driver. Connections report Open without connecting, every
        /// command created is recorded, and non-queries report one row affected. Scalars return
        /// null, and transactions and paged data sets throw NotSupportedException.
        /// </summary>
        private class RecordingDriver : IDbDriver
        {
            public readonly List<IDbCommand> Commands = new List<IDbCommand>();
            public readonly Queue<DataTable> Answers = new Queue<DataTable>();
            public void DeriveParameters(IDbCommand cmd) { }
            public DataSet GetDataSet(IDbCommand cmd, int startIndex, int pageSize) { throw new NotSupportedException(); }
            public IDbConnection CreateConnection(string connectionString) { return new Connection(this); }
            public bool UseParamName() { return true; }

            private class Connection : IDbConnection
            {
                private readonly RecordingDriver _Db;
                public Connection(RecordingDriver db) { _Db = db; }
                public string ConnectionString { get; set; }
                public int ConnectionTimeout { get { return 0; } }
                public string Database { get { return ""; } }
                public ConnectionState State { get { return ConnectionState.Open; } }
                public IDbTransaction BeginTransaction() { throw new NotSupportedException(); }
                public IDbTransaction BeginTransaction(IsolationLevel il) { throw new NotSupportedException(); }
                public void ChangeDatabase(string databaseName) { }
                public void Close() { }
                public void Open() { }
                public void Dispose() { }
                public IDbCommand CreateCommand() { return new Command(_Db); }
            }

            private class Command : IDbCommand
            {
                private readonly RecordingDriver _Db;
                private readonly IDataParameterCollection _Parameters = new SqlCommand().Parameters;
                /// <summary>
                /// A command registers itself when it is constructed, so Commands lists every
                /// command in creation order, whether or not it is executed.
                /// </summary>
                public Command(RecordingDriver db) { _Db = db; db.Commands.Add(this); }
                public IDbConnection Connection { get; set; }
                public IDbTransaction Transaction { get; set; }
                public string CommandText { get; set; }
                public int CommandTimeout { get; set; }
                public CommandType CommandType { get; set; }
                public IDataParameterCollection Parameters { get { return _Parameters; } }
                public UpdateRowSource UpdatedRowSource { get; set; }
                public void Cancel() { }
                public IDbDataParameter CreateParameter() { return new SqlParameter(); }
                public int ExecuteNonQuery() { return 1; }
                /// <summary>
                /// Each reader call takes the next queued table in order. Once the queue is empty,
                /// reads get an empty table instead of failing.
                /// </summary>
                public IDataReader ExecuteReader() { return (_Db.Answers.Count > 0 ? _Db.Answers.Dequeue() : new DataTable()).CreateDataReader(); }
                public IDataReader ExecuteReader(CommandBehavior behavior) { return ExecuteReader(); }
                public object ExecuteScalar() { return null; }
                public void Prepare() { }
                public void Dispose() { }
            }
        }
    }
}
