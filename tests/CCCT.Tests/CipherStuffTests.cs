using System.Linq;
using CCCT_CardFunctions;
using Xunit;

namespace CCCT.Tests
{
    /// <summary>
    /// The cipher of the keys saved in a card file and of the export for the integrated system.
    /// </summary>
    public class CipherStuffTests
    {
        private static readonly byte[] Key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
        private static readonly byte[] IV = Enumerable.Range(101, 16).Select(i => (byte)i).ToArray();

        [Fact]
        public void KeyIsPaddedWithZerosToOneBlockAndComesBackWithThePadding()
        {
            byte[] cardKey = { 0xA1, 0xB2, 0xC3, 0xD4, 0xE5, 0xF6 };

            byte[] encrypted = CipherStuff.EncryptAES(cardKey, Key, IV);

            Assert.Equal(16, encrypted.Length);
            Assert.Equal(cardKey.Concat(new byte[10]), CipherStuff.DecryptAES(encrypted, Key, IV));
        }

        [Fact]
        public void WrongKeyGivesOtherBytesAndNoError()
        {
            byte[] passwordHash = Enumerable.Range(200, 16).Select(i => (byte)i).ToArray();
            byte[] encrypted = CipherStuff.EncryptAES(passwordHash, Key, IV);
            byte[] otherKey = Key.Reverse().ToArray();

            byte[] decrypted = CipherStuff.DecryptAES(encrypted, otherKey, IV);

            Assert.Equal(16, decrypted.Length);
            Assert.NotEqual(passwordHash, decrypted);
        }

        [Fact]
        public void NoKeyEncryptsToNothing()
        {
            Assert.Empty(CipherStuff.EncryptAES(new byte[0], Key, IV));
            Assert.Empty(CipherStuff.DecryptAES(new byte[0], Key, IV));
        }
    }
}
