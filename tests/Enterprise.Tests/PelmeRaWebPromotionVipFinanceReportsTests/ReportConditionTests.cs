/*
 * Checks how ReportController.GetFullFilter turns a report's JSON condition list into one SQL
 * where-fragment. Each test passes a conditions array as a string under QueryParam and checks the
 * exact text returned. The cases cover quoting, multi-value lists, numeric compares, fields
 * flagged as non-filter, a date span with one end open, and numeric conditions that are dropped
 * entirely.
 */
using Newtonsoft.Json.Linq;
using PelmeRa.Web.Controllers;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebPromotionVipFinanceReportsTests
{
    /// <summary>
    /// ReportController.GetFullFilter: the report's query conditions become one SQL filter.
    /// </summary>
    public class ReportConditionTests
    {
        /// <summary>
        /// The conditions go in as the string value of QueryParam, not as a nested array, so the
        /// controller has to parse that string itself.
        /// </summary>
        private static string Filter(string condis)
        {
            return new ReportController().GetFullFilter(JObject.Parse("{\"QueryParam\":" + JsonString(condis) + "}"));
        }

        /// <summary>
        /// JValue serialises the text as a JSON string literal, escaping its inner quotes, so the
        /// array can be embedded in the outer object.
        /// </summary>
        private static string JsonString(string s) { return new JValue(s).ToString(Newtonsoft.Json.Formatting.None); }

        [Fact]
        public void FilterFieldsAreJoinedAndQuoted()
        {
            string sql = Filter("[{\"ParamName\":\"BranchId\",\"ParamType\":\"PickBox\",\"DefaultValue\":\"[00'1]总店\",\"IsFilterField\":true},"
                + "{\"ParamName\":\"VipClsId\",\"ParamType\":\"MultiPickBox\",\"DefaultValue\":\"[01;02]金卡;银卡\",\"IsFilterField\":true},"
                + "{\"ParamName\":\"Amt\",\"ParamType\":\"FilterNum\",\"Param\":\">=\",\"DefaultValue\":\"10\",\"IsFilterField\":true},"
                + "{\"ParamName\":\"Memo\",\"ParamType\":\"Text\",\"DefaultValue\":\"x\",\"IsFilterField\":false}]");
            // The quote in 00'1 is doubled, so it is escaped. Only the bracketed codes are used
            // and the display text after them is ignored. The two codes 01 and 02 are split on the
            // semicolon into an in-list. Memo is left out because IsFilterField is false.
            Assert.Equal("a.[BranchId] like '00''1' and a.[VipClsId] in ('01','02') and a.[Amt]>=10", sql);
        }

        [Fact]
        public void DateSpanWithAnOpenEndKeepsOnlyTheGivenBound()
        {
            // The empty part after the semicolon adds no upper bound. The given day gets a
            // midnight time and the condition is wrapped in parentheses.
            Assert.Equal("(a.[SaleDate]>='2024-01-01 00:00:00')",
                Filter("[{\"ParamName\":\"SaleDate\",\"ParamType\":\"DateSpan\",\"DefaultValue\":\"2024-01-01;\",\"IsFilterField\":true}]"));
        }

        [Fact]
        public void NumberFilterWithoutACompareSymbolOrNumberIsDropped()
        {
            // Neither condition survives. The symbol "=0 or 1" is not a plain compare, and
            // "1;drop" is not a number. With nothing left, the filter is null, not an empty
            // string.
            Assert.Null(Filter("[{\"ParamName\":\"Amt\",\"ParamType\":\"FilterNum\",\"Param\":\"=0 or 1\",\"DefaultValue\":\"10\",\"IsFilterField\":true},"
                + "{\"ParamName\":\"Qty\",\"ParamType\":\"FilterNum\",\"Param\":\">\",\"DefaultValue\":\"1;drop\",\"IsFilterField\":true}]"));
        }
    }
}
