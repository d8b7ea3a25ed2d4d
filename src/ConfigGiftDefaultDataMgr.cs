/*
 * Builds per-screen lists of default gift bundle entries and answers lookups against them. The
 * ConfigGiftDefaultData rows are loaded lazily from the ConfigManager into a dictionary keyed by
 * id. ClassifyDefaultGiftBagData expands each row into one entry per configured location.
 * ClassifySystemConfig instead builds entries from a '#'-separated string, using hard-coded bundle
 * arrays. Both routines clear the shared static lists and restart the running local id counter, so
 * whichever ran last decides most of the list contents. Button and price styles come from 50-slot
 * flag arrays indexed by a purchase record's app product id minus one, and GetData picks the
 * highest-priority entry that the gift window accepts.
 */
using System;
using System.Collections.Generic;

public class ConfigGiftDefaultDataMgr
{
    /// <summary>
    /// Raw config rows keyed by their id. It stays null until Load or Add creates it, and a null
    /// value is what makes Get, GetGiftDefaultData, GetGiftDefaultDataById and both classify
    /// methods call Load.
    /// </summary>
    private static Dictionary<int, ConfigGiftDefaultData> _giftDefaultData;

    /// <summary>
    /// Per-screen candidate lists shared by the whole program. They are rebuilt by
    /// ClassifySystemConfig or ClassifyDefaultGiftBagData, searched by Id in GetDefaultData, and
    /// pruned in place by GetData.
    /// </summary>
    public static List<GiftBagWindow.GiftDefaultData> CityWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//city
    public static List<GiftBagWindow.GiftDefaultData> CharacterDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//character
    public static List<GiftBagWindow.GiftDefaultData> PetsWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//pet
    public static List<GiftBagWindow.GiftDefaultData> ResultWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//result
    public static List<GiftBagWindow.GiftDefaultData> LevelWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//map  
    public static List<GiftBagWindow.GiftDefaultData> MapWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//map 
    public static List<GiftBagWindow.GiftDefaultData> PKMatchWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//pkmatch 
    public static List<GiftBagWindow.GiftDefaultData> DiamondSceneDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//diamondScene
    public static List<GiftBagWindow.GiftDefaultData> GoldSceneDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//goldScene
    public static List<GiftBagWindow.GiftDefaultData> TiliSceneDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//tiliScene
    public static List<GiftBagWindow.GiftDefaultData> LevelResultDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//LevelResult
    public static List<GiftBagWindow.GiftDefaultData> FlyAwayDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//FlyAway
    public static List<GiftBagWindow.GiftDefaultData> LevelPassDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//LevelPass
    public static List<GiftBagWindow.GiftDefaultData> PurchaseDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//Purchase
    public static List<GiftBagWindow.GiftDefaultData> LevelInsideDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//LevelInside
    public static List<GiftBagWindow.GiftDefaultData> StrengthenDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();//Strengthen
    public static List<GiftBagWindow.GiftDefaultData> giftDatas = new List<GiftBagWindow.GiftDefaultData>();//全部

    /// <summary>
    /// Running id handed to each built entry. Both classify methods reset it to 1 and advance it as
    /// entries are made, and GetDefaultData matches against these values, so ids are only unique
    /// within one classify pass.
    /// </summary>
    public static int giftDefaultLocalId = 1;
    public static bool ClasssifyForServer = false;
    /// <summary>
    /// Last value parsed from an 'A' token. That token also copies it into every slot of the five
    /// flag arrays below, and InitConfig resets it to 0.
    /// </summary>
    public static int pattern = 0;

    /// <summary>
    /// Set by int.Parse of the 'C' token in ClassifySystemConfig, and reset to 0 by InitConfig.
    /// </summary>
    public static int player_change_flag = 0;// 产品调整价格    A


    /// <summary>
    /// Slot n-1 belongs to app product id n, so only ids 1 to 50 can be read without an index
    /// error. GetFuzzyFlagByPurchaseId reads this array, and its values become each entry's
    /// PriceStyle.
    /// </summary>
    public static int[] gift_fuzzy_flags = new int[50];    //风格模糊标记

    // 按钮显示样式标记     0无按钮，1只显示单价按钮 2显示单价按钮和直接购买按钮  
    public static int[] gift_btn_flags = new int[50];  

    // [只针对指定渠道，不用配censor，on，off,sdk_logic1，sdk_logic2]
    // 新手在等级1,2 ,: 1,   小于50级: 2,  小于90 : 3,  小于200 : 4, 大于200级 : 5,
    // logic(0,1,2,3) A面    1为新手  2= (美元< 20) 或（人民币<100）  3>= (美元≥ 20) 或（人民币≥100)
    public static int[] gift_sdk_logics = new int[50];
    
    // 按钮位置 0默认点右方，1，点右方
    public static int[] gift_btn_location = new int[50];

    // 手指动画
    public static int[] gift_finger_flags = new int[50];

