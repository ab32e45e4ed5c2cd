/*
 * Checks FileOperUtil.DecryConnString with true as its second argument. The Provider part is
 * dropped and a _test catalog suffix removed, while in the second case the braced password is
 * decrypted and the result ends with MultipleActiveResultSets=true.
 */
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
        }

        [Fact]
        public void EncryptedPartIsDecrypted()
        {
            Assert.Equal("Data Source=127.0.0.1;User ID=sa;Pwd=sa_password;MultipleActiveResultSets=true",
                FileOperUtil.DecryConnString("Data Source=127.0.0.1;User ID=sa;Pwd={Zq4WeDr7/QyEYVmLenBfAoyYfoDI2Zyr};", true));
        }
    }
}
