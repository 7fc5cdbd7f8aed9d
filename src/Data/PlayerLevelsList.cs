/*
 * Describes the player level curve, stored in a ScriptableObject that is loaded from Resources on
 * first use. Entry i of levelInfos holds the experience cost and frame of level i + 2. Level 1
 * costs nothing and has its own frame, and past the table, costs grow linearly from the last two
 * entries. GetLevel, ExpToLevel and AllExpToLevel read this same mapping, so the total given by
 * AllExpToLevel(n) yields level n in GetLevel. LevelReward turns its text Value into a map id or a
 * price.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class PlayerLevelInfo
    {
        public int ExpToLevel;
        public Sprite Frame;
    }

    [Serializable]
    public class LevelReward
    {
        public RewardType Type;
        public string Value;

        public int MapId
        {
            get
            {
                // A Value that is not a whole number gives map id 0.
                if (int.TryParse(Value, out int mapId))
                    return mapId;
                return 0;
            }
        }

        public Data.PlayerInfo.UserInfo.WalletInfo.Price Price
        {
            get
            {
                // Value is read as type,amount: "crystal,50" gives Hard 50 and "coin,100" gives
                // Soft 100. Other type names go through a case-insensitive Enum.Parse, and if that
                // throws, the type stays Soft.
                var splitValue = Value.Split(',');
                var moneyType = PlayerInfo.UserInfo.WalletInfo.MoneyType.Soft;
                try
                {
                    switch (splitValue[0].ToLower())
                    {
                        case "coin":
                            moneyType = PlayerInfo.UserInfo.WalletInfo.MoneyType.Soft;
                            break;
                        case "crystal":
                            moneyType = PlayerInfo.UserInfo.WalletInfo.MoneyType.Hard;
                            break;
                        default:
                            moneyType = (PlayerInfo.UserInfo.WalletInfo.MoneyType) Enum.Parse(typeof(PlayerInfo.UserInfo.WalletInfo.MoneyType), splitValue[0], true);
                            break;
                    }
                }
                catch
                {
                    // ignored
                }

                // The amount is always the last comma-separated part; when it does not parse, the
                // value is 0.
                int.TryParse(splitValue[splitValue.Length - 1], out int value);
                return new PlayerInfo.UserInfo.WalletInfo.Price(moneyType, value);
            }
        }

        /// <summary>
        /// Shallow copy. Both fields are a value type and an immutable string, so the copy can be
        /// changed without touching the original.
        /// </summary>
        public LevelReward Clone => MemberwiseClone() as LevelReward;

        public enum RewardType
        {
            Unit,
            Map,
            Case,
            Money,
        }
    }

    [CreateAssetMenu(fileName = "Assets/Resources/PlayerLevelsList", menuName = "GameConfigs/Base/PlayerLevelsList", order = 1)]
    public class PlayerLevelsList : ScriptableObject
    {
        public PlayerLevelInfo[] levelInfos;
        public Sprite firstLevelFrame;
        public LevelReward[] rewards;
        private static PlayerLevelsList instance;

        public static void Init()
        {
            if (instance != null) return;
            instance = Resources.Load<PlayerLevelsList>("Data/PlayerLevelsList");
        }

        public static int GetLevel(int exp)
        {
            // Zero or negative experience is level 1 and does not load the asset.
            if (exp <= 0) return 1;

            Init();

            int level = 1;
            int levelExp = 0;

            // With costs 100, 200 and 300, exp 250 passes 100 but not 300 and returns 2, and exp
            // 600 reaches level 4. Exp 1000 also passes the extrapolated 400 for level 5 but not
            // the 500 for level 6, so it returns 5.
            for (int i = 0; i < instance.levelInfos.Length; i++)
            {
                levelExp += instance.levelInfos[i].ExpToLevel;
                if (exp < levelExp)
                    return level;
                level++;
            }

            // Past the table, keeps adding the extrapolated cost of the next level until exp falls
            // short.
            while (exp >= levelExp + ExpToLevel(level + 1))
            {
                levelExp += ExpToLevel(level + 1);
                level++;
            }

            return level;
        }

        public static int ExpToLevel(int level)
        {
            if (level < 2) return 0;

            Init();

            // levelInfos[0] is the cost of level 2, hence the offset of 2.
            if (level - 2 < instance.levelInfos.Length)
                return instance.levelInfos[level - 2].ExpToLevel;

            //Если превысили последний фрейм, то берём разницу экспы у последних двух уровней и экстраполируем вверх.
            var deltaLevelExp = instance.levelInfos[instance.levelInfos.Length - 1].ExpToLevel - instance.levelInfos[instance.levelInfos.Length - 2].ExpToLevel;
            // With a three-entry table ending in costs 200 and 300, level 5 costs 300 + (5 - 1 -
            // 3) × 100 = 400. This needs at least two entries.
            return instance.levelInfos[instance.levelInfos.Length - 1].ExpToLevel + (level - 1 - instance.levelInfos.Length) * deltaLevelExp;
        }

        public static int AllExpToLevel(int level)
        {
            if (level < 2) return 0;

            int result = 0;
            // Sums the costs of levels 2 through level, so AllExpToLevel(4) is 600 for costs 100,
            // 200 and 300. The work grows linearly with level.
            for (int i = 2; i <= level; i++)
                result += ExpToLevel(i);
            return result;
        }

        public static Sprite GetFrame(int level)
        {
            Init();

            if (level < 2) return instance.firstLevelFrame;
            if (level - 2 < instance.levelInfos.Length)
                return instance.levelInfos[level - 2].Frame;

            // Levels beyond the table keep the last frame.
            return instance.levelInfos[instance.levelInfos.Length - 1].Frame;
        }

        public static LevelReward GetReward(int level)
        {
            Init();

            // rewards[i] belongs to level i + 2, and only levels that also have a levelInfos entry
            // can have a reward. Any other level returns null.
            if (level >= 2 && instance.rewards != null && level - 2 < instance.levelInfos.Length && level - 2 < instance.rewards.Length)
                return instance.rewards[level - 2];

            return null;
        }

        public static LevelReward[] GetAllRewards()
        {
            Init();
            // Returns the asset's own array, so changes to it change the loaded data.
            return instance.rewards;
        }
    }
}
