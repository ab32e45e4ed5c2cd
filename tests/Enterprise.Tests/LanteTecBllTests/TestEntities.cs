/*
 * Defines the entity types whose attributes the EntitySession tests turn into SQL.
 * TestEntityGlobal names the dictionary table that "Dict:" joins read. TestSheet carries joins, a
 * user filter, and derived, calculated and info-only fields, with TestSheetEntry as its child
 * list. The three tree types let a leaf change parent, and NoKeyRow has no key.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace Enterprise.Tests.LanteTecBllTests
{
    // Record types shaped like those of 024 PelmeRaModel: a sheet with joins, a lookup list, a
    // derived and a calculated field, a child list, and a type with no key.
    public class TestEntityGlobal : EntityGlobal
    {
        public TestEntityGlobal()
        {
            // Table, type column, id column and name column for dictionary lookups; they produce
            // the DictTable subselect in the expected SQL.
            SetDictSourceTable("DictTable", "DictType", "OptionId", "OptionName");
        }
    }

    [Desc("测试单"), Table("TestSheet"), OrderBy(" a.OperDate desc ")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId
                   left join Dict:PayWay d on d.Id = a.PayWay")]
    [UserFilter("a.BranchId;a.DCBranchId:a.ApproveFlag='1'")]
    public class TestSheet : Entity
    {
        [PK, Desc("单据编号")]
        public string Id { get; set; }
        public string BranchId { get; set; }
        public string OperId { get; set; }
        /// <summary>
        /// Read through the Operator join and never written by insert or update.
        /// </summary>
        [Desc("制单人"), Derive("b.Name")]
        public string OperName { get; set; }
        /// <summary>
        /// Stored as '1' or '0': "1" reads as true, and true is written as 1.
        /// </summary>
        [Desc("审核状态"), CharBool]
        public bool ApproveFlag { get; set; }
        [Column("SheetAmt")]
        public double Amount { get; set; }
        public DateTime OperDate { get; set; }
        /// <summary>
        /// Selected by Load but not by list queries; it is still written on insert.
        /// </summary>
        [OnlyInfo]
        public string Memo { get; set; }
        /// <summary>
        /// Appears in no SQL at all.
        /// </summary>
        [Calc]
        public string Describe { get; set; }

        [OneToMany("SheetId")]
        public List<TestSheetEntry> Details
        {
            // The child list is kept under the name "Details". On insert each child's SheetId is
            // taken from this sheet's Id.
            get { return GetChildren<TestSheetEntry>("Details"); }
        }
    }

    [Table("TestSheetEntry")]
    [Join("Unit", "c", "c.Id = b.UnitId"), Join("Item", "b", "b.Id = a.ItemId")]
    public class TestSheetEntry : Entity
    {
        [PK]
        public int FlowId { get; set; }
        public string SheetId { get; set; }
        public string ItemId { get; set; }
        [Derive("c.Name")]
        public string UnitName { get; set; }
        /// <summary>
        /// A null column reads as null, not 0.
        /// </summary>
        [AllowNull]
        public double? NewPrice { get; set; }
        /// <summary>
        /// Selected as an empty string, which reads back as 0.
        /// </summary>
        [Derive("''")]
        public double StockQty { get; set; }
    }

    [DictTable]
    public class PayWay : Entity
    {
        [PK]
        public string Id { get; set; }
        [Title]
        public string Name { get; set; }
    }

    // Three levels of one-to-many, so a leaf can move from one bough to another.
    [Table("TestTree")]
    public class TestTree : Entity
    {
        [PK]
        public string Id { get; set; }
        [OneToMany("TreeId")]
        public List<TestBough> Boughs { get { return GetChildren<TestBough>("Boughs"); } }
    }

    [Table("TestBough")]
    public class TestBough : Entity
    {
        [PK]
        public string Id { get; set; }
        public string TreeId { get; set; }
        [OneToMany("BoughId")]
        public List<TestLeaf> Leaves { get { return GetChildren<TestLeaf>("Leaves"); } }
    }

    [Table("TestLeaf")]
    public class TestLeaf : Entity
    {
        [PK]
        public string Id { get; set; }
        public string BoughId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Having no [PK], it makes ListAll throw "NoKeyRow has no PK field".
    /// </summary>
    public class NoKeyRow : Entity
    {
        public string Name { get; set; }
    }
}
