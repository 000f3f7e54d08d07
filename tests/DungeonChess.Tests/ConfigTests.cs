/*
 * Checks the loaded config tables: column references resolved to shared row objects, lookups that
 * miss, language text, the reference tables, the success rate and small helper rows. The
 * constructor calls Game.Ready before each test, and Ready loads the config and the resources only
 * when they are not done yet.
 */
using System;
using UnityEngine;
using Xunit;

namespace DungeonChess.Tests
{
    public class ConfigTests
    {
        public ConfigTests()
        {
            Game.Ready();
        }

        [Fact]
        public void RowsNameEachOtherAndAreShared()
        {
            var hero = ConfigDataBase.GetData<HeroConfig>("圣骑士");
            // A column that names another row resolves to that very row object, so the test uses
            // Assert.Same rather than Equal.
            Assert.Same(ConfigDataBase.GetData<ActiveSkillConfig>("斩击"), hero.normal_active_skill);
            Assert.Same(hero, ParameterConfig.Data.init_hero[0]);
            Assert.Same(ConfigDataBase.GetData<RoomConfig>("墓穴"), ConfigDataBase.GetData<TaskConfig>(1).room);
            var monsters = ConfigDataBase.GetData<MonsterGroupConfig>("骷髅组").GetMonsters();
            Assert.Equal(2, monsters.Count);
            Assert.All(monsters, m => Assert.Same(ConfigDataBase.GetData<MonsterConfig>("骷髅"), m));
            Assert.Equal(3, ConfigDataBase.GetData<ItemConfig>("维生素A1").arg_int_between[0, 1, 1]);
        }

        [Fact]
        public void AMissingRowIsNullOnlyWhenNotRequired()
        {
            // With required set to false a missing key gives null; the default call throws
            // ArgumentException instead.
            Assert.Null(ConfigDataBase.GetData<ItemConfig>("没有", false));
            Assert.Throws<ArgumentException>(() => ConfigDataBase.GetData<ItemConfig>("没有"));
            Assert.False(ConfigDataBase.Exists<ActiveSkillConfig>("没有"));
            // GetDataByProperty returns null when no row holds the value, here a count of 9, and
            // otherwise returns the matching row.
            Assert.Null(ConfigDataBase.GetDataByProperty<AppointedRateConfig>("count", 9));
            Assert.Equal("c2", ConfigDataBase.GetDataByProperty<AppointedRateConfig>("count", 2).key);
        }

        [Fact]
        public void TextComesInTheGamesLanguageAndAMissingKeyShowsItself()
        {
            Assert.Equal("圣骑士", LanguageConfig.GetContent("hero_name_圣骑士"));
            // languageType is static, so the test sets it back to Chinese; otherwise later tests
            // would read English text.
            LanguageConfig.languageType = LanguageConfig.LanguageType.English;
            Assert.Equal("Paladin", LanguageConfig.GetContent("hero_name_圣骑士"));
            LanguageConfig.languageType = LanguageConfig.LanguageType.Chinese;
            // A key with no row comes back as the key itself, so missing text shows up on screen.
            Assert.Equal("text_no_row", LanguageConfig.GetContent("text_no_row"));
        }

        [Fact]
        public void ReferenceTablesTakeTheLastRowAtOrBelow()
        {
            Assert.Equal(0.6f, DistanceReferenceConfig.GetValue(3, true));
            Assert.Equal(1f, DistanceReferenceConfig.GetValue(0, false));
            Assert.Equal(0f, HpReferenceConfig.GetValue(0.95f, false));
            Assert.Equal(1f, HpReferenceConfig.GetValue(0.5f, true));
        }

        [Fact]
        public void TheSuccessRateFallsBackToTheEdgeRows()
        {
            var hero = HeroData.Creat(ConfigDataBase.GetData<HeroConfig>("圣骑士"));
            hero.actProperty[GameProperty.lv] = 5;
            var task = ConfigDataBase.GetData<TaskConfig>("墓穴清扫");
            // No clears (0.1) and the first board's star gap of 0 (0.1) have rows; the level gap
            // of 4 has none and takes the last row (0.3); the sum is shared by max_hero 2.
            Assert.Equal(0.25f, AppointedRateConfig.GetRate(new System.Collections.Generic.List<HeroData> { hero }, task, 0), 3);
        }

        [Fact]
        public void HelpersReadTheirRows()
        {
            Assert.Equal(new Color(1, 0, 0, 1), ColorConfig.GetColor("red"));
            Assert.Equal("对1~1格内的敌人造成物理伤害，冷却0回合，消耗100行动、0法力",
                ConfigDataBase.GetData<ActiveSkillConfig>("斩击").GetDescip());
            // The self expression starts from the all-targets result: 10 * 2 + 1.
            var property = new Property();
            // GetRank returns the rank and also writes it into the property passed in, under
            // "rank".
            Assert.Equal(21f, ConfigDataBase.GetData<SkillRankFixerConfig>("support").GetRank(10, property, null, null));
            Assert.Equal(21f, property["rank"]);
        }
    }
}