    //自动选择道具功能开关
    public static int auto_choose_prop = 0 ;             //A

    // 好友商店第一档礼包
    public static int friendshop_control = 0 ;

    public static bool NewClasssifyForServer = false ;
    public static int sdk_logic = 0 ;               // 服务器下发参数，已弃用
    public static class SDKLogic { public const int Logic_Normal = 0, Logic_TreasureBox = 1, Logic_NoTip = 2; }
    

    /// <summary>
    /// SDKLogic 属性 本地设置
    /// </summary>
    public static void InitConfig()
    {
        // Zeroes every slot of the five flag arrays. The bound 50 matches their length. Until an
        // 'A' token runs, every flag getter returns 0 for valid products.
        for (int i = 0; i < 50; i++)
        {
            ConfigGiftDefaultDataMgr.gift_fuzzy_flags[i] = 0;
            ConfigGiftDefaultDataMgr.gift_btn_flags[i] = 0;
            ConfigGiftDefaultDataMgr.gift_sdk_logics[i] = 0;
            ConfigGiftDefaultDataMgr.gift_btn_location[i] = 0;
            ConfigGiftDefaultDataMgr.gift_finger_flags[i] = 0;
        }
        // Only the pattern and the two scalar flags are reset here. The per-screen lists,
        // auto_choose_prop and friendshop_control keep their current values.
        ConfigGiftDefaultDataMgr.pattern = 0;
        player_change_flag = 0;
        sdk_logic = 0;
    }
    /// <summary>
    /// Parses tokens whose first character picks an action and whose remainder is a decimal value.
    /// For example, "A1#B12#C0" sets all flags to 1, builds city entries with state 2, and sets
    /// player_change_flag to 0. The default string sets pattern 0, sets change flag 0, and ignores
    /// D.
    /// </summary>
    public static void ClassifySystemConfig( string msg= "A0#C0#D0")
    {

        Logger.Debug("ClassifySystemConfig");
        // Makes sure the config table is loaded before the lists are rebuilt. The token parsing
        // below builds entries only from its own bundle arrays.
        if (_giftDefaultData == null)
            ConfigGiftDefaultDataMgr.Load();
        // Clears all sixteen screen lists and restarts ids at 1, so entries from an earlier
        // classify pass never mix with the ones built here.
        ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.CharacterDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.PetsWindowDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.LevelWindowDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.PKMatchWindowDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.FlyAwayDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.LevelInsideDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.StrengthenDefaultGiftDatas.Clear();
        giftDefaultLocalId = 1;
        
        // Splitting "A0#C0#D0" gives "A0", "C0" and "D0". An empty message or a trailing '#'
        // yields an empty token, and Substring(0, 1) then throws ArgumentOutOfRangeException.
        string[] infos = msg.Split('#');
        Logger.Debug("infos.count == " + infos.Length);
        for (int i = 0; i < infos.Length; i++)
        {
            // For "B12" this gives firstChar "B" and leftStr "12". A one-character token such as
            // "D" leaves leftStr empty.
            string firstChar = infos[i].Substring(0, 1);
            string leftStr = infos[i].Substring(1, infos[i].Length-1);
            Logger.Debug("firstChar " + firstChar);
            switch (firstChar)
            {
                case "A":
                    // int.Parse throws FormatException for a non-numeric or empty remainder. The
                    // loop writes the same value into every slot of all five arrays, so this
                    // string cannot give different products different flags.
                    pattern = int.Parse(leftStr);
                    for (int j = 0; j < 50; j++)
                    {
                        ConfigGiftDefaultDataMgr.gift_fuzzy_flags[j] = pattern;
                        ConfigGiftDefaultDataMgr.gift_btn_flags[j] = pattern;
                        ConfigGiftDefaultDataMgr.gift_sdk_logics[j] = pattern;
                        ConfigGiftDefaultDataMgr.gift_btn_location[j] = pattern;
                        ConfigGiftDefaultDataMgr.gift_finger_flags[j] = pattern;
                    }
                    break;
                // leftStr holds the bundle index followed by one state digit. "12" gives index 1
                // and state 2, and "113" gives index 11 and state 3. Any other length leaves both
                // at 0, so nothing is built.
                case "B":
                    int bundleIndex = 0;
                    int state = 0;
                    if (leftStr.Length == 2)
                    {
                        bundleIndex = int.Parse(leftStr.Substring(0, 1));
                        state = int.Parse(leftStr.Substring(1, 1));
                    }
                    else if (leftStr.Length == 3)
                    {
                        bundleIndex = int.Parse(leftStr.Substring(0, 2));
                        state = int.Parse(leftStr.Substring(2, 1));
                    }

                    // State 0 means nothing is built or stored. Cases 10 and 12 therefore keep
                    // their previous flag values instead of being set to 0.
                    if (state != 0)
                    {
                        // Template for the primary entry. It takes the current counter as Id, but
                        // the counter only advances when the bundle's UI record exists, so a
                        // skipped bundle does not use up an id.
                        GiftBagWindow.GiftDefaultData data = new GiftBagWindow.GiftDefaultData();
                        data.Id = giftDefaultLocalId;
                        data.LocationId = bundleIndex;
                        data.Open_lv = 1001001;
                        data.Valid = 1;

                        ConfigGiftBagUIData t_gift = null;

                        // The state digit picks the primary bundle at array index state-1. A state
                        // larger than the array length throws IndexOutOfRangeException, for
                        // example state 2 in case 3. Indexes 2, 0 and any value not listed build
                        // nothing.
                        switch(bundleIndex)
                        {
                            case 1:

                                // The chosen bundle gets priority 130 and every other bundle in
                                // the array gets 120. With "B12", the entries are 10007 at 130,
                                // then 10005, 10009 and 10008 at 120, with ids 1 to 4 when all UI
                                // records exist.
                                int[] city_gift = { 10005, 10007, 10009, 10008 };

                                data.BundleId = city_gift[state - 1];
                                t_gift = ConfigGiftBagUIDataMgr.Get(city_gift[state - 1]);
                                // With no UI record the primary is dropped. The loop below still
                                // adds the alternates, so the list can hold only 120-priority
                                // entries.
                                if (t_gift != null)
                                {
                                    data.ButtonStyle = GetBtnFlagByPurchaseId(t_gift.purchase_id);
                                    data.PriceStyle = GetFuzzyFlagByPurchaseId(t_gift.purchase_id);
                                    data.Priority = 130;
                                    data.PopupFreq = 3;
                                    ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Add(data);
                                    giftDefaultLocalId++;
                                }
                                
                                // Adds every array member except the primary, in array order, each
                                // as a separate object with its own id.
                                for (int j = 0; j < city_gift.Length; j++)
                                {
                                    if (state - 1 != j)
                                    {
                                        GiftBagWindow.GiftDefaultData subData = new GiftBagWindow.GiftDefaultData();
                                        subData.Id = giftDefaultLocalId;
                                        subData.LocationId = bundleIndex;
                                        subData.BundleId = city_gift[j];
                                        subData.Open_lv = 1001001;
                                        subData.PopupFreq = 3;
                                        subData.Valid = 1;
                                        subData.Priority = 120;
                                        ConfigGiftBagUIData sub_t_gift = ConfigGiftBagUIDataMgr.Get(city_gift[j]);
                                        if(sub_t_gift !=null)
                                        {
                                            subData.ButtonStyle = GetBtnFlagByPurchaseId(sub_t_gift.purchase_id);
                                            subData.PriceStyle = GetFuzzyFlagByPurchaseId(sub_t_gift.purchase_id);
                                            ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Add(subData);
                                            giftDefaultLocalId++;
                                        }
                                    }
                                }
                                break;
                            case 3://金币底栏 1金币2钻石
                                // This array has one element, so only state 1 is accepted. The
                                // same holds for cases 4, 5 and 6.
                                int[] goldscene_gift = { 10011 };
                                data.BundleId = goldscene_gift[state - 1];
                                t_gift = ConfigGiftBagUIDataMgr.Get(goldscene_gift[state - 1]);
                                if (t_gift != null)
                                {
                                    data.ButtonStyle = GetBtnFlagByPurchaseId(t_gift.purchase_id);
                                    data.PriceStyle = GetFuzzyFlagByPurchaseId(t_gift.purchase_id);
                                    data.PopupFreq = 3;
                                    data.Priority = 130;
                                    ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas.Add(data);
                                    giftDefaultLocalId++;
                                }
                                break;
                            case 4://金币底栏 1金币2钻石
                                int[] diamondscene_gift = { 10010 };
                                data.BundleId = diamondscene_gift[state - 1];
                                t_gift = ConfigGiftBagUIDataMgr.Get(diamondscene_gift[state - 1]);
                                if (t_gift != null)
                                {
                                    data.ButtonStyle = GetBtnFlagByPurchaseId(t_gift.purchase_id);
                                    data.PriceStyle = GetFuzzyFlagByPurchaseId(t_gift.purchase_id);
                                    data.PopupFreq = 3;
                                    data.Priority = 130;
                                    ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas.Add(data);
                                    giftDefaultLocalId++;
                                }
                                break;
                            case 5://体力底栏 1体力
                                int[] tilicenescene_gift = { 10004 };
                                data.BundleId = tilicenescene_gift[state - 1];
                                t_gift = ConfigGiftBagUIDataMgr.Get(tilicenescene_gift[state - 1]);
                                if (t_gift != null)
                                {
                                    data.ButtonStyle = GetBtnFlagByPurchaseId(t_gift.purchase_id);
                                    data.PriceStyle = GetFuzzyFlagByPurchaseId(t_gift.purchase_id);
                                    data.Priority = 130;
                                    data.PopupFreq = 3;
                                    ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas.Add(data);
                                    giftDefaultLocalId++;
                                }
                                break;
                            case 6://强化 暂时没用
                                int[] strscene_gift = { 10003 };
                                data.BundleId = strscene_gift[state - 1];
                                t_gift = ConfigGiftBagUIDataMgr.Get(strscene_gift[state - 1]);
                                if (t_gift != null)
                                {
                                    data.ButtonStyle = GetBtnFlagByPurchaseId(t_gift.purchase_id);
                                    data.PriceStyle = GetFuzzyFlagByPurchaseId(t_gift.purchase_id);
                                    data.Priority = 130;
                                    data.PopupFreq = 3;
                                    ConfigGiftDefaultDataMgr.StrengthenDefaultGiftDatas.Add(data);
                                    giftDefaultLocalId++;
                                }
                                break;
                            case 7://关卡结算 1城市背包 2体力礼包 3主题背包
                                // Same primary and alternate pattern as the city case, with three
                                // bundles, all going into LevelResultDefaultGiftDatas.
                                int[] resultScene_gift = { 10008, 10002 , 10007 };
                                data.BundleId = resultScene_gift[state - 1];
                                t_gift = ConfigGiftBagUIDataMgr.Get(resultScene_gift[state - 1]);
                                if (t_gift != null)
                                {
                                    data.ButtonStyle = GetBtnFlagByPurchaseId(t_gift.purchase_id);
                                    data.PriceStyle = GetFuzzyFlagByPurchaseId(t_gift.purchase_id);
                                    data.Priority = 130;
                                    data.PopupFreq = 3;
                                    ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Add(data);
                                    giftDefaultLocalId++;
                                }
                                for (int j = 0; j < resultScene_gift.Length; j++)
                                {
                                    if (state - 1 != j)
                                    {
                                        GiftBagWindow.GiftDefaultData subData = new GiftBagWindow.GiftDefaultData();
                                        subData.Id = giftDefaultLocalId;
                                        subData.LocationId = bundleIndex;
                                        subData.BundleId = resultScene_gift[j];
                                        subData.Open_lv = 1001001;
                                        subData.Valid = 1;
                                        subData.PopupFreq = 3;
                                        subData.Priority = 120;// 第二优先级别
                                        ConfigGiftBagUIData sub_t_gift = ConfigGiftBagUIDataMgr.Get(resultScene_gift[j]);
                                        if (sub_t_gift != null)
                                        {
                                            subData.ButtonStyle = GetBtnFlagByPurchaseId(sub_t_gift.purchase_id);
                                            subData.PriceStyle = GetFuzzyFlagByPurchaseId(sub_t_gift.purchase_id);
                                            ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Add(subData);
                                            giftDefaultLocalId++;
                                        }
                                    }
                                }
                                break;
                            case 8://PVE过关 1体力 2钻石 3体力和钻石
                                // The same bundle set as the city case, but each entry goes into
                                // two lists.
                                int[] Pass_level = { 10005, 10007, 10009, 10008};
                                data.BundleId = Pass_level[state - 1];
                                t_gift = ConfigGiftBagUIDataMgr.Get(Pass_level[state - 1]);
                                if (t_gift != null)
                                {
                                    data.ButtonStyle = GetBtnFlagByPurchaseId(t_gift.purchase_id);
                                    data.PriceStyle = GetFuzzyFlagByPurchaseId(t_gift.purchase_id);
                                    data.Priority = 130;
                                    data.PopupFreq = 3;
                                    ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Add(data);// 城市背包
                                    giftDefaultLocalId++;


                                    // The same object is stored in both the LevelPass and Result
                                    // lists, so a change made through one list shows in the other.
                                    // The counter advances once per add here, so with "B81" the
                                    // primary gets id 1 and the first alternate gets id 3.
                                    ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas.Add(data);
                                    giftDefaultLocalId++;

                                }
                                for (int j = 0; j < Pass_level.Length; j++)
                                {
                                    if (state - 1 != j)
                                    {

                                        GiftBagWindow.GiftDefaultData subData = new GiftBagWindow.GiftDefaultData();
                                        subData.Id = giftDefaultLocalId;
                                        subData.LocationId = bundleIndex;
                                        subData.BundleId = Pass_level[j];
                                        subData.Open_lv = 1001001;
                                        subData.Valid = 1;
                                        subData.PopupFreq = 3;
                                        subData.Priority = 120;
                                        ConfigGiftBagUIData sub_t_gift = ConfigGiftBagUIDataMgr.Get(Pass_level[j]);
                                        if (sub_t_gift != null)
                                        {
                                            subData.ButtonStyle = GetBtnFlagByPurchaseId(sub_t_gift.purchase_id);
                                            subData.PriceStyle = GetFuzzyFlagByPurchaseId(sub_t_gift.purchase_id);
                                            ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Add(subData);// 城市背包
                                            // The alternate is shared between both lists like the
                                            // primary, but the counter advances only once for it.
                                            ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas.Add(subData);
                                            giftDefaultLocalId++;
                                        }
                                    }
                                }
                                break;
                            case 9://地图界面  暂时废弃
                                // Two bundles, so states 1 and 2 are accepted. The primary and
                                // alternates go into MapWindowDefaultGiftDatas.
                                int[] Scene_map = { 10005, 10009 };
                                data.BundleId = Scene_map[state - 1];
                                t_gift = ConfigGiftBagUIDataMgr.Get(Scene_map[state - 1]);
                                if (t_gift != null)
                                {
                                    data.ButtonStyle = GetBtnFlagByPurchaseId(t_gift.purchase_id);
                                    data.PriceStyle = GetFuzzyFlagByPurchaseId(t_gift.purchase_id);
                                    data.Priority = 130;
                                    data.PopupFreq = 3;
                                    ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas.Add(data);// 引导向
                                    giftDefaultLocalId++;

                                }
                                for (int j = 0; j < Scene_map.Length; j++)
                                {
                                    if (state - 1 != j)
                                    {
                                        GiftBagWindow.GiftDefaultData subData = new GiftBagWindow.GiftDefaultData();
                                        subData.Id = giftDefaultLocalId;
                                        subData.LocationId = bundleIndex;
                                        subData.BundleId = Scene_map[j];
                                        subData.Open_lv = 1001001;
                                        subData.Valid = 1;
                                        subData.PopupFreq = 3;
                                        subData.Priority = 120;
                                        ConfigGiftBagUIData sub_t_gift = ConfigGiftBagUIDataMgr.Get(Scene_map[j]);
                                        if (sub_t_gift != null)
                                        {
                                            subData.ButtonStyle = GetBtnFlagByPurchaseId(sub_t_gift.purchase_id);
                                            subData.PriceStyle = GetFuzzyFlagByPurchaseId(sub_t_gift.purchase_id);
                                            ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas.Add(subData);
                                            giftDefaultLocalId++;
                                        }
                                    }
                                }
                                break;
                            case 10:// level 里面是否关闭
                                 // This case only stores the state digit. The prepared template is
                                 // discarded and the counter does not move.
                                 auto_choose_prop = state;
                                break;
                            case 11://关卡内促销礼包 1体力 2钻石
                                // Three bundles, so states 1 to 3 are accepted. These entries use
                                // Open_lv 0 instead of the template value, both for the primary
                                // and for the alternates.
                                int[] level_gift = { 10005, 10007, 10008 };
                                data.BundleId = level_gift[state - 1];
                                t_gift = ConfigGiftBagUIDataMgr.Get(level_gift[state - 1]);
                                if (t_gift != null)
                                {
                                    data.ButtonStyle = GetBtnFlagByPurchaseId(t_gift.purchase_id);
                                    
                                    data.Priority = 130;
                                    data.Open_lv = 0;
                                    data.PopupFreq = 3;
                                    data.PriceStyle = GetFuzzyFlagByPurchaseId(t_gift.purchase_id);
                                    ConfigGiftDefaultDataMgr.LevelInsideDefaultGiftDatas.Add(data);
                                    giftDefaultLocalId++;
                                }
                                for (int j = 0; j < level_gift.Length; j++)
                                {
                                    if (state - 1 != j)
                                    {
                                        GiftBagWindow.GiftDefaultData subData = new GiftBagWindow.GiftDefaultData();
                                        subData.Id = giftDefaultLocalId;
                                        subData.LocationId = bundleIndex;
                                        subData.BundleId = level_gift[j];
                                        subData.Open_lv = 0;
                                        subData.Priority = 120;
                                        subData.PopupFreq = 3;
                                        subData.Valid = 1;
                                        ConfigGiftBagUIData sub_t_gift = ConfigGiftBagUIDataMgr.Get(level_gift[j]);
                                        if (sub_t_gift != null)
                                        {
                                            subData.ButtonStyle = GetBtnFlagByPurchaseId(sub_t_gift.purchase_id);
                                            subData.PriceStyle = GetFuzzyFlagByPurchaseId(sub_t_gift.purchase_id);
                                            ConfigGiftDefaultDataMgr.LevelInsideDefaultGiftDatas.Add(subData);
                                            giftDefaultLocalId++;
                                        }
                                        
                                    }
                                }
                                break;
                            case 12:// 好友商店1,2
                                // Like case 10, this only records the state digit and builds no
                                // entry.
                                friendshop_control = state;
                                break;
                        }
                        

                    }
                    
                    break;
                case "C":
                    // int.Parse throws FormatException if the remainder is not a number.
                    player_change_flag = int.Parse(leftStr);
                    break;
                // Accepted and ignored, so the default message's "D0" token does not reach the
                // error branch.
                case "D":
                    break;
                default:
                    // Unknown leading characters are logged and parsing continues with the next
                    // token.
                    Logger.Error("类型" + firstChar + "解析异常");
                    break;

            }
        }

    }

