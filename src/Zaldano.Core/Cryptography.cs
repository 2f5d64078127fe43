namespace Zaldano.Core.Cryptography
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    public enum EncryptionAlgorithm
    {
        Rijndael
    }

    /// <summary>
    /// Symmetric encryption of text with a fixed key and IV; the cipher text is Base64.
    /// </summary>
    public class EncryptionWrapper
    {
        private byte[] _key;
        private byte[] _iv;

        public EncryptionWrapper(EncryptionAlgorithm algorithm, byte[] key, byte[] iv)
        {
            _key = key;
            _iv = iv;
        }

        public string Encrypt(string plainText)
        {
            using (SymmetricAlgorithm cipher = CreateAlgorithm())
            using (ICryptoTransform transform = cipher.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public string Decrypt(string cipherText)
        {
            using (SymmetricAlgorithm cipher = CreateAlgorithm())
            using (ICryptoTransform transform = cipher.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// Rijndael, the only algorithm; the block size follows the IV, so CreateConfig's 24-byte
        /// IV gives a 192-bit block.
        /// </summary>
        private SymmetricAlgorithm CreateAlgorithm()
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.BlockSize = _iv.Length * 8;
            rijndael.Key = _key;
            rijndael.IV = _iv;
            return rijndael;
        }
    }

    /// <summary>
    /// Protects bytes for the current user with the platform's data protection.
    /// </summary>
    public static class DpapiWrapper
    {
        public static byte[] ProtectThis(byte[] data)
        {
            return ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);
        }

        public static byte[] UnProtectThis(byte[] data)
        {
            return ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);
        }

        /// <summary>
        /// Reads hex as BitConverter.ToString writes it, such as "0A-FF-10".
        /// </summary>
        public static byte[] FromHex(string hex)
        {
            string digits = hex.Replace("-", string.Empty);
            byte[] result = new byte[digits.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = Convert.ToByte(digits.Substring(i * 2, 2), 16);
            return result;
        }
    }

    public static class StringGenerator
    {
        private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// Random letters and digits, one byte each in ASCII or UTF-8.
        /// </summary>
        public static string Generate(int length)
        {
            byte[] random = new byte[length];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(random);
            StringBuilder result = new StringBuilder(length);
            foreach (byte b in random)
                result.Append(Characters[b % Characters.Length]);
            return result.ToString();
        }
    }
}
