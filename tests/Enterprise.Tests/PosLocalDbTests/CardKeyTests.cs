using Xunit;

namespace Enterprise.Tests.PosLocalDbTests
{
    public class CardKeyTests
    {
        /// <summary>
        /// A card number of 28 characters or more is looked up by its key, f_encrypt_str under its
        /// last 8: the POS (VipDao.Sn_Encrypt, MiraRen's DataProtection) and the back office
        /// (VipMBiz.Sn_Encrypt, ZalvoRa.Core.StreamUtil) make the same key.
        /// </summary>
        [Theory]
        [InlineData("1234567890123456789012345678")]
        [InlineData("卡号1234567890123456789012345678")]
        public void PosAndBackOfficeMakeTheSameCardKey(string sn)
        {
            string key = sn.Substring(sn.Length - 8);
            Assert.Equal(MiraRen.StreamUtil.f_encrypt_str(sn, key), ZalvoRa.Core.StreamUtil.f_encrypt_str(sn, key));
        }
    }
}
