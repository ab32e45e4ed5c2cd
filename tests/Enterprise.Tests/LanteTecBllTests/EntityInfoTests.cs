/*
 * Checks the EntityInfo that LanteTec builds from a record type's attributes: table name, key
 * field, which properties count as fields, their source columns and expressions, and one-to-many
 * relations, then how field values convert to and from column values. TestSheet's EntityInfo comes
 * from a TestEntityGlobal built for each test, while PayWay and TestSheetEntry are looked up
 * through EntityGlobal.Instance.
 */
using System;
using LanteTec.Model;
using Xunit;

namespace Enterprise.Tests.LanteTecBllTests
{
    // 006 LanteTec: what the attributes of a record type make of its fields and values.
    public class EntityInfoTests
    {
        private readonly EntityInfo _Sheet = new TestEntityGlobal().GetEntityInfo(typeof(TestSheet));

        [Fact]
        public void AttributesDecideWhereAFieldIsReadAndWritten()
        {
            Assert.Equal("TestSheet", _Sheet.SourceTable);
            Assert.Equal("Dict:PayWay", EntityGlobal.Instance.GetEntityInfo(typeof(PayWay)).SourceTable);
            Assert.Equal("Id", _Sheet.PKField.Name);
            Assert.Null(_Sheet.FindField("PageName"));   // Entity's own properties are no columns
            // OperName has no column of its own but an expression on the joined alias b, so
            // SourceColumn is null and only SourceColumnExpr is set.
            Assert.Equal(new object[] { null, "b.Name" }, new object[] { _Sheet.GetField("OperName").SourceColumn, _Sheet.GetField("OperName").SourceColumnExpr });
            // 'amount' and 'Amount' reach the same field, so names are matched without regard to
            // case; it maps to column SheetAmt with expression 'a.SheetAmt' on alias a.
            Assert.Equal(new object[] { "SheetAmt", "a.SheetAmt" }, new object[] { _Sheet.GetField("amount").SourceColumn, _Sheet.GetField("Amount").SourceColumnExpr });
            // Describe has neither a column nor an expression.
            Assert.Equal(new object[] { null, null }, new object[] { _Sheet.GetField("Describe").SourceColumn, _Sheet.GetField("Describe").SourceColumnExpr });
            // Assert.Single fails unless there is exactly one relation, here the entries linked
            // through SheetId.
            EntityRelationInfo details = Assert.Single(_Sheet.Relations);
            Assert.Equal("SheetId", details.OneToMany_FK);
            Assert.Equal(typeof(TestSheetEntry), details.RelationClass.InternalType);
            // GetField throws for an unknown name, while FindField returns null.
            Assert.Throws<Exception>(() => _Sheet.GetField("Nothing"));
        }

        [Fact]
        public void ValuesTurnIntoColumnValuesAndBack()
        {
            TestSheet sheet = new TestSheet { ApproveFlag = true };
            EntityFieldInfo flag = _Sheet.GetField("ApproveFlag");
            // true is written as the text '1', and SetDbValue turns '0' back into false.
            Assert.Equal("1", flag.GetDbValue(sheet));
            // An unset OperDate goes to the database as DBNull.Value.
            Assert.Equal(DBNull.Value, _Sheet.GetField("OperDate").GetDbValue(sheet));
            flag.SetDbValue(sheet, "0");
            Assert.False(sheet.ApproveFlag);

            EntityInfo entry = EntityGlobal.Instance.GetEntityInfo(typeof(TestSheetEntry));
            TestSheetEntry line = new TestSheetEntry { NewPrice = 3 };
            // DBNull clears the nullable NewPrice to null.
            entry.GetField("NewPrice").SetDbValue(line, DBNull.Value);
            Assert.Null(line.NewPrice);
            // A decimal 12.0 from the database is converted to the field's own type, giving 12.
            entry.GetField("FlowId").SetDbValue(line, 12.0m);
            Assert.Equal(12, line.FlowId);

            PayWay payWay = new PayWay { Id = "01", Name = "Cash" };
            // EncodedTitle is '[Id] Name', here '[01] Cash'.
            Assert.Equal("[01] Cash", payWay.EncodedTitle);
        }
    }
}