    /// <summary>
    /// Performs no check and returns true on every call.
    /// </summary>
    public static bool IsVaild()
    {
        
        return true;
    }

    

    /// <summary>
    /// Looks up the purchase record and uses its app product id, parsed as an int, minus one as the
    /// array index. For example, "3" reads slot 2. A missing record or empty id returns 0, a
    /// non-numeric id throws FormatException, and an id outside 1 to 50 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static int GetGiftFingerFlagByPurchaseId(int purchaseId)
    {
        var purchaseData = ConfigPurchaseDataMgr.Get(purchaseId);
        if (purchaseData == null || purchaseData.app_product_id.ToString()== string.Empty)
        {
            return 0;
        }
        return gift_finger_flags[int.Parse(purchaseData.app_product_id) - 1];
    }

    /// <summary>
    /// Same lookup and failure cases as the finger getter, but reads gift_fuzzy_flags. Every
    /// builder in this class uses it for PriceStyle.
    /// </summary>
    public static int GetFuzzyFlagByPurchaseId(int purchaseId)
    {
        var purchaseData = ConfigPurchaseDataMgr.Get(purchaseId);
        if (purchaseData == null || purchaseData.app_product_id.ToString() == string.Empty)
        {
            return 0;
        }
        return gift_fuzzy_flags[int.Parse(purchaseData.app_product_id) - 1];
    }

