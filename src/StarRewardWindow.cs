/*
 * Displays the next dungeon star-reward tier and lets the player claim it. Each activation calls
 * InitData, which picks the tier config from Cur_StarReward_Lv and clones one item view per reward
 * into a grid. It then shows either the claim button, the not-enough-stars button or the
 * all-claimed label. Claiming raises the level and calls Refresh, which destroys the item views
 * before InitData rebuilds them for the new tier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StarRewardWindow : SingletonWindow<StarRewardWindow>
{
    private GameObject itemTemplate;
    private GameObject itemTarget;
    private GameObject btn_sure;
    private GameObject btn_hasget;
    private UILabel lb_allget;
    private UILabel lb_needstar;
    private UILabel lb_curstar;
    public ConfigDungeonStarRewardData data;
    private List<StarRewardItem> itemList = new List<StarRewardItem>();
    private int m_type;
    /// <summary>
    /// Start position and spacing per layout, chosen by reward count. Index 0 to 2 is used for one
    /// to three rewards in one row, and index 3 for four or more, laid out four per row.
    /// </summary>
    private Vector3[] initPos = new Vector3[] { new Vector3(0f, 80f, 0f), new Vector3(-100f, 80f, 0f), new Vector3(-180f, 80f, 0f), new Vector3(-240f, 150f, 0f) };
    private Vector2[] interval = new Vector2[] { new Vector2(0f, 0f), new Vector2(180f, 0f), new Vector2(180f, 0f), new Vector2(160f, -170f) };

    public StarRewardWindow() : base(WindowDef.LayerType.Panel3)
    {
    }

    public override string Bundle
    {
        get
        {
            return "StarRewardWindow";
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        this.itemTarget = this.Find("AnchorCenter/ItemList");
        this.itemTemplate = this.Find("AnchorCenter/Item");
        this.lb_allget = this.Find<UILabel>("AnchorCenter/lb_allget");
        this.lb_needstar = this.Find<UILabel>("AnchorCenter/lb_needstar");
        this.lb_curstar = this.Find<UILabel>("AnchorCenter/lb_curstar");
        this.btn_sure = this.Find("AnchorCenter/Btn_sure");
        this.btn_hasget = this.Find("AnchorCenter/Btn_hasget");
        this.Register("AnchorCenter/btn_reback").onClick = new UIEventListener.VoidDelegate(this.OnClickClose);
        this.Register(this.btn_sure).onClick = new UIEventListener.VoidDelegate(this.OnClickGet);
    }

    public override void Open()
    {
        base.Open();
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        if (active)
        {
            InitData();
        }
    }

    private void InitData()
    {
        // Tiers are fetched by 1-based level. With five tiers and Cur_StarReward_Lv 2, tier 3 is
        // shown. Once the level reaches 5, tier 5, the last one, stays shown.
        if (GameData.dungeonData.Cur_StarReward_Lv >= ConfigDungeonStarRewardDataMgr.GetCount())
        {
            this.data = ConfigDungeonStarRewardDataMgr.Get(ConfigDungeonStarRewardDataMgr.GetCount());
        }
        else
        {
            this.data = ConfigDungeonStarRewardDataMgr.Get(GameData.dungeonData.Cur_StarReward_Lv + 1);
        }

        if (this.data != null)
        {
            var datalist = this.data.GetRewardList();
            if (datalist != null)
            {
                var rewardCount = datalist.Count;
                // With zero rewards index becomes -1, but the loop then never reads the arrays.
                var index = rewardCount >= 4 ? 3 : rewardCount - 1;
                for (var i = 0; i < rewardCount; i++)
                {
                    // Only slots past the current itemList are built, so a repeated activation
                    // keeps the existing views. Refresh empties the list first so a new tier gets
                    // fresh views.
                    if (i >= this.itemList.Count)
                    {
                        var go = Utils.Instantiate(this.itemTemplate, this.itemTarget.transform);
                        go.name = string.Format("Item_{0}", i + 1);
                        // x steps by column (i % 4) and y by row (i / 4). With six rewards, i = 5
                        // sits at (-240 + 160, 150 - 170) = (-80, -20). With three rewards, the
                        // items sit at x -180, 0 and 180 on y 80.
                        go.transform.localPosition = new Vector3(initPos[index].x + interval[index].x * (i % 4), initPos[index].y + interval[index].y * (i / 4), initPos[index].z);
                        go.SetActive(true);
                        var item = new StarRewardItem(go, datalist[i]);
                        this.itemList.Add(item);
                    }
                }
                // Clones are activated explicitly above because after the first build they are
                // copied from this hidden template.
                this.itemTemplate.SetActive(false);
            }

            this.lb_curstar.text = string.Format("当前拥有星星数：{0}", GameData.GetAllDungeonStar());
            this.lb_needstar.text = string.Format("领取当前奖励需要星星数：{0}", this.data.star);
            // When every tier is claimed, only lb_allget shows. Otherwise btn_sure appears when
            // the star total covers data.star, and btn_hasget appears when it does not. Only
            // btn_sure has a click handler.
            if (GameData.dungeonData.Cur_StarReward_Lv >= ConfigDungeonStarRewardDataMgr.GetCount())
            {
                this.btn_sure.SetActive(false);
                this.btn_hasget.SetActive(false);
                this.lb_allget.gameObject.SetActive(true);
            }
            else
            {
                if (GameData.GetAllDungeonStar() >= this.data.star)
                {
                    this.btn_sure.SetActive(true);
                    this.btn_hasget.SetActive(false);
                    this.lb_allget.gameObject.SetActive(false);
                }
                else
                {
                    this.btn_sure.SetActive(false);
                    this.btn_hasget.SetActive(true);
                    this.lb_allget.gameObject.SetActive(false);
                }
            }
        }
    }

    private void Refresh()
    {
        this.RemoveAll();
        this.InitData();
    }

    public void RemoveAll()
    {
        if (itemList.Count > 0)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].Destroy();
            }
            itemList.Clear();

            // Unloading runs only when there were views to destroy.
            Resources.UnloadUnusedAssets();
        }
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        this.Close();
    }

    private void OnClickGet(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        SingletonWindow<RewardWindow>.Instance.Open(5, null, ConfigMultilingualDataMgr.Get((int)TextForMatType.TextForMat_GetReward).value, string.Empty);
        // No star check happens here; the click is only possible while btn_sure is visible, which
        // InitData decides. The level is raised before Refresh so that InitData loads the next
        // tier.
        GameData.dungeonData.Cur_StarReward_Lv += 1;
        Refresh();
        if (SingletonWindow<MapWindow>.Instance != null && SingletonWindow<MapWindow>.Instance.IsOpened)
        {
            SingletonWindow<MapWindow>.Instance.RefleshStarReward();
        }
    }
}

/// <summary>
/// Fills one cloned reward view from an ItemData. It expects children named icon, name, num, ItemBG
/// and PetInfor.
/// </summary>
public class StarRewardItem
{
    public GameObject mGO;
    UISprite icon;
    UILabel lbName;
    UILabel lbNum;
    ItemData m_data;
    private UITexture itemBG;
    private UISprite petInfor;

    public StarRewardItem(GameObject go, ItemData data)
    {
        this.mGO = go;
        this.m_data = data;
        icon = this.mGO.transform.Find("icon").GetComponent<UISprite>();
        lbName = this.mGO.transform.Find("name").GetComponent<UILabel>();
        lbNum = this.mGO.transform.Find("num").GetComponent<UILabel>();

        itemBG = this.mGO.transform.Find("ItemBG").GetComponent<UITexture>();
        petInfor = this.mGO.transform.Find("PetInfor").GetComponent<UISprite>();

        this.Init();
    }

    private void Init()
    {
        // ItemBG is shown again only for player rewards, and PetInfor stays hidden. An id found in
        // neither config keeps the template's icon and name, but the count is still written.
        itemBG.gameObject.SetActive(false);
        petInfor.gameObject.SetActive(false);

        ConfigItemData itemData = ConfigItemDataMgr.Get(m_data.id);
        if (itemData != null)
        {
            icon.spriteName = itemData.icon;
            lbName.text = itemData.name;
        }
        else if (ConfigPlayerDataMgr.IsPlayer(m_data.id))
        {
            ConfigPlayerData playerData = ConfigPlayerDataMgr.Get(m_data.id);
            icon.spriteName = playerData.icon;
            lbName.text = playerData.name;

            itemBG.gameObject.SetActive(true);
        }

        lbNum.text = m_data.num.ToString();
    }

    public void Destroy()
    {
        Utils.SafeDestroy(ref mGO);
    }
}
