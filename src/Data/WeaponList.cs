/*
 * Holds weapon definitions in a ScriptableObject loaded from Resources and lets a tab-separated
 * table override or add weapons at runtime. Init loads the asset once and indexes items by Name,
 * which GetWeapon reads. Parser matches each row by the name in its first column and either edits
 * that Weapon in place or appends a new one to items. LoadEnd then rebuilds the index and fires
 * any pending onLoadEnd callback once. Parser does not call Init, so the asset must already be
 * loaded. Weapon.GetReload scales reload time by level.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Game.Objects.Tanks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Data
{
    [Serializable]
    public class Weapon
    {
        public enum Purpose
        {
            Basic,
            Ability
        }

        public string Name;
        public int ID;
        public Sprite Icon;
        public WeaponObject Prefab;
        /// <summary>
        /// Range attributes only bound values in the Unity inspector. Parser writes parsed values
        /// without clamping, so table values can fall outside these bounds.
        /// </summary>
        [Header("Base stats")]
        [Range(-100, 100)]
        public float Damage = 10;

        [Range(1, 100)]
        public int BurstVolume = 1;

        [Range(0f, 500f)]
        public float Range = 150;

        [Range(0f, 1000f)]
        public float BulletSpeed = 1;

        [Range(0, 100000000f)]
        public float ExplosionForce = 10000;

        [Range(0.00001f, 10f)]
        public float ScatterSpeed = 1;

        [Header("Scatter")]
        [Range(0.0f, 180f)]
        public float MinScatterAngle;

        [Range(0.0f, 180f)]
        public float MaxScatterAngle;

        [Range(0f, 1f)]
        public float ScatterByShot = 0.1f;

        [Range(0f, 10f)]
        public float Reload = 1f;

        [Header("Cooldown")]
        public bool OneOff;

        [Header("Timing")]
        [Range(0f, 10f)]
        public float BurstDelay;

        [Range(0f, 10f)]
        public float AimDelay;

        [Range(0f, 10f)]
        public float ShotDuration;

        [Header("Other")]
        public bool Aimable = true;

        [Range(0f, 30f)]
        public float AffectTime = 5;

        [Range(0f, 30f)]
        public float PlaceTime = 10;

        [Range(0f, 10f)]
        public float InvisibleDelay = 3;

        [Range(0f, 1f)]
        public float ArmorIgnore = 0;

        public string Description => Name + "_descr";

        /// <summary>
        /// The factor 0.981241 - 0.278015 × ln(level) shrinks as level grows and is floored at 0.2.
        /// Level 1 gives 0.981, level 2 about 0.789 and level 16 about 0.210, and from level 17 on
        /// it stays at 0.2. Level must be at least 1; at 0 the logarithm is negative infinity and
        /// the result is unbounded.
        /// </summary>
        public float GetReload(int level)
        {
            return Reload * Mathf.Max(0.981241f - 0.278015f * Mathf.Log(level), 0.2f);
        }
    }

    [CreateAssetMenu(fileName = "Assets/Resources/Data/WeaponList", menuName = "GameConfigs/Data/WeaponList", order = 1)]
    public class WeaponList : ScriptableObject
    {
        private static String[] tableColumnTitles =
        {
            "Name",
            "ID",
            "Damage",
            "BurstVolume",
            "Range",
            "BulletSpeed",
            "MinScatterAngle",
            "MaxScatterAngle",
            "ScatterSpeed",
            "OneOff",
            "Reload",
            "BurstDelay",
            "AimDelay",
            "ShotDuration",
            "Aimable",
            "AffectTime",
            "PlaceTime",
            "InvisibleDelay",
            "ArmorIgnore"
        };

        private static WeaponList instance;
        public List<Weapon> items;

        private static Action onLoadEnd;

        /// <summary>
        /// Index by Name, rebuilt by FillDictionaries; it holds the same Weapon objects as items.
        /// </summary>
        private static Dictionary<string, Weapon> itemsDictionary;

        public static void Init()
        {
            // Loads only once; later calls return at once.
            if (instance != null) return;
            instance = Resources.Load<WeaponList>("Data/WeaponList");
            instance.FillDictionaries();
        }

        private void FillDictionaries()
        {
            // Reads instance.items, not this, so it indexes the loaded asset. Dictionary.Add
            // throws on a duplicate or null name, so names in items must be unique.
            itemsDictionary = new Dictionary<string, Weapon>();
            for (int i = 0; i < instance.items.Count; i++)
                itemsDictionary.Add(instance.items[i].Name, instance.items[i]);
        }

        public static Weapon GetWeapon(string name)
        {
            Init();
            // Unknown names give null.
            if (!itemsDictionary.TryGetValue(name, out var weapon))
                return null;
            return weapon;
        }

        public static void Parser(string handlerText)
        {
            // Null text skips parsing but still rebuilds the index and runs the callback.
            if (handlerText == null)
            {
                LoadEnd();
                return;
            }

            try
            {
                // The first line holds column names and each later line holds one weapon. Cells
                // are tab-separated, and a trailing \r from CRLF text is removed.
                string[] lines = handlerText.Split('\n');

                string[] tableColumnNames = lines[0].Split('\t');
                for (int i = 0; i < tableColumnNames.Length; ++i)
                    if (tableColumnNames[i].Length > 0) tableColumnNames[i] = tableColumnNames[i].Replace("\r", "");

                for (int i = 1; i < lines.Length; ++i)
                {
                    string[] keys = lines[i].Split('\t');
                    if (keys.Length == 0) continue;
                    // Rows whose first cell is empty, like the one after a final newline, are
                    // skipped. Otherwise the first cell is the weapon name.
                    if (string.IsNullOrEmpty(keys[0])) continue;
                    string currentName = keys[0];

                    Weapon foundWeapon = null;

                    for (int j = 0; j < instance.items.Count; j++)
                    {
                        if (instance.items[j].Name == currentName)
                        {
                            foundWeapon = instance.items[j];
                            break;
                        }
                    }

                    // An unknown name adds a new weapon. It gets only the name, the field
                    // initializer defaults (Damage 10, Range 150 and so on) and this row's cells;
                    // it has no Icon or Prefab.
                    if (foundWeapon == null)
                    {
                        foundWeapon = new Weapon {Name = currentName};
                        instance.items.Add(foundWeapon);
                    }

                    // Column 0 is the name used for matching. Each later cell uses the header at
                    // the same index, so a row longer than the header line throws and ends the
                    // parse.
                    for (int j = 1; j < keys.Length; ++j)
                    {
                        string val = keys[j].Replace("\r", "");
                        // Empty cells keep the current value.
                        if (val.Length == 0) continue;

                        switch (tableColumnNames[j])
                        {
                            case "ID":
                                foundWeapon.ID = int.Parse(val);
                                break;
                            case "Damage":
                                // Commas become dots and parse with the invariant culture, so
                                // "0,5" and "0.5" both give 0.5. ID and BurstVolume use int.Parse
                                // with the current culture.
                                foundWeapon.Damage = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "BurstVolume":
                                foundWeapon.BurstVolume = int.Parse(val);
                                break;
                            case "Range":
                                foundWeapon.Range = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "BulletSpeed":
                                foundWeapon.BulletSpeed = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "MinScatterAngle":
                                foundWeapon.MinScatterAngle = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "MaxScatterAngle":
                                foundWeapon.MaxScatterAngle = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "ScatterSpeed":
                                foundWeapon.ScatterSpeed = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "OneOff":
                                // Only the exact lowercase "true" sets the flag. "True", "1" or
                                // any other text sets it false.
                                foundWeapon.OneOff = val.Equals("true");
                                break;
                            case "Reload":
                                foundWeapon.Reload = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "BurstDelay":
                                foundWeapon.BurstDelay = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "AimDelay":
                                foundWeapon.AimDelay = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "ShotDuration":
                                foundWeapon.ShotDuration = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "Aimable":
                                foundWeapon.Aimable = val.Equals("true");
                                break;
                            case "AffectTime":
                                foundWeapon.AffectTime = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "PlaceTime":
                                foundWeapon.PlaceTime = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "InvisibleDelay":
                                foundWeapon.InvisibleDelay = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            case "ArmorIgnore":
                                foundWeapon.ArmorIgnore = float.Parse(val.Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. Rows before the failing one stay applied, and
                // LoadEnd still runs.
                Debug.LogError(ex);
            }

            LoadEnd();
            Debug.Log("WeaponList Parse end");
        }

        private static void LoadEnd()
        {
            // Rebuilt so that weapons added by Parser can be found by GetWeapon. The callback is
            // cleared after it runs, so it fires once.
            instance.FillDictionaries();
            onLoadEnd?.Invoke();
            onLoadEnd = null;
        }
    }
}
