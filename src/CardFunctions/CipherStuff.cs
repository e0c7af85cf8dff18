using System.Security.Cryptography;

namespace CCCT_CardFunctions
{
    /// <summary>
    /// AES-128 in CBC mode with zero padding to whole 16-byte blocks, for the keys kept in a card
    /// file and for the export to the integrated system. Decrypting strips no padding, and a wrong
    /// key gives wrong bytes rather than an error.
    /// </summary>
    public static class CipherStuff
    {
        public static byte[] EncryptAES(byte[] data, byte[] key, byte[] iv)
        {
            using (Aes aes = CreateAes(key, iv))
            {
                return Transform(aes.CreateEncryptor(), data);
            }
        }

        public static byte[] DecryptAES(byte[] data, byte[] key, byte[] iv)
        {
            using (Aes aes = CreateAes(key, iv))
            {
                return Transform(aes.CreateDecryptor(), data);
            }
        }

        private static Aes CreateAes(byte[] key, byte[] iv)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.Zeros;
            aes.Key = key;
            aes.IV = iv;
            return aes;
        }

        private static byte[] Transform(ICryptoTransform transform, byte[] data)
        {
            using (transform)
            {
                if (data.Length == 0)
                {
                    return data;
                }
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
