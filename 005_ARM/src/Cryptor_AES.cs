/*
 * Encrypts and decrypts stored strings with AES, using a key hashed once from a fixed phrase. Enc
 * puts a fresh random IV in front of the ciphertext and Base64-encodes both; Dec takes the first
 * 16 bytes back as the IV and decrypts the rest. Null or empty input gives an empty string either
 * way.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ARM
{
    /// <summary>
    /// Шифрование строк, которые программа хранит (пароль в настройках, Schemas.xml, пароли
    /// web_users, RANDOM_STR): AES-256-CBC, ключ - SHA-256 собственной фразы, случайный вектор
    /// впереди шифротекста, результат в Base64.
    /// </summary>
    public static class Cryptor_AES
    {
        /// <summary>
        /// SHA-256 gives 32 bytes, so Aes gets a 256-bit key.
        /// </summary>
        private static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("ARM.Cryptor_AES/config-and-user-passwords"));

        public static string Enc(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                // A new IV per call makes equal texts encrypt differently.
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    // The CryptoStream must be disposed before ToArray so the final padded block
                    // is written.
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] b = Encoding.UTF8.GetBytes(text);
                        cs.Write(b, 0, b.Length);
                    }
                    // Example: 5 bytes of text pad to one 16-byte block, so 16 + 16 = 32 bytes, or
                    // 44 Base64 characters.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Расшифровка; строка, зашифрованная не этим ключом, даёт пустую строку
        /// (или исключение при throwOnError)
        /// </summary>
        public static string Dec(string text, bool throwOnError)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            try
            {
                byte[] data = Convert.FromBase64String(text);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = key;
                    // 16 is the AES block size, the IV length Enc wrote first.
                    byte[] iv = new byte[16];
                    Array.Copy(data, iv, 16);
                    aes.IV = iv;
                    using (ICryptoTransform dec = aes.CreateDecryptor())
                        return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
            catch
            {
                // Bad Base64, input under 16 bytes, or padding that fails under this key all end
                // here.
                if (throwOnError) throw;
                return string.Empty;
            }
        }
    }
}
