/*
 * Covers how SqlUtil builds SQL text from values. Literals are quoted with doubled single quotes,
 * and and-clauses are appended to a filter passed by ref only when a value is given. A semicolon
 * list becomes an in clause, and dates are compared by day. It also checks DateUtil day comparison
 * and formatting, and how DbUtil merges rows that share a key.
 */
using System;
using System.Data;
using ZalvoRa.Core;
using Xunit;

namespace Enterprise.Tests.ZalvoRaCoreTests
{
    public class SqlUtilTests
    {
        [Fact]
        public void ValuesBecomeQuotedLiteralsThatCannotBeLeft()
        {
            // Each embedded quote is doubled, so the input stays inside one literal instead of
            // closing it and adding a condition.
            Assert.Equal("'x'' or ''1''=''1'", SqlUtil.GetSQLValue("x' or '1'='1"));
            Assert.Equal("'2.5'", SqlUtil.GetSQLValue(2.5));
            Assert.Equal("'2024-05-16 08:30:00.000'", SqlUtil.GetSQLValue(new DateTime(2024, 5, 16, 8, 30, 0)));
            Assert.Equal("'%a''b%'", ("%a'b%").CheckSQLStr());
        }

        [Fact]
        public void FiltersAreAppendedOnlyForGivenValues()
        {
            string sql = " 1=1 ";
            // An empty value adds nothing and a padded one is trimmed to '001'; an empty array
            // adds no in clause, and like values get wildcards on both sides or only at the end.
            SqlUtil.AndQSame(ref sql, "a.OperId", "");
            SqlUtil.AndQSame(ref sql, "a.BranchId", " 001 ");
            SqlUtil.AndQDoubleLike(ref sql, "a.Name", "O'K");
            SqlUtil.AndQLike(ref sql, "a.ItemClsId", "01");
            SqlUtil.AndIn(ref sql, "a.Status", new string[0]);
            Assert.Equal(" 1=1  and a.BranchId = '001' and a.Name like '%O''K%' and a.ItemClsId like '01%'", sql);
        }

        [Fact]
        public void OneOrManyIdsAndDayRanges()
        {
            string sql = "";
            // A trailing semicolon leaves no empty id, and a single id becomes an equality instead
            // of an in list.
            SqlUtil.AndOneOrManySql(ref sql, "a.BranchId", "001;002;");
            SqlUtil.AndOneOrManySql(ref sql, "a.SupplierId", "S1");
            SqlUtil.AndQSmallDate(ref sql, "a.operDate", "2024-01-01", "");
            Assert.Equal(" and a.BranchId in ('001','002') and a.SupplierId = 'S1'"
                + " and convert(char(10), a.operDate, 120) >= '2024-01-01'", sql);
            // With neither a start nor an end date the filter is the always-true 1=1.
            Assert.Equal(" 1=1 ", SqlUtil.GetDateFilter("a.ValidityDate", "", null));
        }

        [Fact]
        public void DayCompareIgnoresTheTime()
        {
            DateTime morning = new DateTime(2024, 5, 16, 8, 0, 0);
            // Ten hours later on the same day compares as 0, the next day as 1.
            Assert.Equal(0, DateUtil.Compare(TimeType.Day, morning.AddHours(10), morning));
            Assert.Equal(1, DateUtil.Compare(TimeType.Day, morning.AddDays(1), morning));
            Assert.Equal("2024-05-16 08:00:00", DateUtil.Format(morning));
        }

        [Fact]
        public void MergeRowsSumsRowsWithTheSameKey()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ItemId");
            dt.Columns.Add("Qty", typeof(double));
            dt.Rows.Add("A", 1.5);
            DataRow row = dt.NewRow();
            row["ItemId"] = "A";
            row["Qty"] = 2.0;
            // A key already in the table adds its Qty into that row, which is returned; a new key
            // is appended and null returned, so Qty sums 3.5 + 1.0 = 4.5.
            Assert.Same(dt.Rows[0], DbUtil.MergeRows(dt, row, "ItemId", "Qty"));
            row = dt.NewRow();
            row["ItemId"] = "B";
            row["Qty"] = 1.0;
            Assert.Null(DbUtil.MergeRows(dt, row, "ItemId", "Qty"));
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(4.5, DbUtil.SumTable(dt, "{0}", "Qty"));
        }
    }
}
