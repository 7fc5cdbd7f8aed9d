/*
 * Holds one camouflage's serialized data plus a list of stat modifiers, each found by a linear
 * scan on stat type. SetStat updates a matching entry in place, or else appends a new one by
 * growing the array through Utils.CopyArray.
 */
using System;
using static Data.PlayerInfo.UserInfo.WalletInfo;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class CamouflageInfo
    {
        public string Name;
        public int ID;
        public Texture Texture;
        public Price Price;

        public int SortingOrder;
        public TankInfo.TankStat[] Stats;

        /// <summary>
        /// Returns the value of the first entry with this type, or 0 when no entry matches.
        /// </summary>
        public float GetStat(TankInfo.TankStat.StatType type)
        {
            for (int i = 0; i < Stats.Length; i++)
            {
                if (Stats[i].Type == type)
                {
                    return Stats[i].Value;
                }
            }

            return 0;
        }

        public void SetStat(TankInfo.TankStat.StatType type, float value)
        {
            if (Stats != null)
            {
                for (int i = 0; i < Stats.Length; i++)
                {
                    if (Stats[i].Type == type)
                    {
                        Stats[i].Value = value;
                        return;
                    }
                }
            }

            // Reached only when no entry matched. A null array becomes length 1, and an array of
            // length 2 becomes length 3 with the old entries kept; the new stat fills the last
            // slot.
            Stats = Default.Utils.CopyArray(Stats, Stats == null ? 1 : Stats.Length + 1);
            Stats[Stats.Length - 1] = new TankInfo.TankStat
            {
                Type = type,
                Value = value
            };
        }
    }
}
