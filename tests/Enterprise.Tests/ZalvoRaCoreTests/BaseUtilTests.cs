/*
 * Pins down how BaseUtil turns loosely typed database values into strings, numbers, dates and
 * flags. It also covers comparing doubles to a number of decimal places, packing a key and value
 * into one string, putting a database name into a connection string, and finding week and month
 * bounds.
 */
using System;
using ZalvoRa.Core;
using Xunit;

namespace Enterprise.Tests.ZalvoRaCoreTests
{
    public class BaseUtilTests
    {
        [Fact]
        public void EmptyValuesConvertToDefaults()
        {
            // DBNull, null and whitespace-only input yield empty text, zero, the given fallback,
            // DateTime.MinValue or false rather than throwing.
            Assert.Equal("", BaseUtil.VarToStr(DBNull.Value));
            Assert.Equal("a", BaseUtil.VarToStr("  a "));
            Assert.Equal(0, BaseUtil.VarToFloat(" "));
            Assert.Equal(-1, BaseUtil.VarToInt(DBNull.Value, -1));
            Assert.Equal(DateTime.MinValue, BaseUtil.VarToDate(null));
            Assert.False(BaseUtil.VarToBool(null));
        }

        [Fact]
        public void FlagsAndFormatsFollowTheStoredText()
        {
            Assert.True(BaseUtil.VarToBool("1"));
            Assert.False(BaseUtil.VarToBool("0"));
            Assert.Equal("0", BaseUtil.VarToStr(null, "0"));
            Assert.Equal("0.500", BaseUtil.VarToStr(0.25 * 2, "0.000"));
            // The test expects 2.345 at two digits to come back as 2.35, while non-numeric text
            // for an int still throws.
            Assert.Equal(2.35, BaseUtil.VarToFloat("2.345", 2));
            Assert.Throws<FormatException>(() => BaseUtil.VarToInt("abc"));
        }

        [Theory]
        [InlineData(0.00004, 0, 4, true)]
        [InlineData(0.0001, 0, 4, false)]
        [InlineData(1.004, 1.0, 2, true)]
        public void DequalComparesToThePrecision(double a, double b, int digits, bool equal)
        {
            // Per the cases, 0.00004 equals 0 at 4 digits while 0.0001 does not, and 1.004 equals
            // 1.0 at 2 digits.
            Assert.Equal(equal, BaseUtil.Dequal(a, b, digits));
        }

        [Fact]
        public void EncodedKeyDecodesBackAndPlainTextPassesThrough()
        {
            string encoded = BaseUtil.EncodeKey("001", "总店");
            Assert.Equal("001", BaseUtil.DecodeKeyAsStr(encoded));
            Assert.Equal("总店", BaseUtil.DecodeValueAsStr(encoded));
            // Text that was never encoded passes through DecodeKeyAsStr unchanged, and the call
            // also works as an extension method.
            Assert.Equal("001", "001".DecodeKeyAsStr());
        }

        [Fact]
        public void DbNamePlaceholderIsReplacedLiterally()
        {
            // The dollar sign stays as typed, so the name is not read as a regex substitution such
            // as a group reference.
            Assert.Equal("Initial Catalog=a$1b;", BaseUtil.ReplaceDbNameInConnStr("Initial Catalog={dbname};", "a$1b"));
        }

        [Fact]
        public void WeekRunsFromMondayToSundayEvening()
        {
            DateTime thursday = new DateTime(2024, 5, 16, 15, 0, 0);
            // The Thursday's week starts at midnight on Monday the 13th and ends at 23:59:59 on
            // Sunday the 19th; a February date in leap-year 2024 ends on the 29th.
            Assert.Equal(new DateTime(2024, 5, 13), BaseUtil.GetTimeStartByType("Week", thursday));
            Assert.Equal(new DateTime(2024, 5, 19, 23, 59, 59), BaseUtil.GetTimeEndByType("Week", thursday));
            Assert.Equal(new DateTime(2024, 2, 29, 23, 59, 59), BaseUtil.GetTimeEndByType("Month", new DateTime(2024, 2, 10)));
        }
    }
}
