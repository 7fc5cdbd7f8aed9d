/*
 * Checks the tables that drive weapons, tanks, camouflage and levels. The shipped tables load and
 * can be looked up by name or id. Parser replaces entries from tab-separated text that uses comma
 * decimals, and blank or missing cells keep their defaults. Parsing gives the same result under
 * German and Russian cultures, and the level and reward helpers follow a fixed experience curve.
 */
using System.Linq;
using Data;
using UnityEngine;
using Xunit;
using static Data.PlayerInfo.UserInfo.WalletInfo;
using Stat = Data.TankInfo.TankStat.StatType;

namespace Game.Tests
{
    public class DataTableTests : EngineTest
    {
        [Fact]
        public void ShippedTablesLoadAndLookUpByNameAndId()
        {
            // Init loads the shipped tables; looking up an unknown name or id gives null rather
            // than throwing.
            WeaponList.Init();
            TanksList.Init();
            Assert.Equal(0.5f, WeaponList.GetWeapon("Cannon").Reload);
            Assert.Null(WeaponList.GetWeapon("Laser"));
            var tank = TanksList.GetTank(0);
            Assert.Same(tank, TanksList.GetTank("Tank"));
            Assert.Equal(100, tank.GetStat(Stat.Health));
            Assert.NotNull(WeaponList.GetWeapon(tank.Weapon));
            Assert.Null(TanksList.GetTank(7));
            Assert.Equal(500, TanksList.GetMaxStat(Stat.Health));
            Assert.Equal(MoneyType.Hard, CamouflageList.GetCamouflage("Desert").Price.Type);
            Assert.Same(CamouflageList.GetCamouflage("Desert"), CamouflageList.GetCamouflage(1));
            Assert.Null(CamouflageList.GetCamouflage(7));
        }

        [Fact]
        public void ParsersApplyTabSeparatedTables()
        {
            WeaponList.Init();
            TanksList.Init();
            CamouflageList.Init();
            // Rows may end in CRLF or LF. An empty Reload cell keeps the shipped 0.5, and the
            // comma decimal reads as 30.5.
            WeaponList.Parser("Name\tDamage\tReload\tOneOff\r\nCannon\t30,5\t\ttrue\r\nLaser\t7\t\t\n");
            var cannon = WeaponList.GetWeapon("Cannon");
            Assert.Equal((30.5f, 0.5f, true), (cannon.Damage, cannon.Reload, cannon.OneOff));
            Assert.Equal(7, WeaponList.GetWeapon("Laser").Damage);

            // Parsing the tanks table replaces the whole list, so the shipped Tank entry no longer
            // resolves. A missing Health column leaves 100.
            TanksList.Parser("ID\tName\tPriceType\tPriceValue\tArmor\n0\tHeavy\thard\t50\t2,5\n7\tGhost\n");
            var tank = TanksList.GetTank("Heavy");
            Assert.Equal((MoneyType.Hard, 50, 2.5f, 100f), (tank.Price.Type, tank.Price.Value, tank.GetStat(Stat.Armor), tank.GetStat(Stat.Health)));
            Assert.Null(TanksList.GetTank("Tank"));

            // Columns absent from a camouflage row keep their defaults, such as an Armor of 5.
            CamouflageList.Parser("ID\tSpeed\tPriceType\n1\t1,5\tsoft\n9\t1\n");
            var camouflage = CamouflageList.GetCamouflage(1);
            Assert.Equal((5f, 1.5f, MoneyType.Soft), (camouflage.GetStat(Stat.Armor), camouflage.GetStat(Stat.Speed), camouflage.Price.Type));
            // Exactly two unknown-weapon messages are logged across these parses.
            Assert.Equal(2, Engine.Logs.Count(l => l.Contains("Unknown weapon id=")));
        }

        [Theory]
        [InlineData("de-DE")]
        [InlineData("ru-RU")]
        public void ParsersReadTheTablesAlikeInAnyCulture(string culture) => InCulture(culture, ParsersApplyTabSeparatedTables);

        // Shipped levels cost 500, 1000, 1500; past the table each costs 500 more.
        [Theory]
        [InlineData(2999, 3)]
        [InlineData(7500, 6)]
        public void LevelsFollowTheTableAndExtrapolate(int exp, int level)
        {
            // The found level must contain exp: at least the total cost of reaching it, and below
            // that plus the next level's cost.
            Assert.Equal(level, PlayerLevelsList.GetLevel(exp));
            Assert.InRange(exp - PlayerLevelsList.AllExpToLevel(level), 0, PlayerLevelsList.ExpToLevel(level + 1) - 1);
        }

        [Fact]
        public void ExperienceCostsPerLevel()
        {
            // Constants follows its own curve: 0, 500, 3000, 4000 and 5100 for levels 1 to 5,
            // totalling 7500 up to level 4. LevelToExp turns experience back into a level, with
            // 500 and 7500 as boundaries.
            Assert.Equal(new[] { 0f, 500, 3000, 4000, 5100 }, Enumerable.Range(1, 5).Select(Constants.ExpToLevel));
            Assert.Equal(7500, Constants.AllExpToLevel(4));
            Assert.Equal(new[] { 1, 1, 2, 3, 4 }, new[] { 0f, 499, 500, 7499, 7500 }.Select(Constants.LevelToExp));
        }

        [Fact]
        public void LevelRewardsAndReload()
        {
            Assert.Null(PlayerLevelsList.GetReward(1));
            Assert.Equal(1, PlayerLevelsList.GetReward(4).MapId);
            Assert.Null(PlayerLevelsList.GetReward(5));
            // A weapon with reload 1 reloads in 0.981241 at level 1 and in 0.2 at level 100.
            Assert.Equal(new[] { 0.981241f, 0.2f }, new[] { 1, 100 }.Select(l => new Weapon { Reload = 1 }.GetReload(l)));
        }

        [Theory]
        [InlineData("coin,100", MoneyType.Soft, 100)]
        [InlineData("crystal,5", MoneyType.Hard, 5)]
        [InlineData("experience,20", MoneyType.Experience, 20)]
        [InlineData("gold,3", MoneyType.Soft, 3)]
        public void RewardPriceNamesItsMoney(string value, MoneyType type, int amount)
        {
            var price = new LevelReward { Type = LevelReward.RewardType.Money, Value = value }.Price;
            Assert.Equal((type, amount), (price.Type, price.Value));
        }
    }
}
