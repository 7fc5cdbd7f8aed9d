/*
 * Holds tank definitions in a ScriptableObject loaded from Resources and lets a tab-separated
 * table override their fields at runtime. Init loads the asset once and builds lookups by name, by
 * ID and of maximum stat values; GetTank and GetMaxStat read only these lookups. Parser edits the
 * existing TankInfo objects in place, matched by the ID in the first column. LoadEnd then rebuilds
 * the lookups, because the table can change names and IDs, and fires any pending onLoadEnd
 * callback once. Parser does not call Init, so the asset must already be loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Data.PlayerInfo;
using UnityEngine;
using Object = UnityEngine.Object;
using Price = Data.PlayerInfo.UserInfo.WalletInfo.Price;

namespace Data
{
    [Serializable]
    public class TankInfo
    {
        public string Name;
        public int ID;
        public int Class;
        public Price Price;
        public int RequiredLevel;
        public GameObject TankPrefab;
        public GameObject HangarPrefab;
        public Sprite SmallIcon;
        public Sprite BigIcon;
        public TankStat[] Stats;

        public String Weapon;

        public int SortingOrder;

        /// <summary>
        /// Overwrites the first stat of that type, or else appends a new one. To append, Stats is
        /// replaced by the result of Default.Utils.CopyArray asked for one more slot, and the new
        /// stat goes into the last index; a null Stats is asked for one slot.
        /// </summary>
        public void SetStat(TankStat.StatType type, float value)
        {
            if (Stats != null)
                for (int i = 0; i < Stats.Length; i++)
                    if (Stats[i].Type == type)
                    {
                        Stats[i].Value = value;
                        return;
                    }

            Stats = Default.Utils.CopyArray(Stats, Stats == null ? 1 : Stats.Length + 1);
            Stats[Stats.Length - 1] = new TankStat { Type = type, Value = value };
        }

        /// <summary>
        /// A key formed from the name, e.g. a tank named Scout gives Scout_descr.
        /// </summary>
        public string Description => Name + "_descr";

        /// <summary>
        /// Linear search; a stat missing from Stats reads as 0.
        /// </summary>
        public float GetStat(TankStat.StatType type)
        {
            for (var i = 0; i < Stats.Length; i++)
                if (Stats[i].Type == type)
                    return Stats[i].Value;
            return 0;
        }

        /// <summary>
        /// Returns the largest underlying value of StatType, not the number of values. With Damage
        /// to Armor numbered 0 to 5, it returns 5, and it never returns less than 0.
        /// </summary>
        public static int GetMaxTankStat()
        {
            var statTanksType = Enum.GetValues(typeof(TankStat.StatType));

            int maxStat = 0;

            for (int i = 0; i < statTanksType.Length; i++)
            {
                var curStat = (int) statTanksType.GetValue(i);

                maxStat = curStat > maxStat ? curStat : maxStat;
            }

            return maxStat;
        }

        [Serializable]
        public class TankStat
        {
            public StatType Type;
            public float Value;

            public enum StatType
            {
                Damage,
                Reload,
                Health,
                Speed,
                Mobility,
                Armor
            }
        }
    }

    [CreateAssetMenu(fileName = "Assets/Resources/Data/TanksList", menuName = "GameConfigs/Data/TanksList", order = 1)]
    public class TanksList : ScriptableObject
    {
        private static TanksList instance;
        public List<TankInfo> items;
        public TankInfo.TankStat[] maxStatsItems;
        private static Action onLoadEnd;
        /// <summary>
        /// Lookups rebuilt from items by FillDictionaries. They hold the same TankInfo objects as
        /// items, so edits to a found tank show in both.
        /// </summary>
        private static Dictionary<string, TankInfo> tanksByName;
        private static Dictionary<int, TankInfo> tanksById;
        /// <summary>
        /// Per-stat maximum taken from maxStatsItems in the asset and read by GetMaxStat.
        /// </summary>
        private static Dictionary<TankInfo.TankStat.StatType, float> maxStats;

        public static void Init()
        {
            // Loads only once; later calls return immediately, and the lookups are refreshed only
            // by LoadEnd.
            if (instance != null) return;
            instance = Resources.Load<TanksList>("Data/TanksList");
            instance.FillDictionaries();
        }

        private void FillDictionaries()
        {
            // Dictionary.Add throws on a duplicate or null key. Names and IDs in items must
            // therefore be unique and names set, and maxStatsItems must not repeat a stat type.
            tanksByName = new Dictionary<string, TankInfo>();
            tanksById = new Dictionary<int, TankInfo>();
            for (int i = 0; i < items.Count; i++)
            {
                tanksByName.Add(items[i].Name, items[i]);
                tanksById.Add(items[i].ID, items[i]);
            }

            maxStats = new Dictionary<TankInfo.TankStat.StatType, float>();
            for (int i = 0; i < maxStatsItems.Length; i++)
                maxStats.Add(maxStatsItems[i].Type, maxStatsItems[i].Value);
        }

        public static TankInfo GetTank(int tankId)
        {
            Init();
            // Unknown IDs give null rather than throwing.
            if (tanksById.TryGetValue(tankId, out var tank))
                return tank;
            return null;
        }

        public static TankInfo GetTank(string tankName)
        {
            Init();
            if (tanksByName.TryGetValue(tankName, out var tank))
                return tank;
            return null;
        }

        public static List<TankInfo> GetAllTanks()
        {
            Init();
            // Returns the asset's own list, not a copy.
            return instance.items;
        }

        public static float GetMaxStat(TankInfo.TankStat.StatType type)
        {
            Init();
            if (maxStats.TryGetValue(type, out float value))
                return value;
            // A stat type missing from maxStatsItems reads as 0.
            return 0;
        }

        private static string[] tableColumnTitles =
        {
            "ID",
            "Name",
            "Class",
            "PriceType",
            "PriceValue",
            "SortingOrder",
            "Reqlevel",
            "Weapon",
            "Damage",
            "Reload",
            "Health",
            "Speed",
            "Mobility",
            "Armor"
        };

        /// <summary>
        /// Null text skips parsing but still rebuilds the lookups and runs the callback, so the
        /// load completes either way.
        /// </summary>
        public static void Parser(string handlerText)
        {
            if (handlerText == null)
            {
                LoadEnd();
                return;
            }

            try
            {
                // The first line holds column names and each later line holds one tank. Cells are
                // split on tabs, and a trailing \r from CRLF text is stripped from both names and
                // values.
                string[] lines = handlerText.Split('\n');

                string[] tableColumnNames = lines[0].Split('\t');
                for (int i = 0; i < tableColumnNames.Length; ++i)
                    if (tableColumnNames[i].Length > 0) tableColumnNames[i] = tableColumnNames[i].Replace("\r", "");

                for (int i = 1; i < lines.Length; ++i)
                {
                    string[] keys = lines[i].Split('\t');
                    if (keys.Length == 0) continue;
                    // Rows with an empty first cell, such as the empty string after a final
                    // newline, are skipped. Otherwise the first cell must be an integer tank ID.
                    if (string.IsNullOrEmpty(keys[0])) continue;
                    int currentId = int.Parse(keys[0]);

                    TankInfo tank = null;
                    for (int j = 0; j < instance.items.Count; j++)
                    {
                        if (instance.items[j].ID == currentId)
                        {
                            tank = instance.items[j];
                            break;
                        }
                    }

                    // An ID not present in items throws. The catch below then ends the whole
                    // parse, and rows already applied stay in place.
                    if (tank == null) throw new Exception("Unknown weapon id=" + currentId);

                    // Starts at column 1 because column 0 is the ID used for matching. Each cell
                    // uses the header at the same index, so a row longer than the header line
                    // throws and ends the parse.
                    for (int j = 1; j < keys.Length; ++j)
                    {
                        string val = keys[j].Replace("\r", "");
                        // Empty cells keep the value already on the tank.
                        if (val.Length == 0) continue;

                        // Header names must match exactly; unknown columns are ignored.
                        switch (tableColumnNames[j])
                        {
                            case "ID":
                                tank.ID = int.Parse(val);
                                break;
                            case "Name":
                                tank.Name = val;
                                break;
                            case "Class":
                                tank.Class = int.Parse(val);
                                break;
                            case "PriceType":
                                if (tank.Price == null) tank.Price = new Price();
                                // Only "hard", in any letter case, gives Hard; any other text
                                // gives Soft.
                                tank.Price.Type = val.ToLower().Equals("hard") ? UserInfo.WalletInfo.MoneyType.Hard : UserInfo.WalletInfo.MoneyType.Soft;
                                break;
                            case "PriceValue":
                                if (tank.Price == null) tank.Price = new Price();
                                tank.Price.Value = int.Parse(val);
                                break;
                            case "Reqlevel":
                                tank.RequiredLevel = int.Parse(val);
                                break;
                            case "Weapon":
                                tank.Weapon = val;
                                break;
                            case "Damage":
                                // Commas are turned into dots and parsed with the invariant
                                // culture, so "1,5" and "1.5" both give 1.5. Integer columns use
                                // int.Parse with the current culture.
                                tank.SetStat(TankInfo.TankStat.StatType.Damage, float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture));
                                break;
                            case "Reload":
                                tank.SetStat(TankInfo.TankStat.StatType.Reload, float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture));
                                break;
                            case "Health":
                                tank.SetStat(TankInfo.TankStat.StatType.Health, float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture));
                                break;
                            case "Speed":
                                tank.SetStat(TankInfo.TankStat.StatType.Speed, float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture));
                                break;
                            case "Mobility":
                                tank.SetStat(TankInfo.TankStat.StatType.Mobility, float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture));
                                break;
                            case "Armor":
                                tank.SetStat(TankInfo.TankStat.StatType.Armor, float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture));
                                break;
                            case "SortingOrder":
                                tank.SortingOrder = int.Parse(val);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error is logged and swallowed; LoadEnd still runs with whatever was applied
                // before it.
                Debug.LogError(ex);
            }

            LoadEnd();
            Debug.Log("TankList Parse end");
        }

        private static void LoadEnd()
        {
            // Rebuilt because rows may have changed Name or ID, which are the dictionary keys. The
            // callback is cleared after invoking, so it runs once.
            instance.FillDictionaries();
            onLoadEnd?.Invoke();
            onLoadEnd = null;
        }
    }
}
