/*
 * ValidateBarcode appends a check digit to a 17-digit code, and the expected value fixes that
 * digit as 6.
 */
using PelmeRa.Web;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebStartTests
{
    public class CommonUtilTests
    {
        [Fact]
        public void ASeventeenDigitBarcodeGetsItsCheckDigit()
        {
            Assert.StartsWith("123456789012345676", CommonUtil.ValidateBarcode("12345678901234567"));
        }
    }
}
