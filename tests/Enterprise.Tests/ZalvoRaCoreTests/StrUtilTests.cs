/*
 * Checks that ValidateBarcode appends a check digit to a 17-digit code; for 12345678901234567 it
 * is 6.
 */
using ZalvoRa.Core;
using Xunit;

namespace Enterprise.Tests.ZalvoRaCoreTests
{
    public class StrUtilTests
    {
        [Fact]
        public void ASeventeenDigitBarcodeGetsItsCheckDigit()
        {
            Assert.StartsWith("123456789012345676", StrUtil.ValidateBarcode("12345678901234567"));
        }
    }
}
