/*
 * Loads the camouflage catalogue asset from Resources on first use, indexes its items by name and
 * by ID in static dictionaries, and serves lookups and the full list from them. Parser takes a
 * tab-separated table whose first row names the columns, and it overwrites fields and stats of
 * existing items matched by ID. Afterwards LoadEnd rebuilds both dictionaries, because ID and Name
 * may have changed, and runs any pending completion callback. Init must have run before Parser,
 * because Parser and LoadEnd use the loaded instance without loading it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using static Data.PlayerInfo.UserInfo.WalletInfo;
using Default;
using UnityEngine;

namespace Data
{
    [CreateAssetMenu(fileName = "Assets/Resources/Data/CamouflageList",
        menuName = "GameConfigs/Data/CamouflageList", order = 1)]
    public class CamouflageList : ScriptableObject
    {
        /// <summary>
        /// The single loaded asset; it stays null until Init, which every lookup calls first.
        /// </summary>
        private static CamouflageList instance;
        public List<CamouflageInfo> items;

        static Dictionary<string, CamouflageInfo> camouflageByName;
        static Dictionary<int, CamouflageInfo> camouflageById;
        /// <summary>
        /// Callback run by LoadEnd and then cleared, so it fires at most once per assignment.
        /// </summary>
        static Action onLoadEnd;

        /// <summary>
        /// Lazy and idempotent: only the first call loads the asset and builds the dictionaries.
        /// </summary>
        public static void Init()
        {
            if (instance != null)
            {
                return;
            }

            instance = Resources.Load<CamouflageList>("Data/CamouflageList");
            instance.FillDictionaries();
        }

        /// <summary>
        /// Replaces both dictionaries with fresh ones. Dictionary.Add throws ArgumentException if
        /// two items share a Name or an ID, so both must be unique across items.
        /// </summary>
        void FillDictionaries()
        {
            camouflageByName = new Dictionary<string, CamouflageInfo>();
            camouflageById = new Dictionary<int, CamouflageInfo>();
            for (int i = 0; i < items.Count; i++)
            {
                camouflageByName.Add(items[i].Name, items[i]);
                camouflageById.Add(items[i].ID, items[i]);
            }
        }

        /// <summary>
        /// Returns null for an ID that is not in the catalogue instead of throwing.
        /// </summary>
        public static CamouflageInfo GetCamouflage(int camouflageId)
        {
            Init();
            CamouflageInfo camouflageInfo;
            if (camouflageById.TryGetValue(camouflageId, out camouflageInfo))
            {
                return camouflageInfo;
            }

            return null;
        }

        public static CamouflageInfo GetCamouflage(string camouflageName)
        {
            Init();
            CamouflageInfo camouflageInfo;
            if (camouflageByName.TryGetValue(camouflageName, out camouflageInfo))
            {
                return camouflageInfo;
            }

            return null;
        }

        static string[] tableColumnTitles = new[]
        {
            "ID", "Name", "PriceType", "PriceValue", "SortingOrder", "Damage", "Reload", "Health", "Speed", "Mobility",
            "Armor"
        };

        public static List<CamouflageInfo> GetAllCamouflages()
        {
            Init();
            return instance.items;
        }

        /// <summary>
        /// A null text skips parsing but still goes through LoadEnd, so the dictionaries are
        /// rebuilt and the callback still runs.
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
                // Any exception below, such as a non-numeric cell or an unknown ID, stops
                // processing of all remaining rows. The catch logs it and LoadEnd still runs, so
                // the rows before the failing one stay applied.
                var lines = handlerText.Split('\n');
                var tableHeader = lines[0].Split('\t');
                for (int i = 0; i < tableHeader.Length; i++)
                {
                    if (tableHeader[i].Length > 0)
                    {
                        // Strips the carriage return left by Windows line endings, since rows are
                        // split on '\n' only; without this the last header would read "Armor\r"
                        // and match no case.
                        tableHeader[i] = tableHeader[i].Replace("\r", "");
                    }
                }

                for (int i = 1; i < lines.Length; i++)
                {
                    var values = lines[i].Split('\t');
                    // Rows whose first cell is empty, such as a trailing blank line, are skipped.
                    if (values.Length == 0 || string.IsNullOrEmpty(values[0]))
                    {
                        continue;
                    }

                    var id = int.Parse(values[0]);
                    CamouflageInfo camouflage = null;
                    // Rows are matched to items by the ID in the first cell, so the table can only
                    // edit existing items, never add new ones.
                    for (int j = 0; j < instance.items.Count; j++)
                    {
                        if (instance.items[j].ID == id)
                        {
                            camouflage = instance.items[j];
                            break;
                        }
                    }

                    if (camouflage == null)
                    {
                        throw new Exception("Unknown weapon id=" + id);
                    }

                    // Starts at column 1 because column 0 was used as the lookup ID; an ID column
                    // placed elsewhere can still change the item's ID.
                    for (int j = 1; j < values.Length; j++)
                    {
                        string val = values[j].Replace("\r", "");
                        // An empty cell leaves the asset's current value untouched.
                        if (val.Length == 0)
                        {
                            continue;
                        }

                        // Dispatches on the header text of the same column, so the table's column
                        // order is free; headers with no matching case are ignored.
                        switch (tableHeader[j])
                        {
                            case "ID":
                                camouflage.ID = int.Parse(val);
                                break;
                            case "Name":
                                camouflage.Name = val;
                                break;
                            case "SortingOrder":
                                camouflage.SortingOrder = int.Parse(val);
                                break;
                            case "PriceType":
                                // Price is created on demand so that either price column can come
                                // first.
                                if (camouflage.Price == null)
                                {
                                    camouflage.Price = new Price();
                                }

                                // Any text other than "hard" in any letter case, for example
                                // "Soft" or a typo, yields MoneyType.Soft.
                                camouflage.Price.Type =
                                    val.ToLower().Equals("hard") ? MoneyType.Hard : MoneyType.Soft;
                                break;
                            case "PriceValue":
                                if (camouflage.Price == null)
                                {
                                    camouflage.Price = new Price();
                                }

                                camouflage.Price.Value = int.Parse(val);
                                break;
                            case "Damage":
                                // Commas are turned into dots and the value is parsed with the
                                // invariant culture, so "1,5" and "1.5" both give 1.5 on any
                                // device locale.
                                camouflage.SetStat(TankInfo.TankStat.StatType.Damage, float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture));
                                break;
                            case "Reload":
                                camouflage.SetStat(TankInfo.TankStat.StatType.Reload, float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture));
                                break;
                            case "Health":
                                camouflage.SetStat(TankInfo.TankStat.StatType.Health, float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture));
                                break;
                            case "Speed":
                                camouflage.SetStat(TankInfo.TankStat.StatType.Speed, float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture));
                                break;
                            case "Mobility":
                                camouflage.SetStat(TankInfo.TankStat.StatType.Mobility, float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture));
                                break;
                            case "Armor":
                                camouflage.SetStat(TankInfo.TankStat.StatType.Armor, float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture));
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            LoadEnd();
            Debug.Log("CamouflageList Parse end");
        }

        static void LoadEnd()
        {
            instance.FillDictionaries();
            if (onLoadEnd != null)
            {
                onLoadEnd();
                onLoadEnd = null;
            }
        }
    }
}
