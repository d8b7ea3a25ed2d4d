/*
 * Starts the game the way it starts on a device, then checks three things: row lookups in the
 * shipped config tables, how a gift-bag config string is turned into flags and bag lists, and that
 * a zero auto-use chance never preselects a start item. The tables and the gift and item managers
 * are static. Each test relies on a fresh game start to reset them, but tests also change some
 * values directly. auto_choose_prop is reset in a finally block, while the edited constant rows
 * stay edited.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Config tables (issue 5): loading the shipped StreamingAssets tables, the gift-bag server string,
// and the start-item auto-selection chance.
public class ConfigTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test begins on a fresh engine and an
    /// empty save folder. GameHarness.Start also sets auto_choose_prop back to 0.
    /// </summary>
    public ConfigTests()
    {
        // GameMgr.Awake runs ConfigControl.Load (and loads the save data in its callback).
        GameHarness.Start();
    }

    [Fact]
    public void LoadFillsTheManagersFromTheShippedTables()
    {
        Assert.Equal("技能药水", ConfigItemDataMgr.Get(21005).name);
        // An id that has no row returns null and does not throw.
        Assert.Null(ConfigItemDataMgr.Get(10001));
        Assert.Equal(5, ConfigPurchaseDataMgr.Get(40060314).GetGiftItems().Count);
        Assert.Equal("1", ConfigPurchaseDataMgr.Get(40060101).app_product_id);
        // one purchase row per id: the 大宝 bag sells its own row
        Assert.Equal(ConfigManager.Rows<ConfigPurchaseData>().Length, ConfigManager.Rows<ConfigPurchaseData>().Select(p => p.id).Distinct().Count());
        Assert.Equal("大宝礼包", ConfigPurchaseDataMgr.Get(ConfigGiftBagUIDataMgr.Get(10012).purchase_id).name);
        Assert.Equal(30, ConfigConstantDataMgr.GetInt("tili_max"));
        Assert.Contains("{0}", ConfigMultilingualDataMgr.Get(60).value);
        Assert.NotNull(ConfigTipsDataMgr.Get(10037).caption);
        Assert.Equal(1001003, ConfigPlayerDataMgr.Get(10006).cost[0]);
        // GetLevelPlayer maps a cost id back to the player row that lists it. Row 10006 has
        // 1001003 as its first cost, so 1001003 maps to 10006.
        Assert.Equal(10006, ConfigPlayerDataMgr.GetLevelPlayer()[1001003]);
        int maxLv = ConfigPlayerLvDataMgr.GetMaxLv(10001);
        // The level table still has a row one level past what GetMaxLv returns.
        Assert.NotNull(ConfigPlayerLvDataMgr.GetData(10001, maxLv + 1));
        ConfigDungeonData dungeon = ConfigDungeonDataMgr.Get(1001001);
        Assert.NotEqual(dungeon.GetTargetNum(0), dungeon.GetTargetNum(1));
        // The completeValue of star 2's condition is the same number as target index 2.
        Assert.Equal(dungeon.GetTargetNum(2), dungeon.GetConditionByStar(2).completeValue);
        Assert.NotEmpty(dungeon.GetReward(ConfigDungeonData.RewardType.FirstSuccess));
        Assert.Equal(1001002, ConfigDungeonDataMgr.GetNextDungeonId(1001001));
        // Asking for the id one past GetCount gives null.
        Assert.Null(ConfigDungeonStarRewardDataMgr.Get(ConfigDungeonStarRewardDataMgr.GetCount() + 1));
        Assert.NotEmpty(ConfigTreasureboxDataMgr.GetFinalBoxList(0));
        Assert.NotNull(ConfigTreasureboxDataMgr.GetDataByIndex());
        Assert.NotNull(ConfigBuffDataMgr.Get(ConfigBlessDataMgr.GetRandomBuffIdByItemId(22002)));
        Assert.NotEmpty(ConfigItemShopDataMgr.GetFlyAwayItemsList(IKupaoMode.Types.Task));
        // Assert.Same checks that each call returns the same cached list object, not just an equal
        // one.
        Assert.Same(ConfigItemShopDataMgr.GetFlyAwayItemsList(IKupaoMode.Types.Infinite), ConfigItemShopDataMgr.GetFlyAwayItemsList(IKupaoMode.Types.Infinite));
        Assert.Equal(10013, ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_CZ_Invented).BundleId);
    }

    [Fact]
    public void ClassifySystemConfigSetsFlagsAndListsAndGetDataPicksTheBestBagThatMayOpen()
    {
        ConfigGiftDefaultDataMgr.InitConfig();
        // A1: pattern 1 in every flag; B11: city screen, state 1 promotes 10005; B102: auto-choose
        // props on; C1: player change on; D ignored.
        ConfigGiftDefaultDataMgr.ClassifySystemConfig("A1#B11#B102#C1#D7");
        Assert.Equal(1, ConfigGiftDefaultDataMgr.pattern);
        Assert.Equal(1, ConfigGiftDefaultDataMgr.gift_btn_flags[49]);
        Assert.Equal(1, ConfigGiftDefaultDataMgr.player_change_flag);
        // B102 stores 2 here, which is a different value from the 1 that the last test sets by
        // hand.
        Assert.Equal(2, ConfigGiftDefaultDataMgr.auto_choose_prop);
        List<GiftBagWindow.GiftDefaultData> city = ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas;
        Assert.Equal(4, city.Count);
        Assert.Equal(10005, city.Find(d => d.Priority == 130).BundleId);
        Assert.Equal(1, city[0].ButtonStyle);
        Assert.Empty(ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas);

        // Stages passed so the bags' open level (1001001) is reached; double gold (the
        // promoted bag's item) is already owned, so that bag may not open and a 120 one is chosen.
        GameData.SetDungeonStar(1001001, 3);
        GameData.SetDungeonStar(1001002, 3);
        GameData.globalData.doublegold_infinite = 2;
        // GetData also removes bags that may not open from the list it is given. That is why 10005
        // is no longer in city afterwards.
        GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetData(city);
        Assert.NotNull(data);
        Assert.Equal(120, data.Priority);
        Assert.DoesNotContain(city, d => d.BundleId == 10005);

        // With the owned count back at 1, classifying again brings 10005 back, and it wins as the
        // promoted bag.
        GameData.globalData.doublegold_infinite = 1;
        ConfigGiftDefaultDataMgr.ClassifySystemConfig("A0#B11");
        Assert.Equal(10005, ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas).BundleId);

        // a second classify replaces the in-level and strengthen bags too
        ConfigGiftDefaultDataMgr.ClassifySystemConfig("A0#B111#B61");
        // The same string is classified twice. The counts below stay 3 and 1, so the second call
        // replaces the lists instead of adding to them.
        ConfigGiftDefaultDataMgr.ClassifySystemConfig("A0#B111#B61");
        Assert.Equal(3, ConfigGiftDefaultDataMgr.LevelInsideDefaultGiftDatas.Count);
        Assert.Single(ConfigGiftDefaultDataMgr.StrengthenDefaultGiftDatas);
        // every bag gets an id of its own, which finds it
        ConfigGiftDefaultDataMgr.ClassifySystemConfig("A0#B31#B41#B51#B11");
        // The first bag of each scene is looked up by its Id and must come back as the identical
        // object.
        foreach (var bag in new[] { ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas[0], ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas[0], ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas[0] })
            Assert.Same(bag, ConfigGiftDefaultDataMgr.GetDefaultData(bag.Id));
    }

    [Fact]
    public void ItemShopWithPercentZeroNeverAutoSelects()
    {
        // The constant row is edited in place, so this zero chance applies to the rest of the
        // test.
        ConfigConstantDataMgr.Get("use_item_pencent").value = "0";
        // One star on the level named by the constant meets the level condition, so the percent is
        // the only thing left that could block selection.
        GameData.SetDungeonStar(ConfigConstantDataMgr.GetInt("use_item_when_level_pass"), 1);
        ConfigGiftDefaultDataMgr.auto_choose_prop = 1;
        try
        {
            // The choice is random, so it is repeated 300 times. With a percent of 0, no round may
            // mark any item true.
            for (int i = 0; i < 300; i++)
            {
                ItemShopDataMgr.InitTaskStartUsingItemDict();
                ItemShopDataMgr.InitInfiniteStartUsingItemDict();
                Assert.DoesNotContain(true, ItemShopDataMgr.TaskStartUsingItemDict.Values);
                Assert.DoesNotContain(true, ItemShopDataMgr.InfiniteStartUsingItemDict.Values);
            }
        }
        finally
        {
            // auto_choose_prop is static and lives beyond this test, so it is reset even when an
            // assert fails.
            ConfigGiftDefaultDataMgr.auto_choose_prop = 0;
        }
    }
}
