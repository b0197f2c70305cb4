using System;
using System.Security.Cryptography;
using System.Text;

namespace POSLibrary.Helpers
{
    /// <summary>
    /// Encrypts the secrets of the settings file (ACCESS_KEY, DATABASE_CONNECTION_STR, PASSWORD,
    /// NCR_API_PW): AES-256-CBC with PKCS7 padding, a key and IV fixed here, Base64 text. The same
    /// text comes from `openssl enc -aes-256-cbc -a -A -K &lt;Key hex&gt; -iv &lt;IV hex&gt;`.
    /// </summary>
    public static class CryptoGraphyHelper
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("lorlaVel-NCR-Store-Connector-Key");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("lorlaVel-IV-0001");

        private static byte[] Transform(byte[] data, bool encrypt)
        {
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (var transform = encrypt ? aes.CreateEncryptor(Key, IV) : aes.CreateDecryptor(Key, IV))
                    return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        public static string EncryptPlainTextToCipherText(string plainText)
        {
            return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(plainText ?? ""), true));
        }

        public static string DecryptCipherTextToPlainText(string cipherText)
        {
            return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(cipherText), false));
        }
    }
}