    /// <summary>
    /// Same lookup as the others, reading gift_btn_flags. ClassifySystemConfig copies the value
    /// directly into ButtonStyle, while ClassifyDefaultGiftBagData collapses it to 1 or 2.
    /// </summary>
    public static int GetBtnFlagByPurchaseId(int purchaseId)
    {
        var purchaseData = ConfigPurchaseDataMgr.Get(purchaseId);
        if (purchaseData == null || purchaseData.app_product_id == string.Empty)
        {
            return 0;
        }
        return gift_btn_flags[int.Parse(purchaseData.app_product_id) - 1];
    }

    /// <summary>
    /// Same lookup pattern, reading gift_sdk_logics.
    /// </summary>
    public static int GetSdkLogicByPurchaseId(int purchaseId)
    {
        var purchaseData = ConfigPurchaseDataMgr.Get(purchaseId);
        if (purchaseData == null || purchaseData.app_product_id.ToString() == string.Empty)
        {
            return 0;
        }
        return gift_sdk_logics[int.Parse(purchaseData.app_product_id) - 1];
    }

    /// <summary>
    /// Inserts a row, or replaces a row with the same id, so a later duplicate wins. Creating the
    /// dictionary here also turns later Load calls into no-ops, because Load runs only while the
    /// dictionary is null.
    /// </summary>
    public static void Add(ConfigGiftDefaultData data)
    {
        if (_giftDefaultData == null)
            _giftDefaultData = new Dictionary<int, ConfigGiftDefaultData>();

        if (_giftDefaultData.ContainsKey(data.id))
            _giftDefaultData[data.id] = data;
        else
            _giftDefaultData.Add(data.id, data);
    }

