using System;
using System.Collections.Generic;
using Dordevel;
using Game.Objects;

namespace Data.PlayerInfo
{
    public class UserInfo
    {
        public MainInfo Main = new MainInfo();
        public StatisticsInfo Statistics = new StatisticsInfo();
        public WalletInfo Wallet = new WalletInfo();

        public class MainInfo
        {
            public void SetValues(MainInfo info)
            {
            }
        }

        public class StatisticsInfo
        {
            public enum ParamType
            {
                Session,
                GameStart,
                GameOver
            }

            public Dictionary<ParamType, int> Params = new Dictionary<ParamType, int>();
            public Dictionary<Destroyable.ObjectType, int> Destroyed = new Dictionary<Destroyable.ObjectType, int>();

            public int Get(ParamType type)
            {
                return Params.TryGetValue(type, out var value) ? value : 0;
            }

            public void Add(ParamType type, int value)
            {
                Params[type] = Get(type) + value;
            }

            public void AddDestroyed(Destroyable.ObjectType type, int value)
            {
                Destroyed.TryGetValue(type, out var count);
                Destroyed[type] = count + value;
            }

            public void SetAnaliticsProperties()
            {
                var properties = new Dictionary<string, object>();
                foreach (var param in Params)
                {
                    properties[param.Key.ToString()] = param.Value;
                }

                foreach (var destroyed in Destroyed)
                {
                    properties["Destroyed" + destroyed.Key] = destroyed.Value;
                }

                DordevelLocator.getPlugin().setUserProperties(properties);
            }

            // The saved counts arrive after the launch has begun counting, so both are kept.
            public void SetValues(StatisticsInfo info)
            {
                foreach (var param in info.Params) Add(param.Key, param.Value);
                foreach (var destroyed in info.Destroyed) AddDestroyed(destroyed.Key, destroyed.Value);
            }
        }

        public class WalletInfo
        {
            public enum MoneyType
            {
                Soft,
                Hard,
                Experience
            }

            public Dictionary<MoneyType, int> Amounts = new Dictionary<MoneyType, int>();

            public int Get(MoneyType type)
            {
                return Amounts.TryGetValue(type, out var value) ? value : 0;
            }

            public void Add(MoneyType type, int value)
            {
                Amounts[type] = Get(type) + value;
            }

            public void SetValues(WalletInfo info)
            {
                foreach (var amount in info.Amounts) Add(amount.Key, amount.Value);
            }

            [Serializable]
            public class Price
            {
                public MoneyType Type;
                public int Value;

                public Price()
                {
                }

                public Price(MoneyType type, int value)
                {
                    Type = type;
                    Value = value;
                }
            }
        }
    }
}
