/*
 * Thin PlayerPrefs wrapper; only strings can be encrypted, and Init must run before any crypted
 * call, since it sets the key Crypt uses both ways.
 */
using SoltaVel;
using UnityEngine;

namespace Dordevel
{
    // PlayerPrefs with an optional encrypted value (Crypt, keyed by the app identifier).
    public static class SavePrefs
    {
        private static string cryptKey;

        public static void Init()
        {
            cryptKey = Application.identifier;
        }

        /// <summary>
        /// Flushes to disk; none of the setters here calls it.
        /// </summary>
        public static void Save()
        {
            PlayerPrefs.Save();
        }

        public static bool HasKey(string key, bool crypt)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static string GetString(string key, string def, bool crypt)
        {
            // A missing key returns def undecrypted; otherwise crypt must match the flag SetString
            // used.
            if (!PlayerPrefs.HasKey(key)) return def;
            var value = PlayerPrefs.GetString(key);
            return crypt ? Crypt.Decrypt(value, cryptKey) : value;
        }

        public static void SetString(string key, string value, bool crypt)
        {
            PlayerPrefs.SetString(key, crypt ? Crypt.Encrypt(value, cryptKey) : value);
        }

        public static int GetInt(string key, int def = 0)
        {
            return PlayerPrefs.GetInt(key, def);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }
    }
}