    /// <summary>
    /// Tries one lazy load, then returns the row with this id, or null if the table could not be
    /// loaded or has no such id.
    /// </summary>
    public static ConfigGiftDefaultData Get(int id)
    {
        if (_giftDefaultData == null)
            ConfigGiftDefaultDataMgr.Load();

        if (_giftDefaultData != null && _giftDefaultData.ContainsKey(id))
            return _giftDefaultData[id];
        return null;
    }

    /// <summary>
    /// Scans the rows for the one whose id equals the enum value and builds a standalone entry from
    /// it. The entry is not added to any list. Null is returned when no row matches or the table
    /// cannot be loaded.
    /// </summary>
    public static GiftBagWindow.GiftDefaultData GetGiftDefaultData(GiftBagWindow.GiftBagType giftDefaultId)
    {
        if (_giftDefaultData == null)
            ConfigGiftDefaultDataMgr.Load();
        // Load leaves the dictionary null when the ConfigManager is missing or returns no rows, so
        // this second check is needed before enumerating.
        if (_giftDefaultData == null)
            return null;
        foreach (var item in _giftDefaultData)
        {
            if (item.Value.id == (int)giftDefaultId)
            {
                GiftBagWindow.GiftDefaultData data = new GiftBagWindow.GiftDefaultData();
                // Id is the bundle id rather than a counter value, so GetDefaultData cannot find
                // this entry by a classify-pass id.
                data.Id = item.Value.bundle_id;
                data.LocationId = (int)LocationType.LayerType;
                data.PopupFreq = 3;
                data.LocationArgs = item.Value.location_args;
                data.BundleId = item.Value.bundle_id;
                data.Valid = 1;
                ConfigGiftBagUIData t_gift = ConfigGiftBagUIDataMgr.Get(item.Value.bundle_id);
                // This one gift type always shows button style 2, whatever its product's button
                // flag says.
                if (giftDefaultId == GiftBagWindow.GiftBagType.GiftBagType_CZ_JueSe)
                {
                    data.ButtonStyle = 2;
                }else
                {
                    data.ButtonStyle = GetBtnFlagByPurchaseId(t_gift.purchase_id);
                }
                data.PriceStyle = GetFuzzyFlagByPurchaseId(t_gift.purchase_id);// 需要把所有有角色的设计为 逐条的。 
                data.Priority = item.Value.priority;
                // Only the first open level is used, even when the row lists several locations
                // with their own levels.
                data.Open_lv = item.Value.open_lv[0];
                return data;
            }
        }

        return null;
    }


