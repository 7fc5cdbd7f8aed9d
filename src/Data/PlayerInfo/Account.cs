/*
 * Keeps one persistent player-data object alive across scenes and restores its three saved blocks
 * (main, stats and wallet) from SavePrefs at start. Initializer guards a single LoadCurrent call.
 * Load feeds each stored JSON string through OnReceive in the same shape as a getsave reply;
 * OnReceive parses it into a pending field, and the next Update copies the pending values into
 * UserInfo. Save writes each block back as JSON, except blocks listed in WaitingSaves after a
 * failed parse.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Data.PlayerInfo
{
    public static class Initializer
    {
        private static bool initialized;

        public static void Init(string userIndex)
        {
            if (initialized) return;
            User.LoadCurrent(userIndex);
            initialized = true;
        }
    }

    public class User : MonoBehaviour
    {
        public static User Current;

        public UserInfo UserInfo;
        public string UserIndex;

        public List<string> WaitingSaves;

        /// <summary>
        /// Creates the GameObject, marks it to survive scene loads and loads its data before
        /// publishing it as Current. Later calls return at once while Current is set.
        /// </summary>
        public static void LoadCurrent(string userIndex)
        {
            if (Current != null) return;
            var go = new GameObject("PlayerInfo.User");
            var user = go.AddComponent<User>();
            DontDestroyOnLoad(user.gameObject);
            user.Load(userIndex);
            Current = user;
        }

        private void Load(string userIndex)
        {
            UserIndex = userIndex;
            UserInfo = new UserInfo();

            WaitingSaves = new List<string>();

            // Each stored string is passed as getsave, key, json, so local data takes the same
            // parsing path as a reply. A missing key leaves that block as new UserInfo() created
            // it.
            if (Dordevel.SavePrefs.HasKey("usersave_main", true))
                OnReceive(new[] {"getsave", "main", Dordevel.SavePrefs.GetString("usersave_main", "", true)});
            if (Dordevel.SavePrefs.HasKey("usersave_stats", true))
                OnReceive(new[] {"getsave", "stats", Dordevel.SavePrefs.GetString("usersave_stats", "", true)});
            if (Dordevel.SavePrefs.HasKey("usersave_wallet", true))
                OnReceive(new[] {"getsave", "wallet", Dordevel.SavePrefs.GetString("usersave_wallet", "", true)});
        }

        private void OnReceive(string[] data)
        {
            // Only getsave messages that carry a key are handled. An empty key or "error" is
            // logged and ignored without touching WaitingSaves.
            if (data == null || data.Length < 2 || !data[0].Equals("getsave")) return;
            if (string.IsNullOrEmpty(data[1]) || data[1].Equals("error"))
            {
                Debug.Log("User: server answer error");
                return;
            }

            try
            {
                // Parsed blocks go to pending fields rather than straight into UserInfo; Update
                // applies them. A key that matches no case parses nothing and is still removed
                // from WaitingSaves.
                switch (data[1])
                {
                    case "main":
                        newMainInfo = JsonConvert.DeserializeObject<UserInfo.MainInfo>(data[2]);
                        break;
                    case "stats":
                        newStatisticsInfo = JsonConvert.DeserializeObject<UserInfo.StatisticsInfo>(data[2]);
                        break;
                    case "wallet":
                        newWalletInfo = JsonConvert.DeserializeObject<UserInfo.WalletInfo>(data[2]);
                        break;
                }

                WaitingSaves.Remove(data[1]);
            }
            catch (JsonException e)
            {
                Debug.LogException(e);
                // A block that fails to parse is remembered here, so Save keeps its stored text
                // instead of overwriting it with the unparsed in-memory values.
                WaitingSaves.Add(data[1]);
            }
        }

        #region СОЗДАНИЕ ИНФЫ

        private UserInfo.MainInfo newMainInfo;
        private UserInfo.StatisticsInfo newStatisticsInfo;
        private UserInfo.WalletInfo newWalletInfo;

        /// <summary>
        /// Applies each pending block once through SetValues and then clears it, so a block read in
        /// Load reaches UserInfo on the next frame. A Save before that frame writes the values
        /// UserInfo held before the update.
        /// </summary>
        private void Update()
        {
            if (newMainInfo != null)
            {
                UserInfo.Main.SetValues(newMainInfo);
                newMainInfo = null;
            }

            if (newStatisticsInfo != null)
            {
                UserInfo.Statistics.SetValues(newStatisticsInfo);
                newStatisticsInfo = null;
            }

            if (newWalletInfo != null)
            {
                UserInfo.Wallet.SetValues(newWalletInfo);
                newWalletInfo = null;
            }
        }

        #endregion

        /// <summary>
        /// Does nothing before LoadCurrent. Otherwise it serializes each block not waiting and
        /// flushes SavePrefs with one Save call.
        /// </summary>
        public static void Save()
        {
            if (Current == null) return;
            
            if (!Current.WaitingSaves.Contains("main")) Dordevel.SavePrefs.SetString("usersave_main", JsonConvert.SerializeObject(Current.UserInfo.Main), true);
            if (!Current.WaitingSaves.Contains("stats")) Dordevel.SavePrefs.SetString("usersave_stats", JsonConvert.SerializeObject(Current.UserInfo.Statistics), true);
            if (!Current.WaitingSaves.Contains("wallet")) Dordevel.SavePrefs.SetString("usersave_wallet", JsonConvert.SerializeObject(Current.UserInfo.Wallet), true);
            
            Dordevel.SavePrefs.Save();   
        }
    }
}
