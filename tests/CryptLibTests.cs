/*
 * Tests that TEA string encryption round-trips and that it refuses an empty key.
 */
using System;
using CryptLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UGALib.Tests
{
    public class CryptLibTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBack()
        {
            TeaEncrypt tea = new TeaEncrypt();
            // Covers texts of several lengths and with non-ASCII characters. Each must encrypt to
            // something different and decrypt back with the same key.
            foreach (string str in new[] { "a", "ab", "odd text", "even tex", "COM3;9600;8N1", "µ", "Größe 5 µbar" })
            {
                string strCipher = tea.EncryptString(str, "secret");
                Assert.NotEqual(str, strCipher);
                Assert.Equal(str, tea.Decrypt(strCipher, "secret"));
            }
            // An empty text gives an empty cipher text.
            Assert.Equal("", tea.EncryptString("", "secret"));
        }

        [Fact]
        public void EmptyKeyIsRefused()
        {
            Assert.Throws<ArgumentException>(() => new TeaEncrypt().EncryptString("data", ""));
        }
    }
}