    /// <summary>
    /// 得到礼包数据
    /// </summary>
    /// <param name="bundle_id"></param>
    /// <returns></returns>
    public static GiftBagWindow.GiftDefaultData GetGiftDefaultDataById(int bundle_id)
    {
        if (_giftDefaultData == null)
            ConfigGiftDefaultDataMgr.Load();
        if (_giftDefaultData == null)
            return null;
        foreach (var item in _giftDefaultData)
        {
            if (item.Value.bundle_id == bundle_id)
            {
                GiftBagWindow.GiftDefaultData data = new GiftBagWindow.GiftDefaultData();
                data.Id = item.Value.bundle_id;
                data.LocationId = (int)LocationType.LayerType;
                data.PopupFreq = 3;
                data.LocationArgs = item.Value.location_args;
                data.BundleId = item.Value.bundle_id;
                data.Valid = 1;
                ConfigGiftBagUIData t_gift = ConfigGiftBagUIDataMgr.Get(item.Value.bundle_id);
                data.ButtonStyle = GetBtnFlagByPurchaseId(t_gift.purchase_id);
                data.PriceStyle = GetFuzzyFlagByPurchaseId(t_gift.purchase_id);// 需要把所有有角色的设计为 逐条的。 
                data.Priority = item.Value.priority;
                data.Open_lv = 0;
                return data;
            }
        }

        return null;
    }

