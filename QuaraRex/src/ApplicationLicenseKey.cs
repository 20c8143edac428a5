/*
 * Turns an app name, user name and a "start,end" date pair into a Base64 licence key with Rijndael
 * in CBC mode, and checks such keys. CreateKey, IsKeyOk and IsKeyValid each first set the static
 * PasswordHash to appName + userName, then call Encrypt or Decrypt. Those two derive the 32-byte
 * key from that shared field and the salt, so the field must be set before either is called
 * directly. IsKeyOk re-encrypts the dates and compares strings; IsKeyValid decrypts the key and
 * checks only its end date.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Text.RegularExpressions;

namespace QuaraRex
{
    public static class ApplicationLicenseKey
    {
        /// <summary>
        /// Every public key method overwrites this before encrypting or decrypting, so the initial
        /// value only matters when Encrypt or Decrypt is called on its own first.
        /// </summary>
        static string PasswordHash = "PASSWORD_PLACEHOLDER";
        static string SaltKey = "SALT_KEY_PLACEHOLDER";

        /// <summary>
        /// Used as the CBC IV after ASCII encoding, so it has to stay exactly 16 characters to
        /// match Rijndael's default 128-bit block.
        /// </summary>
        static string VIKey = "IV_PLACEHOLDER16";
        public static string CreateKey(string appName,
            string userName,
            string startDate, string endDate)
        {
            var key = string.Empty;


            PasswordHash = appName + userName;

            return Encrypt(startDate + "," + endDate);
        }
        public static bool IsKeyOk(string Key,
           string appName,
            string userName,
            string startDate, string endDate)
        {
            var key = string.Empty;
            PasswordHash = appName + userName;

            key = startDate + "," + endDate;
            // With a fixed salt and IV the encryption is deterministic, so the same dates and
            // password reproduce the exact string CreateKey returned.
            key = Encrypt(key);
            if (Key != key)
                return false;
            return true;
        }
        public static bool IsKeyValid(string Key,
            string appName,
            string userName,
            string date)
        {
            if (string.IsNullOrEmpty(Key))
                return false;

            var key = string.Empty;


            PasswordHash = appName + userName;

            var def = Convert.ToDateTime(date);
            var str = Decrypt(Key);
            // A key Decrypt cannot read gives an empty string, which splits into one element and
            // fails the Length check.
            var lst = str.Split(',');
            DateTime dt;
            if (lst.Length > 1)
                if (DateTime.TryParse(lst[1], out dt))
                    if (dt.Date.CompareTo(def.Date) >= 0)
                        return true;
            return false;
        }
        public static string Encrypt(string plainText)
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            byte[] keyBytes = new Rfc2898DeriveBytes(PasswordHash,
             Encoding.ASCII.GetBytes(SaltKey)).GetBytes(32);
            // Zero padding fills the text up to a multiple of 16 bytes: a 3-byte text becomes one
            // 16-byte block and 24 Base64 characters.
            var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };
            var encryptor = symmetricKey.CreateEncryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));

            byte[] cipherTextBytes = null;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                    cryptoStream.FlushFinalBlock();
                    cipherTextBytes = memoryStream.ToArray();
                    cryptoStream.Close();
                }
                memoryStream.Close();

            }
            return Convert.ToBase64String(cipherTextBytes);
        }
        public static bool IsBase64String(this string s)
        {
            s = string.IsNullOrEmpty(s) ? string.Empty : s.Trim();
            return (s.Length % 4 == 0) && Regex.IsMatch(s, @"^[a-zA-Z0-9\+/]*={0,3}$", RegexOptions.None);

        }
        public static string Decrypt(string encryptedText)
        {
            try
            {
                if (string.IsNullOrEmpty(encryptedText))
                    return string.Empty;
                if (!IsBase64String(encryptedText))
                    return string.Empty;
                byte[] cipherTextBytes = Convert.FromBase64String(encryptedText);
                byte[] keyBytes = new Rfc2898DeriveBytes(PasswordHash,
                    Encoding.ASCII.GetBytes(SaltKey)).GetBytes(32);

                var symmetricKey = new RijndaelManaged()

                { Mode = CipherMode.CBC, Padding = PaddingMode.None };

                var decryptor = symmetricKey.CreateDecryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));

                var memoryStream = new MemoryStream(cipherTextBytes);

                var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

                byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

                memoryStream.Close();

                cryptoStream.Close();
                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("\0".ToCharArray());
            }
            catch (FormatException)
            {
            }
            // Only FormatException is caught; any other exception reaches the caller.
            return string.Empty;
        }
    }
}
