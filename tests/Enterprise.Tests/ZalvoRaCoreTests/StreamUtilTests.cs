/*
 * Round-trips a fixed text through StreamUtil's DES with a fixed key, then checks how Decrypt
 * fails on input that is not its own output.
 */
using System;
using System.Security.Cryptography;
using ZalvoRa.Core;
using Xunit;

namespace Enterprise.Tests.ZalvoRaCoreTests
{
    public class StreamUtilTests
    {
        // The form of the project's own DES (OnlineController.Encrypt): the key made 8 characters
        // ("YOUR_KEY" as "YOUR$KEY"), Unicode in, Base64 out.
        [Fact]
        public void EncryptIsTheProjectsDesAndDecryptReadsItBack()
        {
            Assert.Equal("Zq8GpLs1/ObTNYnJlhEeKhpNloOZ8Eli", StreamUtil.Encrypt("sa_password", "YOUR_KEY"));
            Assert.Equal("sa_password", StreamUtil.Decrypt("Zq8GpLs1/ObTNYnJlhEeKhpNloOZ8Eli", "YOUR_KEY"));
        }

        [Fact]
        public void DecryptRefusesPlainTextAndAnotherKeysCipher()
        {
            // The text is not Base64, so decoding fails before any decryption.
            Assert.Throws<FormatException>(() => StreamUtil.Decrypt("1001&1001&try1&2099-01-01", "CHANGEME"));
            // Valid Base64 from another key is rejected by the cipher rather than returning
            // garbled text.
            Assert.Throws<CryptographicException>(() => StreamUtil.Decrypt("Zq8GpLs1/ObTNYnJlhEeKhpNloOZ8Eli", "CHANGEME"));
            // Empty input comes back empty, without an exception.
            Assert.Equal("", StreamUtil.Decrypt("", "CHANGEME"));
        }
    }
}
