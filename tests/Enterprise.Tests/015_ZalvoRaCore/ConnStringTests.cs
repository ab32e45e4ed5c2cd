using System;
using ZalvoRa.Core;
using Xunit;

namespace Enterprise.Tests.ZalvoRaCoreTests
{
    public class ConnStringTests
    {
        [Fact]
        public void PlainConnStringIsPreparedForTheDal()
        {
            Assert.Equal("Data Source=127.0.0.1;Initial Catalog=Shop;User ID=sa;Pwd=x;",
                FileOperUtil.DecryConnString("Provider=SQLOLEDB;Data Source=127.0.0.1;Initial Catalog=Shop_test;User ID=sa;Pwd=x;", true));
            Assert.Equal("0", StreamUtil.Decrypt("0", "12345679"));
        }

        [Fact]
        public void EncryptedPartIsRefusedNotDecoded()
        {
            Assert.Throws<NotSupportedException>(() =>
                FileOperUtil.DecryConnString("Data Source=127.0.0.1;User ID=sa;Pwd={q1w2e3r4t5y6u7i8o9p0aQ==};", true));
            Assert.Throws<NotSupportedException>(() => StreamUtil.Decrypt("q1w2e3r4t5y6u7i8o9p0aQ==", "12345679"));
        }
    }
}