    /// <summary>
    /// Expands each config row into one entry per element of its location_id array. popup_freq and
    /// open_lv are indexed in step with it, so they must be at least as long or an
    /// IndexOutOfRangeException follows.
    /// </summary>
    public static void ClassifyDefaultGiftBagData()
    {
        if (_giftDefaultData == null)
            ConfigGiftDefaultDataMgr.Load();

        // Only fourteen lists are cleared here. LevelInsideDefaultGiftDatas and
        // StrengthenDefaultGiftDatas keep whatever a previous ClassifySystemConfig put in them.
        ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.CharacterDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.PetsWindowDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.LevelWindowDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.PKMatchWindowDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.FlyAwayDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Clear();
        ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas.Clear();
        giftDefaultLocalId = 1;
        if (_giftDefaultData != null)
        {
            foreach (var item in _giftDefaultData)
            {
                // The counter advances in the loop header, so every location uses up an id,
                // including those that are logged or ignored below. A row with location_id {1, 4}
                // starting at id 5 yields id 5 in the city list and id 6 in the result list.
                for (int i = 0; i < item.Value.location_id.Length; ++i, ++giftDefaultLocalId)
                {
                    GiftBagWindow.GiftDefaultData data = new GiftBagWindow.GiftDefaultData();
                    data.Id = giftDefaultLocalId;
                    data.LocationId = item.Value.location_id[i];
                    data.PopupFreq = item.Value.popup_freq[i];
                    data.LocationArgs = item.Value.location_args;
                    data.BundleId = item.Value.bundle_id;
                    data.Priority = item.Value.priority;
                    data.Open_lv = item.Value.open_lv[i];
                    data.Valid = 1;
                    ConfigGiftBagUIData t_gift = ConfigGiftBagUIDataMgr.Get(item.Value.bundle_id);
                    // Any nonzero button flag becomes style 2, and a zero flag becomes style 1.
                    // After InitConfig every entry built here gets style 1.
                    data.ButtonStyle = (GetBtnFlagByPurchaseId(t_gift.purchase_id) != 0 ? 2 : 1);// 需要把所有有角色的设计为 逐条的。 
                    data.PriceStyle = GetFuzzyFlagByPurchaseId(t_gift.purchase_id);
                   

                    Logger.Debug("BundleId = " + data.BundleId + " PriceStyle == "+ data.PriceStyle);
                    // Locations 1 to 14 map to the fourteen cleared lists. 15, 17, 20 and
                    // LocationType.LayerType are accepted without being stored. LayerType's value
                    // must differ from every other label, since case labels must be distinct.
                    switch (item.Value.location_id[i])
                    {
                        case 1:
                            ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Add(data);
                            break;
                        case 2:
                            ConfigGiftDefaultDataMgr.CharacterDefaultGiftDatas.Add(data);
                            break;
                        case 3:
                            ConfigGiftDefaultDataMgr.PetsWindowDefaultGiftDatas.Add(data);
                            break;
                        case 4:
                            ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas.Add(data);
                            break;
                        case 5:
                            ConfigGiftDefaultDataMgr.LevelWindowDefaultGiftDatas.Add(data);
                            break;
                        case 6:
                            ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas.Add(data);
                            break;
                        case 7:
                            ConfigGiftDefaultDataMgr.PKMatchWindowDefaultGiftDatas.Add(data);
                            break;
                        case 8:
                            ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas.Add(data);
                            break;
                        case 9:
                            ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas.Add(data);
                            break;
                        case 10:
                            ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas.Add(data);
                            break;
                        case 11:
                            ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Add(data);
                            break;
                        case 12:
                            ConfigGiftDefaultDataMgr.FlyAwayDefaultGiftDatas.Add(data);
                            break;
                        case 13:
                            ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Add(data);
                            break;
                        case 14:
                            ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas.Add(data);
                            break;
                        case 15:
                            break;
                        case (int)LocationType.LayerType:
                            break;
                        case 17:
                            break;
                        case 20:
                            break;
                        default:
                            Logger.Error("{0}位置配置不正确，请重新配置", item.Value.id);
                            break;
                    }


                }
            }
        }
    }

