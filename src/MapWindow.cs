/*
 * Drives the level-select map: it builds the dungeon nodes from config and save data, animates the
 * newest unlocked node, and runs the level detail panel with its start-of-level item shop,
 * blessing and stamina checks before switching to the task game state. A dungeon id comes from the
 * node hierarchy as the theater node's name times 1000 plus the dungeon node's name, and
 * curDungeonId carries the clicked id into the detail and play steps. OnStart caches widgets and
 * builds the shop rows once. Each activation runs Reflesh, which sets min, max and
 * GameData.dungeonData.cur for RefleshDungeon and PlayPassDungeon. _OnBuyClick records curCell so
 * that RewardForPurchase can finish a real-money purchase later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

/// <summary>
/// One instance of this window is reached through SingletonWindow&lt;MapWindow&gt;.Instance, which
/// the effect-loading callback in OnPlay uses to check that the window still exists.
/// </summary>
public class MapWindow : SingletonWindow<MapWindow>
{
    /// <summary>
    /// Highest and lowest unlocked dungeon ids, filled by GameData.GetDungeonMinMax in Reflesh and
    /// read by RefleshDungeon; a node counts as open when min &lt;= id &lt;= max.
    /// </summary>
    private int max;
    private int min;
    /// <summary>
    /// Node of the dungeon whose id equals max, found in Reflesh; PlayPassDungeon animates its
    /// "point" children and then clears this reference.
    /// </summary>
    private UnityEngine.GameObject thePlayPassDungeon;
    private UnityEngine.GameObject dungeon;
    private UnityEngine.GameObject BtnReturn;
    private UIPanel MapScroll;
    private UnityEngine.GameObject LevelDetail;
    private UnityEngine.GameObject BtnDetailReturn;
    private UnityEngine.GameObject BtnPlay;
    private UILabel LabDetailLevelname;
    private UILabel LabDetailDosth;
    private UILabel LabDetailTili;
    private UISprite SprDetailGoal;
    private UnityEngine.GameObject DetailStar;
    private UILabel LabDetailShoptip;


    private UnityEngine.GameObject shopItemTmp;
    private UnityEngine.GameObject grid;
    private UILabel LabBless;

    private UILabel lb_starNum;


    /// <summary>
    /// Static so that code outside this window can read or preset it; OnClickDungeon sets it, and
    /// ShowDetail, RefleshLife, OnClickPlay and OnPlay read it.
    /// </summary>
    public static int curDungeonId;
    /// <summary>
    /// When true, the next Reflesh (or PlayPassDungeon, if a node animation is running) opens the
    /// level detail once and then clears the flag.
    /// </summary>
    public static bool openWithDetail;
	public static bool openInstruct;

    /// <summary>
    /// Set true by ShowDetail and false by OnClickDetailReturn, so it mirrors whether the detail
    /// panel was last opened or closed through those two methods.
    /// </summary>
    public static bool hasOpenDetail;

    private UnityEngine.GameObject effect;
    private UnityEngine.GameObject getplayer;

    /// <summary>
    /// Callback stored by _OnBuyClick for the current purchase; RewardForPurchase invokes it with
    /// BuyResult.Success when the deferred purchase completes.
    /// </summary>
    public System.Action<BuyResult> buyResultAction;

    /// <summary>
    /// Shop row of the purchase in progress; _OnBuyClick sets it before any check, and
    /// RewardForPurchase reads its price type, price, item id, amount and blessing flag.
    /// </summary>
    public ItemShopCell curCell;

    private UnityEngine.GameObject instruc;
    private UILabel instrucTitle;
    private UILabel instrucTitle2;
    private UILabel instrucDesc;
    private UnityEngine.GameObject instrucMask;

    private UILabel LabBeiNum;
    private UnityEngine.GameObject mask_panel;

    /// <summary>
    /// Maps a dungeon id to the id of the player unlocked by that dungeon; loaded once in OnStart
    /// and used by RefleshDungeon and OnGetPlayerClick.
    /// </summary>
    private Dictionary<int, int> levelPlayers;

    private UnityEngine.GameObject effect2;

    /// <summary>
    /// Set by OnPlay once a level starts; while true, OnClickDetailReturn ignores clicks so the
    /// detail panel stays up during the start animation.
    /// </summary>
    private bool mask_enable;

    /// <summary>
    /// Guards OnClickPlay and OnUserFlagClick; OnPlay clears it when a level starts, and the
    /// callbacks of the low-stamina prompt in OnClickPlay set it back to true.
    /// </summary>
    public bool canClickGo = true;

    public MapWindow() : base(WindowDef.LayerType.Panel1)
    {
        // The subscription lives as long as the window object; OnDestroy removes it, and
        // ItemChangeCb returns early while Wnd is null.
        GameAction.itemChangeAction += ItemChangeCb;
    }

    public override string Bundle
    {
        get
        {
            return "MapWindow";
        }
    }

    protected override void OnStart()
    {
        base.OnStart();

        // All widget paths below are relative to the window root, so renaming a node in the prefab
        // breaks the matching lookup.
        dungeon = Find("AnchorCenter/MapScroll/Dungeon");
        BtnReturn = Find("AnchorBL/panel/BTN-Return");
        MapScroll = Find<UIPanel>("AnchorCenter/MapScroll");
        LevelDetail = Find("AnchorCenter/LevelDetail");
        BtnDetailReturn = Find("AnchorCenter/LevelDetail/Bg/Btn_return");
        BtnPlay = Find("AnchorCenter/LevelDetail/Bg/BTN-Play");
        LabDetailLevelname = Find<UILabel>("AnchorCenter/LevelDetail/Bg/levelname");
        LabDetailDosth = Find<UILabel>("AnchorCenter/LevelDetail/Bg/dosth");
        SprDetailGoal = Find<UISprite>("AnchorCenter/LevelDetail/goal/Icon");
        LabDetailTili = Find<UILabel>("AnchorCenter/LevelDetail/Bg/tili");
        DetailStar = Find("AnchorCenter/LevelDetail/star");
        LabDetailShoptip = Find<UILabel>("AnchorCenter/LevelDetail/Bg/shoptip");

        shopItemTmp = Find("AnchorCenter/ShopItemTmp");
        grid = Find("AnchorCenter/LevelDetail/SCV_Items/Grid");
        LabBless = Find<UILabel>("AnchorCenter/LevelDetail/Bg/bless");

        lb_starNum = Find<UILabel>("AnchorBR/panel/btn_star/Label");

        effect = Find("AnchorCenter/MapScroll/effect");
        effect2 = Find("AnchorCenter/MapScroll/grid/effect2");
        getplayer = Find("AnchorCenter/MapScroll/getplayer");
        instruc = Find("AnchorCenter/LevelDetail/instruc");
        instrucMask = Find("AnchorCenter/LevelDetail/instruc/mask");
        instrucTitle = Find<UILabel>("AnchorCenter/LevelDetail/instruc/title");
        instrucTitle2 = Find<UILabel>("AnchorCenter/LevelDetail/instruc/title2");
        instrucDesc = Find<UILabel>("AnchorCenter/LevelDetail/instruc/desc");
        LabBeiNum = Find<UILabel>("AnchorCenter/LevelDetail/Bg/Bei/num");
        mask_panel = Find("AnchorCenter/LevelDetail/Panel");

        Register(BtnReturn).onClick = OnClickReturn;
        Register(BtnDetailReturn).onClick = OnClickDetailReturn;
        Register(BtnPlay).onClick = OnClickPlay;
        Register("AnchorBR/panel/btn_star").onClick = OnClickStarReward;
        Register(instrucMask).onClick = OnClickInstrucMask; 

        levelPlayers = ConfigPlayerDataMgr.GetLevelPlayer();

        // Every child of the Dungeon node is a theater and every grandchild a dungeon button, e.g.
        // theater "2" with child "015" gives id 2 * 1000 + 15 = 2015; both names must parse as
        // integers.
        for (int i = 0; i < dungeon.transform.childCount; ++i)
        {
            Transform theater = dungeon.transform.GetChild(i);
            for (int j = 0; j < theater.childCount; ++j)
            {
                Transform tr = theater.GetChild(j);
                Register(tr.gameObject).onClick = OnClickDungeon;

                int id = int.Parse(tr.parent.gameObject.name) * 1000 + int.Parse(tr.gameObject.name);
                tr.Find("name").gameObject.GetComponent<UILabel>().text = ConfigDungeonDataMgr.Get(id).title + "";
                // The node's base sprite depends on the config field block: 1 selects one sprite
                // and any other value the other; MakePixelPerfect then resizes the widget to that
                // sprite.
                tr.gameObject.GetComponent<UISprite>().spriteName = ConfigDungeonDataMgr.Get(id).block == 1 ? "btn-dunzi001" : "btn-dunzi004";
                tr.gameObject.GetComponent<UISprite>().MakePixelPerfect();
            }
        }

        
        LabDetailShoptip.text = ConfigMultilingualDataMgr.Get(43).value;

        shopItemTmp.SetActive(false);
        getplayer.SetActive(false);

        instrucTitle.text = ConfigMultilingualDataMgr.Get(66).value;
        instrucTitle2.text = ConfigMultilingualDataMgr.Get(67).value;
        // The config text stores line breaks as the two characters backslash and n, so they are
        // turned into real newlines before display; the same conversion appears on several tip
        // texts below.
        instrucDesc.text = ConfigMultilingualDataMgr.Get(68).value.Replace("\\n", "\n");
        instruc.SetActive(false);
        mask_panel.SetActive(false);

        // Builds the shop rows once here; later refreshes only update their toggles and button
        // labels through RefleshItemShopData and ItemChangeCb.
        RefleshItemShop();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameAction.itemChangeAction -= ItemChangeCb;
    }

    protected override void OnActive(bool active)
    {
        // On activation the main window's bottom buttons are hidden (Close shows them again), the
        // detail panel starts closed, and the whole map is rebuilt from save data.
        base.OnActive(active);
        if (active)
        {
            SingletonWindow<MainWindow>.Instance.UpdateBottomBtn(false);
			LevelDetail.SetActive(false);
            Reflesh();

            // A map-window gift bag is offered only when BornWindow.mapOpen is false, the gift
            // config is valid and non-empty, and the map was not reached from the level result
            // screen.
            if (BornWindow.mapOpen == false && ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas.Count > 0 && LevelResultWindow.ReturnToMap == false)
            {
                Logger.Debug("MapWindowDefaultGiftDatas == ");
                // The config list is copied into a new list, so RandomSortList works on the copy
                // and MapWindowDefaultGiftDatas itself keeps its order.
                List<GiftBagWindow.GiftDefaultData> MapCouldOpenList = new List<GiftBagWindow.GiftDefaultData>();
                for (int i = 0; i < ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas.Count; i++)
                {
                    MapCouldOpenList.Add(ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas[i]);
                }
                GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(MapCouldOpenList));

                if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(data))
                {
                    SingletonWindow<GiftBagWindow>.Instance.Open();
                }
            }

            // The flag is cleared after the gift check, so it suppresses the gift bag for a single
            // activation only.
            BornWindow.mapOpen = false;
        }
    }

    public override void Close()
    {
        base.Close();
        // The main window may be gone or closed when this window closes, so its bottom buttons are
        // only restored when it exists and is open.
        if(SingletonWindow<MainWindow>.Instance != null &&  SingletonWindow<MainWindow>.Instance.IsOpened)
        {
            SingletonWindow<MainWindow>.Instance.UpdateBottomBtn(true);
        }

        // When the map was reached from the level result screen, closing it lets SwitchWindow
        // apply its pending player change and clears the flag so that change runs only once.
        if (LevelResultWindow.HasReturnToMap == true)
        {
            if (SingletonWindow<SwitchWindow>.Instance != null)
            {
                SingletonWindow<SwitchWindow>.Instance.RealChangePlayer();
            }
            LevelResultWindow.HasReturnToMap = false;
        }

    }

    public void Reflesh()
    {
        // min and max must be set before the node loop because RefleshDungeon compares every id
        // against them.
        GameData.GetDungeonMinMax(out min, out max);
        for (int i = 0; i < dungeon.transform.childCount; ++i)
        {
            Transform theater = dungeon.transform.GetChild(i);
            for (int j = 0; j < theater.childCount; ++j)
            {
                Transform dungeonTr = theater.GetChild(j);
                // Runs while GameData.dungeonData.cur still holds its old value, so a newly
                // unlocked max node is drawn locked here and only unlocked when PlayPassDungeon
                // refreshes it after cur is updated.
                RefleshDungeon(dungeonTr);
            }
        }

        //初始化任务开始使用道具
        ItemShopDataMgr.InitTaskStartUsingItemDict();

        MapScroll.GetComponent<UIScrollView>().enabled = true;
        // Finds the max node by splitting the id back into its names, e.g. max 2015 gives theater
        // "2" and child "015"; the child name is zero-padded to three digits, so node names must
        // use that form.
        thePlayPassDungeon = dungeon.transform.Find("" + (max / 1000)).Find((max % 1000).ToString("000")).gameObject;
        // max differs from cur when a new dungeon has been unlocked since the last refresh; cur is
        // updated first so that the final RefleshDungeon inside PlayPassDungeon sees the node as
        // current.
        if (max != GameData.dungeonData.cur)
        {
			GameData.dungeonData.cur = max;
            // StartCoroutine runs the coroutine up to its first wait right away, so
            // thePlayPassDungeon is still set when FocusAtDungeon reads it below and is cleared
            // only after the animation.
            StartCoroutine(PlayPassDungeon());
        }
        else
        {
            // With no animation pending, the detail requested through openWithDetail opens
            // immediately; otherwise PlayPassDungeon opens it after the animation.
            if (openWithDetail)
            {
                openWithDetail = false;
                RefleshDetail();
            }

            //新手引导
            if (GuideWindow.HasNewbieGuide && GuideWindow.isActive == false)
            {
                GuideWindow.DoGuiGuide(this.Bundle);
            }
        }
        FocusAtDungeon(thePlayPassDungeon.transform);

        RefleshStarReward();

    }

    public void RefleshBless()
    {
        // bless_task holds the active blessing's buff id, with 0 meaning no blessing; the label is
        // shown only for a non-zero id and then filled from that buff's config.
        LabBless.gameObject.SetActive(GameData.globalData.bless_task == 0 ? false : true);

        if (LabBless.gameObject.activeSelf)
        {
            ConfigBuffData data = ConfigBuffDataMgr.Get(GameData.globalData.bless_task);
            LabBless.text = data.desc;
            LabBless.transform.Find("Icon").gameObject.GetComponent<UISprite>().spriteName = data.icon;
        }
        // The multiplier and stamina labels also depend on the blessing, so both are refreshed
        // whenever the blessing changes.
        RefleshBeiNum();
        RefleshLife();
    }

    public void RefleshLife()
    {
        //体力
        ConfigDungeonData dungeonData = ConfigDungeonDataMgr.Get(curDungeonId);
        int playerLevel = GameData.GetPlayerLevel(GameData.globalData.m_curPlayerId);
        // The level is kept within 1 to max level + 1 before the stat lookup, e.g. an unowned
        // player at level 0 reads the level-1 row.
        playerLevel = Mathf.Clamp(playerLevel, 1, ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.m_curPlayerId) + 1);
        ConfigPlayerLvData data = ConfigPlayerLvDataMgr.GetData(GameData.globalData.m_curPlayerId, playerLevel);
        int bufflife = 0;
        if (GameData.globalData.bless_task == 0)
        {
            bufflife = 0;
        }
        else
        {
            ConfigBuffData buffData = ConfigBuffDataMgr.Get(GameData.globalData.bless_task);
            // Only buffs whose ids fall in 24000 to 24999 add their value to the stamina total;
            // any other blessing adds nothing here.
            if (buffData.id >= 24000 && buffData.id <= 24999)
            {
                bufflife = (int)buffData.value;
            }
            else
            {
                bufflife = 0;
            }
        }

        // Shows recommended stamina against current stamina with a colour code, e.g. level life
        // 100 + global bonus 20 + buff 30 = 150 against a recommendation of 160 gives "FF0000",
        // and 160 or more gives "FFFFFF".
        LabDetailTili.text = string.Format(ConfigMultilingualDataMgr.Get(30).value,
            dungeonData.recommend_tili,
            (data.life + GameData.globalData.allPlayerAddLife + bufflife),
            (data.life + GameData.globalData.allPlayerAddLife + bufflife) >= dungeonData.recommend_tili ? "FFFFFF" : "FF0000");
        

    }

    public void RefleshStarReward()
    {

        ConfigDungeonStarRewardData currentStarRewardData = null;
        // Targets the next star-reward tier, capped at the last one, e.g. with 10 tiers and
        // Cur_StarReward_Lv 3 it reads tier 4, and with Cur_StarReward_Lv 10 or more it stays on
        // tier 10.
        if (GameData.dungeonData.Cur_StarReward_Lv >= ConfigDungeonStarRewardDataMgr.GetCount())
        {
            currentStarRewardData = ConfigDungeonStarRewardDataMgr.Get(ConfigDungeonStarRewardDataMgr.GetCount());
        }
        else
        {
            currentStarRewardData = ConfigDungeonStarRewardDataMgr.Get(GameData.dungeonData.Cur_StarReward_Lv + 1);
        }

        if (currentStarRewardData != null)
        {
            lb_starNum.text = string.Format("{0}/{1}",
                GameData.GetAllDungeonStar(),
                currentStarRewardData.star);

            // The sprite animates only when the player's total stars reach the tier's requirement;
            // when the animation is turned off its rotation is reset so the sprite rests in its
            // default pose.
            lb_starNum.parent.transform.Find("Sprite").gameObject.GetComponent<Animation>().enabled = GameData.GetAllDungeonStar() >= currentStarRewardData.star;
            if (!lb_starNum.parent.transform.Find("Sprite").gameObject.GetComponent<Animation>().enabled)
                lb_starNum.parent.transform.Find("Sprite").localRotation = Quaternion.identity;
        }
        else
        {
            // When no tier config is found, the target shows as "-" and the animation stays off.
            lb_starNum.text = string.Format("{0}/{1}",
                GameData.GetAllDungeonStar(), "-");

            lb_starNum.parent.transform.Find("Sprite").gameObject.GetComponent<Animation>().enabled = false;
        }
            
    }

    /// <summary>
    /// Sets one node's look and clickability from min, max and cur, places the current-dungeon
    /// effect, and updates the shared unlock badge under the star button.
    /// </summary>
    private void RefleshDungeon(Transform dungeonTr)
    {
        int id = int.Parse(dungeonTr.parent.gameObject.name) * 1000 + int.Parse(dungeonTr.gameObject.name);

        bool open = id >= min && id <= max;
        Transform point = dungeonTr.transform.Find("point");
        Transform star = dungeonTr.transform.Find("star");
        Transform name = dungeonTr.transform.Find("name");
        Transform _lock = dungeonTr.transform.Find("lock");

        //当前关卡
        if (max == GameData.dungeonData.cur)
        {
            dungeonTr.GetComponent<UISprite>().color = open ? Color.white : Color.black;
            dungeonTr.GetComponent<BoxCollider>().enabled = open;
            dungeonTr.GetComponent<UIButtonColor>().defaultColor = open ? Color.white : Color.black;

            point.gameObject.SetActive(open && id > min);
            star.gameObject.SetActive(open);
            name.gameObject.SetActive(open);
            _lock.gameObject.SetActive(!open);
        }
        //其他
        else
        {
            // While an unlock is pending (max differs from cur) the max node is drawn like a
            // locked node, black and not clickable with its lock shown, until PlayPassDungeon
            // refreshes it.
            dungeonTr.GetComponent<UISprite>().color = (open && id < max) ? Color.white : Color.black;
            dungeonTr.GetComponent<BoxCollider>().enabled = open && id < max;
            dungeonTr.GetComponent<UIButtonColor>().defaultColor = (open && id < max) ? Color.white : Color.black;

            point.gameObject.SetActive(open && id > min && id < max);
            star.gameObject.SetActive(open && id < max);
            name.gameObject.SetActive(open && id < max);
            _lock.gameObject.SetActive(!(open && id < max));
        }
        

        //神仙闯人关
        if (dungeonTr.Find("getplayer") != null)
        {
            Dictionary<int, int> levelPlayers = ConfigPlayerDataMgr.GetLevelPlayer();
            dungeonTr.Find("getplayer").gameObject.SetActive(GameData.GetPlayerLevel(levelPlayers[id]) <= 0);
        }


        //闪闪的光点  关卡节点闪烁----
        if (point.gameObject.activeSelf)
        {
            for (int i=0; i<point.childCount; ++i)
                point.GetChild(i).gameObject.SetActive(true);
        }
        

        //点亮黄星
        if (star.gameObject.activeSelf)
        {
            int starCount = GameData.GetDungeonStar(id);
            // Star children show as earned for indexes below the saved star count, e.g. 2 stars
            // over 3 children lights children 0 and 1 and leaves child 2 unlit.
            for (int i = 0; i < star.childCount; ++i)
                star.GetChild(i).gameObject.GetComponent<UISprite>().spriteName = starCount <= i ? "lab-dengji002" : "lab-dengji001";

        }

        if (id == GameData.dungeonData.cur)
        {
            // The single current-dungeon effect object is moved under this node; each
            // UIEffectQueue is pointed at the node's sprite, then turned off and on so it restarts
            // with the new base widget.
            effect.transform.parent = dungeonTr;
            effect.transform.localPosition = Vector3.zero;
            UIEffectQueue[] effectArr = effect.gameObject.GetComponentsInChildren<UIEffectQueue>();
            for (int i = 0; i < effectArr.Length; ++i)
            {
                effectArr[i].basewidget = dungeonTr.gameObject.GetComponent<UISprite>();
                effectArr[i].enabled = false;
                effectArr[i].enabled = true;
            }
        }

        //神仙获取情况
        if (levelPlayers.ContainsKey(id))
        {
            if (GameData.GetPlayerLevel(levelPlayers[id]) <= 0) //神仙还没获取
            {
                GameObject go = null;
                // The badge is created from the getplayer template the first time and reused on
                // later calls.
                if (Find("AnchorBR/panel/btn_star/getplayer") == null)
                {
                    go = Utils.Instantiate(getplayer, this.Find("AnchorBR/panel/btn_star").transform);
                }
                else
                {
                    go = this.Find("AnchorBR/panel/btn_star/getplayer");
                }

                go.SetActive(true);
                go.transform.localPosition = Vector3.zero;
                go.transform.Find("offest/Icon").gameObject.GetComponent<UISprite>().spriteName = ConfigPlayerDataMgr.Get(levelPlayers[id]).icon;
                // The dungeon id is written into the level label, and OnGetPlayerClick parses it
                // back from this label, so the label must hold the plain integer id.
                go.transform.Find("offest/BG/level").gameObject.GetComponent<UILabel>().text = id + "";
                go.transform.Find("offest/BG/Dec").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(75).value;
                go.transform.Find("offest/BG/Num").gameObject.GetComponent<UILabel>().text = ConfigDungeonDataMgr.Get(id).name;
                // The icon only animates once the dungeon has at least one star, which is when
                // OnGetPlayerClick will grant the player; otherwise its rotation is reset.
                go.transform.Find("offest/Icon").gameObject.GetComponent<Animation>().enabled = GameData.GetDungeonStar(id) > 0;
                if (GameData.GetDungeonStar(id) <= 0)
                    go.transform.Find("offest/Icon").localRotation = Quaternion.identity;
                Register(go.transform.Find("offest/Icon").gameObject).onClick = OnGetPlayerClick;                
            }
            else
            {
                GameObject go = this.Find("AnchorBR/panel/btn_star/getplayer");
                if (go != null)
                    go.SetActive(false);
            }
        }
    }

    #region Window back button

    public void OnClickReturn(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // The window is closed before the city gift check, so any gift bag opens over the screen
        // the map returns to.
        Close();

        // As in OnActive, the candidate list is a copy of the config list, and nothing opens if
        // GetData returns null or CheckOpen refuses.
        if (BornWindow.mapOpen == false && ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count > 0)
        {
            Logger.Debug("ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count == " + ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count);
            List<GiftBagWindow.GiftDefaultData> CityCouldOpenList = new List<GiftBagWindow.GiftDefaultData>();
            for (int i = 0; i < ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count; i++)
            {
                CityCouldOpenList.Add(ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas[i]);
            }

            GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(CityCouldOpenList));
            if (data != null)
            {
                Logger.Debug("data == " + data.BundleId + " Open_lv = " + data.Open_lv);
            }
            if (data != null && SingletonWindow<GiftBagWindow>.Instance.CheckOpen(data))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open();
            }
        }


    }

    private void OnClickStarReward(GameObject go)
    {
        // The star reward window does not open while the scroll view is disabled, which is the
        // case during PlayPassDungeon's animation.
        if (MapScroll.GetComponent<UIScrollView>().enabled)
            SingletonWindow<StarRewardWindow>.Instance.Open();
    }

public void OnClickInstrucMask(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        instruc.SetActive(false);
		openInstruct = false;

    }

    #endregion


    #region Dungeon operation

    private void OnClickDungeon(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // Uses the same id rule as OnStart: parent theater name times 1000 plus the node name.
        curDungeonId = int.Parse(go.transform.parent.gameObject.name) * 1000 + int.Parse(go.gameObject.name);
        RefleshDetail();
    }

    //关卡1跳转
    private void OnClickDungeon1001001()
    {
        // Acts like a click on the first dungeon of the first theater by child order, so it
        // depends on the hierarchy order and not on node names.
        OnClickDungeon(dungeon.transform.GetChild(0).GetChild(0).gameObject);
    }

    //关卡2跳转
    private void OnClickDungeon1001002()
    {
        OnClickDungeon(dungeon.transform.GetChild(0).GetChild(1).gameObject);
    }

    //关卡3跳转
    private void OnClickDungeon1001003()
    {
        OnClickDungeon(dungeon.transform.GetChild(0).GetChild(2).gameObject);
    }

    //道具跳转
    private void OnClickItem2()
    {
        // Acts like a click on the buy button of the second shop row; the row must exist in the
        // grid.
        OnBuyClick(grid.transform.GetChild(1).Find("btn_buy").gameObject);
    }

    #endregion

    #region Level detail operation

    public void OnClickDetailReturn(GameObject go)
    {
        // Ignored once a level start has begun (mask_enable set in OnPlay), so the panel cannot be
        // closed during the start animation.
        if (mask_enable == true)
        {
            return;
        }
        SoundManager.PlayBtnClickSnd();
        LevelDetail.SetActive(false);
        hasOpenDetail = false;
    }

    private void OnClickGuidePlay()
    {
        // Passes null for the button, which OnClickPlay(GameObject) does not read.
        OnClickPlay(null);
    }

    private void OnClickPlay(GameObject go)
    {
		if (!canClickGo)
		{
			return;
		}
        SoundManager.PlayBtnClickSnd();

        //建筑体力  = 建筑数据体力 + 玩家加成体力 + buff加成体力
        ConfigDungeonData dungeonData = ConfigDungeonDataMgr.Get(curDungeonId);
        int playerLevel = GameData.GetPlayerLevel(GameData.globalData.m_curPlayerId);
        playerLevel = Mathf.Clamp(playerLevel, 1, ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.m_curPlayerId) + 1);
        ConfigPlayerLvData data = ConfigPlayerLvDataMgr.GetData(GameData.globalData.m_curPlayerId, playerLevel);
        int bufflife = 0;
        if (GameData.globalData.bless_task == 0)
        {
            bufflife = 0;
        }
        else
        {
            ConfigBuffData buffData = ConfigBuffDataMgr.Get(GameData.globalData.bless_task);
            if (buffData.id >= 24000 && buffData.id <= 24999)
            {
                bufflife = (int)buffData.value;
            }
            else
            {
                bufflife = 0;
            }
        }
        int lifetmp = (data.life + GameData.globalData.allPlayerAddLife + bufflife);

        if (dungeonData.recommend_tili > lifetmp)
        {
            ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10016);
            // In the warning box, the first callback closes the map and re-enables clicks, the
            // third carries on to OnClickPlay() and starts the level anyway, and the fourth only
            // re-enables clicks.
            MessageBox.Open(tipsData.caption
                            , ConfigTipsDataMgr.Get(10015).content + "\n" + ConfigTipsDataMgr.Get(10017).content
                            , ConfigMultilingualDataMgr.Get(44).value
                            , ConfigMultilingualDataMgr.Get(76).value
                            , string.Empty
                            , MessageBox.Mode.OkMultilingual
                            , (System.Array o) =>
                            {
                                Close();
                                canClickGo = true;
                            }
                            , null
                            , () =>
                            {
                                OnClickPlay();
                            }
                            , () =>
                            {
                                canClickGo = true;
                            });
        }
        else
        {
            OnClickPlay();
        }

    }

    private void OnClickPlay()
    {
        SoundManager.PlayBtnClickSnd();
        // A non-zero tili_infinite skips the stamina check; otherwise, when tili is below the
        // per-level cost, a prompt opens the shop on its stamina page, or switches to that page
        // when the shop is already open, and the level does not start.
        if (GameData.globalData.tili_infinite == 0) //体力无限时，不需要消耗体力
        {
            int tilicost = ConfigConstantDataMgr.GetInt("tili_level_cost");
            if (GameData.globalData.tili < tilicost)  //桃不足
            {
                ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10026);
                string title = tipsData.caption;
                string content = tipsData.content;
                string btnTittle = "去购买";
                MessageBox.Open(title, content, btnTittle, null, MessageBox.Mode.Ok, (System.Array args) =>
                {
                    if (SingletonWindow<ShopWindow>.Instance != null && !SingletonWindow<ShopWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Tili, null, true);
                    }
                    else if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Tili);
                    }
                });
                return;
            }
        }

        // Enough stamina, or unlimited stamina, moves on to the item check.
        _OnClickPlay();
    }


    private void _OnClickPlay()
    {
        
        bool hasNoItem = false;
        // Looks for any item the player has switched on for the level start but owns none of; the
        // first one found is enough to offer the gift bag.
        List<int> itemList = new List<int>(ItemShopDataMgr.TaskStartUsingItemDict.Keys);
        for (int i = 0; i < itemList.Count; i++)
        {
            if (ItemShopDataMgr.TaskStartUsingItemDict[itemList[i]] == true && GameData.GetItemNum(itemList[i]) <= 0)
            {
                hasNoItem = true;
                break;
            }
        }
        // If the gift bag is shown, closing it turns off any toggled items the player still lacks
        // and reopens the detail panel. The second callback goes straight to OnPlay. If CheckOpen
        // fails, play starts without the missing items.
        if (hasNoItem == true)
        {
            // Offers the gift bag of type GiftBagType_CZ_Invented.
            GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_CZ_Invented);
            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(data))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open(() =>
                {
                    List<int> usingItemList = new List<int>(ItemShopDataMgr.TaskStartUsingItemDict.Keys);
                    for (int i = 0; i < usingItemList.Count; i++)
                    {
                        if (ItemShopDataMgr.TaskStartUsingItemDict[usingItemList[i]] == true && GameData.GetItemNum(usingItemList[i]) <= 0)
                        {
                            ItemShopDataMgr.TaskStartUsingItemDict[usingItemList[i]] = false;
                        }
                    }
                    ShowDetail();


                }, () => {
                    OnPlay();
                });
            }
            else
            {
                OnPlay();
            }
        }
        else
        {
            OnPlay();
        }
    }

    private void OnPlay()
    {
        // With no active blessing, each switched-on item that is owned and sits in a blessing row
        // is spent through _OnBuyClick; since the count is positive, _OnBuyClick takes its
        // card-consuming branch.
        if (GameData.globalData.bless_task == 0) //没祝福时，使用道具
        {
            List<int> itemIdList = new List<int>(ItemShopDataMgr.TaskStartUsingItemDict.Keys);
            for (int i = 0; i < itemIdList.Count; ++i)
            {
                if (ItemShopDataMgr.TaskStartUsingItemDict[itemIdList[i]] == true && GameData.GetItemNum(itemIdList[i]) > 0)
                {
                    for (int j = 0; j < grid.transform.childCount; j++)
                    {
                        Transform tr = grid.transform.GetChild(j);
                        ItemShopCell cell = tr.gameObject.GetComponent<ItemShopCell>();
                        // bless_task is read again for each row, so once a consumed card sets a
                        // non-zero blessing the remaining rows are skipped.
                        if (cell.itemId == itemIdList[i] && cell.bless != 0 && GameData.globalData.bless_task == 0)
                        {
                            _OnBuyClick(tr.Find("btn_buy").gameObject, (BuyResult result) => { });


                        }
                    }
                }
            }
        }

        //关卡消耗
        int cost = ConfigConstantDataMgr.GetInt("tili_level_cost");
        // Only a level cost of exactly 1 takes the path that deducts stamina and plays the start
        // animation; any other cost switches to the task state at once without deducting stamina.
        if (cost == 1) //桃子手动
        {
            if (GameData.globalData.tili_infinite == 0) //体力无限时，不需要消耗体力
            {
                GameData.globalData.tili -= cost;
                PluginRequest.Instance.ConsumeItem("3", "仙桃", cost, "关卡消耗");
            }
            
            //上报事件
            PluginRequest.Instance.BeginLevel(curDungeonId.ToString());
            // Clicks are locked and the mask panel covers the detail until the state change, so
            // the player cannot start twice or leave the panel meanwhile.
            canClickGo = false;
            mask_enable = true;
            mask_panel.SetActive(true);
            Singleton<AssetMgr>.Instance.LoadEffect("ui_xiantaofei_effect01", (GameObject prefab) =>
            {
                // The effect loads asynchronously, so the window may be gone by the time it
                // arrives; the effect is only created under the window when an instance still
                // exists.
                if (SingletonWindow<MapWindow>.Instance != null)
                {
                    Utils.Instantiate(prefab, SingletonWindow<MapWindow>.Instance.m_wnd.transform);
                }
            }, false);

            StartCoroutine(ChangeState());


        }
        else
        {
            //上报事件
            PluginRequest.Instance.BeginLevel(curDungeonId.ToString());

            //跳转页面
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Task");
        }
    }

    IEnumerator ChangeState()
    {
        // The wait gives the start effect time to play before the game state changes.
        yield return new WaitForSeconds(1.6f);

        //上报事件
        PluginRequest.Instance.BeginLevel(curDungeonId.ToString());
        
        //跳转页面
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Task");

        // Entering a level clears the marker that the map was reached from the level result
        // screen, so a later Close does not trigger SwitchWindow's player change.
        if (LevelResultWindow.HasReturnToMap == true)
        {
            LevelResultWindow.HasReturnToMap = false;
        }
    }


    #endregion

    #region Level detail

    private void RefleshDetail()
    {
        //如果在上一局中使用道具后，相关使用功能自动关闭,每次刷新关卡界面重置可用道具至功能关闭状态。
        ItemShopDataMgr.InitTaskStartUsingItemDict();
        // When the gift bag opens, the detail is shown from the gift bag's Open callback;
        // otherwise it is shown directly.
        if (BornWindow.mapOpen == false && ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.LevelWindowDefaultGiftDatas.Count > 0)
        {
            Logger.Debug("LevelWindowDefaultGiftDatas");
            List<GiftBagWindow.GiftDefaultData> LevelCouldOpenList = new List<GiftBagWindow.GiftDefaultData>();
            for (int i = 0; i < ConfigGiftDefaultDataMgr.LevelWindowDefaultGiftDatas.Count; i++)
            {
                LevelCouldOpenList.Add(ConfigGiftDefaultDataMgr.LevelWindowDefaultGiftDatas[i]);
            }

            GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(LevelCouldOpenList));
            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(data))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open(() =>
                {
                    ShowDetail();
                });
            }
            else
            {
                ShowDetail();
            }
        }
        else
        {
            ShowDetail();
        }
        //新手引导
        if (GuideWindow.HasNewbieGuide && GuideWindow.isActive == false)
        {
            GuideWindow.DoGuiGuide(this.Bundle);
        }

    }

    public void ShowDetail()
    {
        // Fills the detail panel for curDungeonId, which must be an id present in the dungeon
        // config.
        ConfigDungeonData data = ConfigDungeonDataMgr.Get(curDungeonId);
        LabDetailLevelname.text = data.name;
        LabDetailDosth.text = data.GetDesc();
        SprDetailGoal.spriteName = data.goalicon;

        // 通关奖励
        int curStar = GameData.GetDungeonStar(curDungeonId);

        for (int i = 0; i < DetailStar.transform.childCount; i++)
        {
            Transform starTr = DetailStar.transform.GetChild(i);
            // Each star slot is lit when the saved star count is above its index, e.g. 1 star
            // lights slot 0 only, with a full or empty slider to match.
            starTr.Find("Icon").gameObject.GetComponent<UISprite>().color = curStar > i ?  Color.white:Color.black;
            starTr.Find("Bg/Sprite").gameObject.SetActive(curStar > i);
            starTr.Find("slider/curSlider").gameObject.GetComponent<UISlider>().value = curStar > i ? 1 : 0 ;
            // Target numbers are read with the index limited to 0..3, so any slot past the fourth
            // repeats the fourth target.
            starTr.Find("num").gameObject.GetComponent<UILabel>().text = "" + data.GetTargetNum(Mathf.Clamp(i, 0, 3));
        }

        int playerLevel = GameData.GetPlayerLevel(GameData.globalData.m_curPlayerId);
        playerLevel = Mathf.Clamp(playerLevel, 1, ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.m_curPlayerId) + 1);
        //建筑体力  = 建筑数据体力 + 玩家加成体力 + buff加成体力
        ConfigPlayerLvData myPlayerLvData = ConfigPlayerLvDataMgr.GetData(GameData.globalData.m_curPlayerId, playerLevel);

        // Shop rows, blessing, multiplier and stamina labels are refreshed before the panel is
        // shown.
        RefleshItemShopData();
        RefleshBless();
        LevelDetail.SetActive(true);
        hasOpenDetail = true;
    }

    #endregion

    private void RefleshBeiNum()
    {
        int buffMultiple = 0;
        if (GameData.globalData.bless_task != 0)
        {
            ConfigBuffData buffData = ConfigBuffDataMgr.Get(GameData.globalData.bless_task);
            // A blessing adds to the multiplier only when its description contains a fixed marker
            // text; then its value is added, e.g. base 2 plus buff 3 shows 5 in green, and without
            // such a buff the base shows in white.
            if (buffData.desc.Contains("开局得分"))
            {
                buffMultiple = (int)buffData.value;
            }
        }

        LabBeiNum.color = (buffMultiple > 0) ? Color.green : Color.white;

        LabBeiNum.text = (GameData.globalData.scoringMultiple + buffMultiple) + "";

    }

    private void RefleshItemShop()
    {
        // All rows are hidden first, so rows left over from a longer list stay hidden.
        for (int i = 0; i < grid.transform.childCount; ++i)
        {
            grid.transform.GetChild(i).gameObject.SetActive(false);
        }

        List<ConfigItemShopData> itemShopDataList = ConfigItemShopDataMgr.GetFlyAwayItemsList(IKupaoMode.Types.Task);
        for (int i = 0; i < itemShopDataList.Count; ++i)
        {
            Transform tr = null;
            // Existing grid children are reused by position and new ones are cloned from the
            // hidden template, named "ShopItemTmp1", "ShopItemTmp2" and so on.
            if (grid.transform.childCount > i)
            {
                tr = grid.transform.GetChild(i);
            }
            else
            {
                tr = Utils.Instantiate(shopItemTmp, grid.transform).transform;
                tr.gameObject.name = "ShopItemTmp" + (i + 1);
            }

            tr.gameObject.SetActive(true);
            tr.Find("name").gameObject.GetComponent<UILabel>().text = itemShopDataList[i].name;
            tr.Find("desc").gameObject.GetComponent<UILabel>().text = itemShopDataList[i].desc;

            //new图标
            tr.Find("new").gameObject.SetActive(itemShopDataList[i].hot_icon.Equals("0") == false);
            if (tr.Find("new").gameObject.activeSelf)
            {
                tr.Find("new").gameObject.GetComponent<UISprite>().spriteName = itemShopDataList[i].hot_icon;
            }
           
            //按钮价格
            tr.Find("btn_buy/Label").gameObject.GetComponent<UILabel>().text = itemShopDataList[i].price + "";
            tr.Find("btn_buy/Icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(itemShopDataList[i].price_type).icon;
            tr.Find("btn_buy/Label2").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(86).value;

            //拥有数量
            tr.Find("count").gameObject.SetActive(itemShopDataList[i].use_flag >= 0);
            if (tr.Find("count").gameObject.activeSelf)
            {
                int num = GameData.GetItemNum(itemShopDataList[i].GetItemId());
                tr.Find("count").gameObject.GetComponent<UILabel>().text = num + "";
                // A count of 0 hides the label and its background while keeping the "count" node
                // active, which ItemChangeCb checks before updating the row.
                tr.Find("count").gameObject.GetComponent<UILabel>().enabled = num > 0;
                tr.Find("count/Bg").gameObject.GetComponent<UISprite>().enabled = num > 0;

            }

            //图标
            tr.Find("Icon").gameObject.GetComponent<UISprite>().spriteName = itemShopDataList[i].icon;

            //使用说明
            tr.Find("Instruction").gameObject.SetActive(itemShopDataList[i].use_flag <= 0);

            //保存cell
            if (tr.gameObject.GetComponent<ItemShopCell>() == null)
            {
                tr.gameObject.AddComponent(typeof(ItemShopCell));
            }
            tr.gameObject.GetComponent<ItemShopCell>().itemId = itemShopDataList[i].GetItemId();
            tr.gameObject.GetComponent<ItemShopCell>().price_type = itemShopDataList[i].price_type;
            tr.gameObject.GetComponent<ItemShopCell>().price = itemShopDataList[i].price;
            tr.gameObject.GetComponent<ItemShopCell>().num = itemShopDataList[i].GetItemNum();
            tr.gameObject.GetComponent<ItemShopCell>().bless = itemShopDataList[i].bless;

            Register(tr.Find("BTN_Open").gameObject).onClick = OnUserFlagClick;
            Register(tr.Find("btn_buy").gameObject).onClick = OnBuyClick;
            Register(tr.Find("Instruction").gameObject).onClick = OnInstructionClick;
        }

        // Enabling the UIGrid makes it lay out the newly shown rows.
        grid.GetComponent<UIGrid>().enabled = true;
    }

    private void RefleshItemShopData()
    {
        // Assumes RefleshItemShop has already built one row per config entry in the same order,
        // and that TaskStartUsingItemDict holds every item id.
        List<ConfigItemShopData> itemShopDataList = ConfigItemShopDataMgr.GetFlyAwayItemsList(IKupaoMode.Types.Task);
        for (int i = 0; i < itemShopDataList.Count; ++i)
        {
            Transform tr = null;
            if (grid.transform.childCount > i)
            {
                tr = grid.transform.GetChild(i);
            }

            tr.Find("BTN_Open").gameObject.SetActive(itemShopDataList[i].use_flag >= 0);
            tr.Find("BTN_Open/BG").gameObject.SetActive(ItemShopDataMgr.TaskStartUsingItemDict[itemShopDataList[i].GetItemId()]);
            int num = GameData.GetItemNum(itemShopDataList[i].GetItemId());
            // The price shows for plain items, or for blessings with no cards left; a blessing
            // whose card is owned shows Label2 instead, e.g. 2 cards hides the price and shows
            // Label2.
            tr.Find("btn_buy/Label").gameObject.SetActive((itemShopDataList[i].bless == 0) || (itemShopDataList[i].bless != 0 && !(num > 0)));
            tr.Find("btn_buy/Icon").gameObject.SetActive(tr.Find("btn_buy/Label").gameObject.activeSelf);
            tr.Find("btn_buy/Label2").gameObject.SetActive(!tr.Find("btn_buy/Label").gameObject.activeSelf);
        }

    }

    private void OnUserFlagClick(GameObject go)
    {
        if (!canClickGo)
        {
            return;
        }
        SoundManager.PlayBtnClickSnd();
        // The clicked object is the row's BTN_Open, so its parent carries the ItemShopCell; the
        // toggle's BG child mirrors the new on/off state.
        int itemId = go.transform.parent.gameObject.GetComponent<ItemShopCell>().itemId;

        ItemShopDataMgr.TaskStartUsingItemDict[itemId] = !ItemShopDataMgr.TaskStartUsingItemDict[itemId];
        go.transform.Find("BG").gameObject.SetActive(ItemShopDataMgr.TaskStartUsingItemDict[itemId]);
    }

    /// <summary>
    /// Finishes a purchase started by _OnBuyClick after the platform payment, using curCell, which
    /// must still hold that purchase's row.
    /// </summary>
    public void RewardForPurchase(ConfigPurchaseData data)
    {
        //金币、钻石不足跳转到购买首充
        SingletonWindow<RewardWindow>.Instance.Open(3, null, ConfigMultilingualDataMgr.Get(89).value, "");

        if (buyResultAction != null)
        {
            buyResultAction(BuyResult.Success);
        }

        // The row's price is then deducted from the currency given by price_type, read back
        // through GameData.GetItemNum.
        GameData.SetItemNum(curCell.price_type, GameData.GetItemNum(curCell.price_type) - curCell.price);

        if (curCell.price_type == 2) //金币
        {
            GameData.AddSpeedGold(curCell.price);
        }
        else if (curCell.price_type == 1) //钻石
        {
            GameData.AddSpeedDiamond(curCell.price);
        }

        // A plain item is switched on for the level start if it was off, and the row's amount is
        // added; a blessing row rolls a random blessing instead.
        if (curCell.bless == 0)   //道具
        {
            if (ItemShopDataMgr.TaskStartUsingItemDict[curCell.itemId] == false)
            {
                ItemShopDataMgr.TaskStartUsingItemDict[curCell.itemId] = true;
                //可用道具数据刷新。
                RefleshItemShopData();
            }

            GameData.AddItem(curCell.itemId, curCell.num);


            ConfigItemData itemData = ConfigItemDataMgr.Get(curCell.itemId);
            PluginRequest.Instance.BuyItem(curCell.itemId.ToString(), "关卡_" + itemData.name, 1, curCell.price, "钻石", "关卡开局道具");
        }
        else //祝福
        {
            SucceedBuyBless(curCell.itemId, curCell.price_type, curCell.price, true);
        }
    }

	public void RewardForTili(ConfigPurchaseData data)
	{
		//金币、钻石不足跳转到购买首充
		SingletonWindow<RewardWindow>.Instance.Open(3, null, ConfigMultilingualDataMgr.Get(89).value, "");
		// Takes one level's stamina cost and enters the task state directly, without the start
		// animation OnPlay plays.
		int tilicost = ConfigConstantDataMgr.GetInt("tili_level_cost");
		GameData.globalData.tili -= tilicost;
		Singleton<GameStateMgr>.Instance.ChangeState("GameState_Task");
	}

    private void OnBuyClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // A direct click passes no callback, which also selects the direct-purchase tip in the
        // diamond branch below.
        _OnBuyClick(go, null);
    }

    private void OnInstructionClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        instruc.SetActive(true);
		openInstruct = true;
    }

    private void _OnBuyClick(GameObject go, System.Action<BuyResult> cb)
    {
        // go is the row's btn_buy, so its parent carries the ItemShopCell; curCell is recorded
        // before the price-type check, so it also changes for rows that return early.
        ItemShopCell cell = go.transform.parent.GetComponent<ItemShopCell>();
        curCell = cell;
        // Only price types 1 and 2 are handled; for any other type the method returns without
        // buying or calling cb.
        if (cell.price_type != 1 && cell.price_type != 2)
        {
            return;
        }
        buyResultAction = cb;
        int ownNum = GameData.GetItemNum(cell.price_type);
        int add = GameData.GetItemNum(cell.itemId);
        // A plain item, or a blessing with no card owned, is bought with currency; a blessing with
        // a card owned spends the card instead.
        if (cell.bless == 0 || (cell.bless != 0 && add <= 0)) //道具
        {
            if (ownNum < cell.price)
            {
                string caption, content, btn;
                ConfigTipsData tipsData;
                //不足
                if (cell.price_type == 2) //金币
                { 
                    //需要多少额外钻石购买金币 
                    int itemPurchId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(cell.price_type, cell.price - ownNum);
                    ConfigPurchaseData ConfigTipsPurchaseData = ConfigPurchaseDataMgr.Get(itemPurchId);
                    if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && itemPurchId != 0 && ConfigTipsPurchaseData != null)
                    {
                        tipsData = ConfigTipsDataMgr.Get(10025);

                        // sdk_logic selects the flow: 0 shows a confirm box that pays on confirm,
                        // 1 shows the same box and also pays automatically after a delay while it
                        // is still open, 2 pays at once with no box.
                        if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                        {
                            MessageBox.Open(tipsData.caption
                                    , string.Format(tipsData.content, ConfigTipsPurchaseData.name, ConfigTipsPurchaseData.name, ConfigTipsPurchaseData.GetFirstItemNum()).Replace("\\n", "\n")
                                    , string.Format("￥ {0}元", ConfigTipsPurchaseData.price / 100)
                                    , null
                                    , MessageBox.Mode.Ok
                                    , (System.Array arr) =>
                                    {
                                        ConfigPurchaseDataMgr.CurPurchaseData = ConfigTipsPurchaseData;
                                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                                        PluginRequest.Instance.Purchase(ConfigTipsPurchaseData, string.Empty);
                                    }
                                    , null
                                    , (Utils.VoidHandle)(() =>
                                    {
                                        if (cb != null)
                                        {
                                            cb(BuyResult.Fail);
                                        }
                                    })
                                    );
                        }
                        else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                        {
                            MessageBox.Open(tipsData.caption
                                        , string.Format(tipsData.content, ConfigTipsPurchaseData.name, ConfigTipsPurchaseData.name, ConfigTipsPurchaseData.GetFirstItemNum()).Replace("\\n", "\n")
                                        , string.Format("￥ {0}元", ConfigTipsPurchaseData.price / 100)
                                        , null
                                        , MessageBox.Mode.Ok
                                        , (System.Array arr) =>
                                        {
                                            ConfigPurchaseDataMgr.CurPurchaseData = ConfigTipsPurchaseData;
                                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                                            PluginRequest.Instance.Purchase(ConfigTipsPurchaseData, string.Empty);
                                        }
                                        , null
                                        , (Utils.VoidHandle)(() =>
                                        {
                                            if (cb != null)
                                            {
                                                cb(BuyResult.Fail);
                                            }
                                        })
                                        );
                            ConfigPurchaseDataMgr.CurPurchaseData = ConfigTipsPurchaseData;
                            DelayClickBuy();
                        }
                        else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = ConfigTipsPurchaseData;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                            PluginRequest.Instance.Purchase(ConfigTipsPurchaseData, string.Empty);
                        }
                    }
                    else
                    {
                        // Outside the bind offer the player is sent to the gold page of the shop,
                        // opened or switched depending on whether the shop is already open.
                        tipsData = ConfigTipsDataMgr.Get(10008);
                        caption = tipsData.caption;
                        content = tipsData.content.Replace("\\n", "\n");
                        btn = ConfigMultilingualDataMgr.Get(52).value;
                        MessageBox.Open(caption, content, btn, null, MessageBox.Mode.Ok, (System.Array args) =>
                        {
                            if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                            {
                                SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                            }
                            else if (SingletonWindow<ShopWindow>.Instance != null)
                            {
                                SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold, null, false);
                            }
                        }, null, () =>
                        {
                            if (cb != null)
                            {
                                cb(BuyResult.Fail);
                            }
                        });
                    }
                }
                else //钻石
                { 
                    int itemPurchId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(cell.price_type, cell.price - ownNum);
                    ConfigPurchaseData ConfigTipsPurchaseData = ConfigPurchaseDataMgr.Get(itemPurchId);
                    if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && itemPurchId != 0 && ConfigTipsPurchaseData != null)
                    {
                        // A direct click uses tip 10024 and a purchase triggered with a callback,
                        // as from OnPlay, uses tip 10031.
                        if (cb == null)
                        {
                            tipsData = ConfigTipsDataMgr.Get(10024);
                        }
                        else
                        {
                            tipsData = ConfigTipsDataMgr.Get(10031);
                        }

                        if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                        {
                            MessageBox.Open(tipsData.caption
                                        , string.Format(tipsData.content, ConfigTipsPurchaseData.name, string.Format("{0}元", ConfigTipsPurchaseData.price / 100), ConfigTipsPurchaseData.GetFirstItemNum()).Replace("\\n", "\n")
                                        , string.Format("￥ {0}元", ConfigTipsPurchaseData.price / 100)
                                        , null
                                        , MessageBox.Mode.Ok
                                        , (System.Array arr) =>
                                        {
                                            ConfigPurchaseDataMgr.CurPurchaseData = ConfigTipsPurchaseData;
                                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                                            PluginRequest.Instance.Purchase(ConfigTipsPurchaseData, string.Empty);
                                        }
                                        , null
                                        , (Utils.VoidHandle)(() =>
                                        {
                                            if (cb != null)
                                            {
                                                cb(BuyResult.Fail);
                                            }
                                        })
                                        );
                        }
                        else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                        {
                            MessageBox.Open(tipsData.caption
                                        , string.Format(tipsData.content, ConfigTipsPurchaseData.name, ConfigTipsPurchaseData.name, ConfigTipsPurchaseData.GetFirstItemNum()).Replace("\\n", "\n")
                                        , string.Format("￥ {0}元", ConfigTipsPurchaseData.price / 100)
                                        , null
                                        , MessageBox.Mode.Ok
                                        , (System.Array arr) =>
                                        {
                                            ConfigPurchaseDataMgr.CurPurchaseData = ConfigTipsPurchaseData;
                                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                                            PluginRequest.Instance.Purchase(ConfigTipsPurchaseData, string.Empty);
                                        }
                                        , null
                                        , (Utils.VoidHandle)(() =>
                                        {
                                            if (cb != null)
                                            {
                                                cb(BuyResult.Fail);
                                            }

                                        })
                                        );
                            ConfigPurchaseDataMgr.CurPurchaseData = ConfigTipsPurchaseData;
                            DelayClickBuy();
                        }
                        else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = ConfigTipsPurchaseData;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                            PluginRequest.Instance.Purchase(ConfigTipsPurchaseData, string.Empty);
                        }
                    }
                    else
                    {
                        tipsData = ConfigTipsDataMgr.Get(10013);
                        caption = tipsData.caption;
                        content = tipsData.content.Replace("\\n", "\n");
                        btn = ConfigMultilingualDataMgr.Get(52).value;
                        MessageBox.Open(caption, content, btn, null, MessageBox.Mode.Ok, (System.Array args) =>
                        {
                            if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                            {
                                SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                            }
                            else if (SingletonWindow<ShopWindow>.Instance != null)
                            {
                                SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, null, false);
                            }
                        }, null, () =>
                        {
                            if (cb != null)
                            {
                                cb(BuyResult.Fail);
                            }
                        });
                    }
                } 
            }
            else
            {
                //足
                if (cell.price_type == 2) //金币
                {
                    GameData.AddSpeedGold(cell.price);
                    ConfigItemData itemData1 = ConfigItemDataMgr.Get(cell.itemId);
                }
                else if (cell.price_type == 1) //钻石
                {
                    GameData.AddSpeedDiamond(cell.price);
                    ConfigItemData itemData2 = ConfigItemDataMgr.Get(cell.itemId);
                }

                GameData.SetItemNum(cell.price_type, ownNum - cell.price);
				
				// As in RewardForPurchase, a bought item is switched on for the level start and
				// its amount added, while a blessing row rolls a random blessing.
				if (cell.bless == 0)   //道具
                {
                    if (ItemShopDataMgr.TaskStartUsingItemDict[cell.itemId] == false)
                    {
                        ItemShopDataMgr.TaskStartUsingItemDict[cell.itemId] = true;
                        //可用道具数据刷新。
                        RefleshItemShopData();
                    }

                    GameData.AddItem(cell.itemId, cell.num);

                    ConfigItemData itemData = ConfigItemDataMgr.Get(cell.itemId);
                    PluginRequest.Instance.ConsumeItem("1", "钻石", cell.price, "关卡_购买" + itemData.name);
                    PluginRequest.Instance.BuyItem(cell.itemId.ToString(), "关卡_" + itemData.name, 1, cell.price, "钻石", "关卡开局道具");

                }
                else //祝福
                {
                    SucceedBuyBless(cell.itemId, cell.price_type, cell.price, true);
                }


                if (cb != null)
                {
                    cb(BuyResult.Success);
                }


            }
        }
        else if (cell.bless != 0 && add > 0) //消耗祝福卡
        {
            // Spending a card removes one from the count and rolls a blessing; isBuy is false, so
            // no spend is reported.
            GameData.SetItemNum(cell.itemId, add - 1);
            SucceedBuyBless(cell.itemId, cell.price_type, cell.price, false);
            if (cb != null)
            {
                cb(BuyResult.Success);
            }
        }
        else
        {
            Logger.Error("error!");
        }
    }
    

    #region Guess player

    /// <summary>
    /// Per-row shop data attached to each grid child: the item id, the currency id and price, the
    /// amount granted, and a non-zero bless value for blessing rows.
    /// </summary>
    public class ItemShopCell : MonoBehaviour
    {
        public int itemId;
        public int price_type;
        public int price;
        public int num;
        public int bless;
    }

    private void OnGetPlayerClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // Clicks during PlayPassDungeon's animation, when the scroll view is off, are ignored.
        if (MapScroll.GetComponent<UIScrollView>().enabled == false)
        {
            return;
        }
        // The dungeon id comes back from the badge's level label written by RefleshDungeon; go is
        // the badge icon, so its parent holds the BG labels.
        int id = int.Parse(go.transform.parent.Find("BG/level").gameObject.GetComponent<UILabel>().text);
        if (!levelPlayers.ContainsKey(id))
        {
            return;
        }
        ConfigPlayerData data = ConfigPlayerDataMgr.Get(levelPlayers[id]);
        // With no star on that dungeon, a tip names the player and the dungeon from the first
        // entry of the player's cost list, and nothing is granted.
        if (GameData.GetDungeonStar(id) <= 0)
        {
            ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10023);
            MessageBox.Open(tipsData.caption, string.Format(tipsData.content, data.name, ConfigDungeonDataMgr.Get(data.cost[0]).name), MessageBox.Mode.Ok, null, null, null);
            return;
        }
        if (GameData.GetPlayerLevel(data.id) > 0)
        {
            return;
        }
        // Granting hides the badge root and sets the player to level 1; an already-owned player is
        // left unchanged.
        go.transform.parent.parent.gameObject.SetActive(false);
        GameData.SetPlayerLevel(data.id, 1);
      
    }



    #region private method
    private void FocusAtDungeon(Transform dungeonTr)
    {
        // Scroll offset is the node's y plus its theater's y, limited to 0..3251, e.g. 400 + 1200
        // = 1600; a negative sum gives 0.
        float offsetY = Mathf.Clamp(dungeonTr.localPosition.y + dungeonTr.parent.localPosition.y, 0, 3251);
        if (MapScroll.GetComponent<SpringPanel>())
        {
            // A running SpringPanel would keep moving the panel toward its own target, so it is
            // turned off before the position is set.
            MapScroll.GetComponent<SpringPanel>().enabled = false;
        }

        // Moving the panel down and its clip offset up by the same amount keeps the content in
        // place while showing the node's area.
        MapScroll.gameObject.transform.localPosition = new Vector3(0, -offsetY, 0);
        MapScroll.clipOffset = new Vector2(0, offsetY);
    }

    #endregion

    #endregion
    void ItemChangeCb(int itemId, int num)
    {
        // The subscription is made in the constructor, so events can arrive before OnStart has
        // built the widgets; they are ignored until the window exists.
        if (Wnd == null)
        {
            return;
        }

        // Only items tracked for the level start are shown in the shop rows, so other items are
        // skipped.
        if (!ItemShopDataMgr.TaskStartUsingItemDict.ContainsKey(itemId))
        {
            return;
        }

        for (int i = 0; i < grid.transform.childCount; ++i)
        {
            Transform tr = grid.transform.GetChild(i);
            ItemShopCell cell = tr.gameObject.GetComponent<ItemShopCell>();
            if (cell.itemId == itemId)
            {
                // Only the first row for the item whose count node is active gets the new count
                // and price labels, following the same rule as RefleshItemShopData.
                if (tr.Find("count").gameObject.activeSelf)
                {
                    tr.Find("count").gameObject.GetComponent<UILabel>().text = num + "";
                    tr.Find("count").gameObject.GetComponent<UILabel>().enabled = num > 0;
                    tr.Find("count/Bg").gameObject.GetComponent<UISprite>().enabled = num > 0;
                    tr.Find("btn_buy/Label").gameObject.SetActive((cell.bless == 0) || (cell.bless != 0 && !(num > 0)));
                    tr.Find("btn_buy/Icon").gameObject.SetActive(tr.Find("btn_buy/Label").gameObject.activeSelf);
                    tr.Find("btn_buy/Label2").gameObject.SetActive(!tr.Find("btn_buy/Label").gameObject.activeSelf);
                    break;
                }
            }
        }
    }


    IEnumerator PlayPassDungeon()
    {
        // Scrolling is off during the animation, which also blocks the star reward and unlock
        // badge clicks.
        MapScroll.GetComponent<UIScrollView>().enabled = false;
        Transform pointTr = thePlayPassDungeon.transform.Find("point");
        pointTr.gameObject.SetActive(true);
        // Trail points are hidden and then revealed one every 0.3 seconds, e.g. 4 points take 1.2
        // seconds plus a final 0.3 before the node refreshes.
        for (int i = 0; i < pointTr.childCount; ++i)
            pointTr.GetChild(i).gameObject.SetActive(false);

        for (int i = 0; i < pointTr.childCount; ++i)
        {
            yield return new WaitForSeconds(0.3f);
            pointTr.GetChild(i).gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(0.3f);
        // cur already equals max here, so this refresh unlocks the node and moves the
        // current-dungeon effect onto it.
        RefleshDungeon(thePlayPassDungeon.transform);
        thePlayPassDungeon = null;

        MapScroll.GetComponent<UIScrollView>().enabled = true;
        // The detail requested before the animation opens now; otherwise the newbie guide gets its
        // turn.
        if (openWithDetail)
        {
            openWithDetail = false;
            RefleshDetail();
        }
        else
        {
            //新手引导
            if (GuideWindow.HasNewbieGuide && GuideWindow.isActive == false)
            {
                GuideWindow.DoGuiGuide(this.Bundle);
            }
        }
    }

    #region Delayed purchase


    public void DelayClickBuy()
    {
        // Used by the sdk_logic 1 purchase flow, which sets CurPurchaseData just before calling
        // this.
        StartCoroutine(ClickBuyProp());
    }

    IEnumerator ClickBuyProp()
    {
        yield return new WaitForSeconds(1.6f);
        // After 1.6 seconds the stored pack is bought only if the message box is still open, so a
        // box the player already closed does not lead to payment.
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }

    #endregion

    void SucceedBuyBless(int itemId, int price_type, int price, bool isBuy)
    {
        // The blessing is rolled from the item id and replaces any current one; RefleshBless then
        // updates the blessing, multiplier and stamina labels.
        GameData.globalData.bless_task = ConfigBlessDataMgr.GetRandomBuffIdByItemId(itemId);
        RefleshBless();
        // Only purchases report the spend and the purchase to the plugin; using an owned card
        // reports nothing.
        if (isBuy)
        {
            ConfigItemData itemData = ConfigItemDataMgr.Get(itemId);
            PluginRequest.Instance.ConsumeItem(price_type + "", itemData.name, price, "购买祝福");
            PluginRequest.Instance.BuyItem(itemId + "", "关卡_购买祝福", 1, price, "钻石", "关卡祝福");
        }
    }
}
