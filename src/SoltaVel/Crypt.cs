/*
 * Encrypts and decrypts strings with Triple DES in ECB mode, using the MD5 hash of the UTF-8 key
 * as the cipher key. Encrypt returns Base64 text, and Decrypt turns that back into the UTF-8
 * string. Both return null when the key is null or empty; Decrypt also returns null when the value
 * is null or empty.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SoltaVel
{
   public static class Crypt
   {
      public static string Encrypt(string value, string _key)
      {
         if (!string.IsNullOrEmpty(_key))
         {
            byte[] secretKey = Encoding.UTF8.GetBytes(_key);
            // Only the key is checked before this line, so a null value reaches Encoding.GetBytes,
            // which throws ArgumentNullException.
            byte[] secretValue = Encoding.UTF8.GetBytes(value);

            var md5 = new MD5CryptoServiceProvider();
            var tripleDES = new TripleDESCryptoServiceProvider();
            // MD5 always produces 16 bytes, which is a valid Triple DES key length, so a key
            // string of any length works.
            tripleDES.Key = md5.ComputeHash(secretKey);
            // ECB mode uses no IV, so the same plaintext and key always give the same ciphertext.
            // That is what lets Decrypt work from the key alone.
            tripleDES.Mode = CipherMode.ECB;

            ICryptoTransform transform = tripleDES.CreateEncryptor();
            byte[] output = transform.TransformFinalBlock(secretValue, 0, secretValue.Length);
            tripleDES.Clear();

            return Convert.ToBase64String(output, 0, output.Length);
         }

         return null;
      }

      public static string Decrypt(string value, string _key)
      {
         if (!string.IsNullOrEmpty(_key) && !string.IsNullOrEmpty(value))
         {
            byte[] secretKey = Encoding.UTF8.GetBytes(_key);
            // Text that is not valid Base64 throws a FormatException here, before any decryption
            // starts.
            byte[] secretValue = Convert.FromBase64String(value);

            var md5 = new MD5CryptoServiceProvider();
            var tripleDES = new TripleDESCryptoServiceProvider();
            tripleDES.Key = md5.ComputeHash(secretKey);
            tripleDES.Mode = CipherMode.ECB;

            ICryptoTransform transform = tripleDES.CreateDecryptor();
            byte[] output = transform.TransformFinalBlock(secretValue, 0, secretValue.Length);
            tripleDES.Clear();

            return Encoding.UTF8.GetString(output);
         }

         return null;
      }
   }
}