    /// <summary>
    /// Sorts the caller's list in place by descending priority and asks the gift window whether the
    /// top entry may open. If it is refused, that entry is removed from the caller's list for good
    /// and the rest is tried recursively. An empty list returns null. With priorities 130, 120 and
    /// 120 and a refused 130, the next check is one of the 120 entries, in whichever order Sort
    /// left them.
    /// </summary>
    public static GiftBagWindow.GiftDefaultData GetData(List<GiftBagWindow.GiftDefaultData> giftDefaultData)
    {
        GiftBagWindow.GiftDefaultData data = null;
        if (giftDefaultData.Count > 0)
        {
            giftDefaultData.Sort((a, b) => b.Priority - a.Priority);
            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftDefaultData[0]) == true)
            {
                data = giftDefaultData[0];
                return data;
            }
            else
            {
                // Removes the element at index 0, since it is the first occurrence of itself.
                // Later calls on the same static list will not see the refused entry again.
                giftDefaultData.Remove(giftDefaultData[0]);
                data = GetData(giftDefaultData);
            }
        }
        return data;
    }

    /// <summary>
    /// Searches the lists in a fixed order and returns the first entry with this Id, or null.
    /// LevelInside and Strengthen entries are never found here. A case 8 entry shared by two lists
    /// is found through the Result list first.
    /// </summary>
    public static GiftBagWindow.GiftDefaultData GetDefaultData(int id)
    {
        GiftBagWindow.GiftDefaultData data = null;

        for (int i = 0; i < ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.CharacterDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.CharacterDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.CharacterDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.PetsWindowDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.PetsWindowDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.PetsWindowDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.LevelWindowDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.LevelWindowDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.LevelWindowDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.PKMatchWindowDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.PKMatchWindowDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.PKMatchWindowDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.FlyAwayDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.FlyAwayDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.FlyAwayDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas[i];
            }
        }
        for (int i = 0; i < ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas.Count; i++)
        {
            if (ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas[i].Id == id)
            {
                return ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas[i];
            }
        }
        return data;
    }

    /// <summary>
    /// Looks for an entry with the same location and bundle. If one is found, it is removed and the
    /// given data is appended at the end, which changes the list order. When nothing matches, the
    /// list is left unchanged and false is returned.
    /// </summary>
    public static bool HasGiftData(List<GiftBagWindow.GiftDefaultData> giftDataList, GiftBagWindow.GiftDefaultData data)
    {
        bool isExit = false;
        for (int i = 0; i < giftDataList.Count; i++)
        {
            if (data.LocationId == giftDataList[i].LocationId && data.BundleId == giftDataList[i].BundleId)
            {
                isExit = true;
                giftDataList.Remove(giftDataList[i]);
                giftDataList.Add(data);
                break;
            }
        }

        return isExit;
    }

    /// <summary>
    /// Builds a new shuffled list by inserting each item at a random position from 0 to the current
    /// count. The input list itself is not changed.
    /// </summary>
    public static List<T> RandomSortList<T>(List<T> ListT)
    {
        System.Random random = new System.Random();
        List<T> newList = new List<T>();
        foreach (T item in ListT)
        {
            newList.Insert(random.Next(newList.Count + 1), item);
        }
        return newList;
    }

    /// <summary>
    /// Runs only while the dictionary is null and a ConfigManager instance exists. An empty or null
    /// config array leaves the dictionary null, so the next Get or classify call tries again.
    /// </summary>
    public static void Load ()
    {
        if (_giftDefaultData == null && Singleton<ConfigManager>.Instance != null)
        {
            var configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigGiftDefaultData>();
            if (configs != null && configs.Length > 0)
            {
                for (int i = 0; i < configs.Length; i++)
                {
                    Add(configs[i]);                    
                }
            }
            else
            {
                Logger.Debug("ConfigGiftDefaultData为null。");
            }
        }     
    }
}
