/*
 * Encrypts text with AES under a key derived by PBKDF2 from the passphrase and a fresh random
 * 16-byte salt, so the same text gives different output each time. The result is base64 of salt,
 * IV and ciphertext in that order, which Decrypt splits back before deriving the same key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZendeRio
{
    /// <summary>
    /// Šifriranje teksta (AES) ključem izvedenim iz lozinke; rezultat je base64 tekst (sol + IV + šifrat).
    /// </summary>
    public static class StringCipher
    {
        /// <summary>
        /// This value is the length of both the salt and the IV; Decrypt reads the IV as the next
        /// 16 bytes, which matches the AES block size.
        /// </summary>
        private const int Velicina = 16;
        private const int Iteracije = 1000;

        public static string Encrypt(string plainText, string passPhrase)
        {
            byte[] sol = new byte[Velicina];
            using (var rng = RandomNumberGenerator.Create()) { rng.GetBytes(sol); }
            using (Aes aes = Aes.Create())
            using (var kljuc = new Rfc2898DeriveBytes(passPhrase, sol, Iteracije))
            {
                // 32 bytes give a 256-bit AES key.
                aes.Key = kljuc.GetBytes(32);
                aes.GenerateIV();
                using (var ms = new MemoryStream())
                {
                    ms.Write(sol, 0, sol.Length);
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    // The CryptoStream must be disposed before ms.ToArray, because disposal writes
                    // the final padded block.
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] tekst = Encoding.UTF8.GetBytes(plainText);
                        cs.Write(tekst, 0, tekst.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] sve = Convert.FromBase64String(cipherText);
            byte[] sol = new byte[Velicina];
            byte[] iv = new byte[Velicina];
            // Decoded input shorter than 32 bytes makes these copies throw before any decryption.
            Array.Copy(sve, 0, sol, 0, Velicina);
            Array.Copy(sve, Velicina, iv, 0, Velicina);
            using (Aes aes = Aes.Create())
            using (var kljuc = new Rfc2898DeriveBytes(passPhrase, sol, Iteracije))
            {
                aes.Key = kljuc.GetBytes(32);
                aes.IV = iv;
                // The ciphertext starts at offset 32, after the salt and the IV.
                using (var ms = new MemoryStream(sve, 2 * Velicina, sve.Length - 2 * Velicina))
                using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var sr = new StreamReader(cs, Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
        }
    }
}
