using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a list of rewards. Open type 3 (a purchase just paid) and type 5 (the current star-reward
/// tier) also grant what they show; every other type shows items the caller already granted.
/// </summary>
public class RewardWindow : SingletonWindow<RewardWindow>
{
    private GameObject itemTemplate;
    private GameObject itemTarget;
    private UILabel lb_title;
    private UILabel lb_sub;
    private List<ItemData> m_items = new List<ItemData>();
    private string m_title = string.Empty;
    private string m_sub = string.Empty;
    private List<RewardItem> itemList = new List<RewardItem>();
    private List<Action> closeHandles = new List<Action>();

    public RewardWindow() : base(WindowDef.LayerType.Panel5)
    {
    }

    public override string Bundle
    {
        get
        {
            return "RewardWindow";
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        this.itemTarget = this.Find("AnchorCenter/ItemList");
        this.itemTemplate = this.Find("AnchorCenter/Item");
        this.lb_title = this.Find<UILabel>("AnchorCenter/lb_title");
        this.lb_sub = this.Find<UILabel>("AnchorCenter/lb_sub");
        this.itemTemplate.SetActive(false);
        this.Register("AnchorCenter/Btn_sure").onClick = new UIEventListener.VoidDelegate(this.OnClickClose);
        this.Register("AnchorCenter/btn_close").onClick = new UIEventListener.VoidDelegate(this.OnClickClose);
    }

    /// <summary>
    /// type 3 with no list grants the gifts of ConfigPurchaseDataMgr.CurPurchaseData (not when it
    /// was paid in diamonds: GiftBagWindow has granted those); type 5 with no list grants the tier
    /// StarRewardWindow shows now. A given list is shown only.
    /// </summary>
    public void Open(int type, pbRewardItemList list, string title, string sub = "")
    {
        List<ItemData> items = new List<ItemData>();
        if (list != null)
        {
            for (int i = 0; i < list.reward_list.Count; i++)
            {
                items.Add(new ItemData(list.reward_list[i].base_id, list.reward_list[i].num));
            }
        }
        else if (type == 3)
        {
            ConfigPurchaseData data = ConfigPurchaseDataMgr.CurPurchaseData;
            if (data != null)
            {
                if (data.price_type == (int)PurchaseType.Diamond)
                {
                    List<ConfigPurchaseData.GiftData> gifts = data.GetGiftItems();
                    if (gifts != null)
                    {
                        for (int i = 0; i < gifts.Count; i++)
                        {
                            items.Add(new ItemData(gifts[i].base_id, gifts[i].num));
                        }
                    }
                }
                else
                {
                    items = GrantGifts(data);
                }
            }
        }
        else if (type == 5)
        {
            // Read now: StarRewardWindow moves data on to the next tier right after this call.
            ConfigDungeonStarRewardData data = SingletonWindow<StarRewardWindow>.Instance.data;
            List<ItemData> rewards = data != null ? data.GetRewardList() : null;
            if (rewards != null)
            {
                for (int i = 0; i < rewards.Count; i++)
                {
                    Grant(rewards[i].id, rewards[i].num);
                    items.Add(new ItemData(rewards[i].id, rewards[i].num));
                }
            }
        }
        Show(items, title, sub);
    }

    /// <summary>
    /// Shows items already granted (0 first-pass, 1 exchange, 6 chests). The list is copied: the
    /// callers clear theirs right after.
    /// </summary>
    public void OpenByType(int type, List<ItemData> items, string title)
    {
        List<ItemData> copy = new List<ItemData>();
        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                copy.Add(new ItemData(items[i].id, items[i].num));
            }
        }
        Show(copy, title, string.Empty);
    }

    /// <summary>
    /// Runs once when the window closes.
    /// </summary>
    public void AddCloseHandle(Action handler)
    {
        if (handler != null)
        {
            closeHandles.Add(handler);
        }
    }

    public override void Close()
    {
        if (!IsOpened)
        {
            return;
        }
        base.Close();
        // Handlers may reopen this window and add new handles, so the list is taken first.
        List<Action> handles = new List<Action>(closeHandles);
        closeHandles.Clear();
        for (int i = 0; i < handles.Count; i++)
        {
            handles[i]();
        }
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            Refresh();
        }
        else
        {
            RemoveAll();
        }
    }

    /// <summary>
    /// Grants the gifts of a purchase and returns them as items to show.
    /// </summary>
    public static List<ItemData> GrantGifts(ConfigPurchaseData data)
    {
        List<ItemData> items = new List<ItemData>();
        List<ConfigPurchaseData.GiftData> gifts = data != null ? data.GetGiftItems() : null;
        if (gifts != null)
        {
            for (int i = 0; i < gifts.Count; i++)
            {
                Grant(gifts[i].base_id, gifts[i].num);
                items.Add(new ItemData(gifts[i].base_id, gifts[i].num));
            }
        }
        return items;
    }

    // A character is unlocked (never lowered), anything else is added as items.
    public static void Grant(int id, int num)
    {
        if (ConfigItemDataMgr.Get(id) == null && ConfigPlayerDataMgr.IsPlayer(id))
        {
            if (GameData.GetPlayerLevel(id) <= 0)
            {
                GameData.SetPlayerLevel(id, 1);
            }
        }
        else
        {
            GameData.AddItem(id, num);
        }
    }

    private void Show(List<ItemData> items, string title, string sub)
    {
        m_items = items;
        m_title = title ?? string.Empty;
        m_sub = sub ?? string.Empty;
        if (IsOpened)
        {
            Refresh();
        }
        else
        {
            base.Open();
        }
    }

    private void Refresh()
    {
        RemoveAll();
        lb_title.text = m_title;
        lb_sub.text = m_sub;
        for (int i = 0; i < m_items.Count; i++)
        {
            GameObject go = Utils.Instantiate(itemTemplate, itemTarget.transform);
            go.name = string.Format("Item_{0}", i + 1);
            go.transform.localPosition = new Vector3(-160f * (m_items.Count - 1) / 2f + 160f * i, 0f, 0f);
            go.SetActive(true);
            pbRewardItem item = new pbRewardItem();
            item.base_id = m_items[i].id;
            item.num = m_items[i].num;
            itemList.Add(new RewardItem(go, item));
        }
    }

    private void RemoveAll()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            itemList[i].Destroy();
        }
        itemList.Clear();
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }

    /// <summary>
    /// One reward cell: the icon and name of an item or a character, and the count.
    /// </summary>
    public class RewardItem
    {
        public GameObject mGO;
        private pbRewardItem m_data;

        public RewardItem(GameObject cell, pbRewardItem item)
        {
            this.mGO = cell;
            this.m_data = item;
            UISprite icon = this.mGO.transform.Find("icon").GetComponent<UISprite>();
            UILabel lbName = this.mGO.transform.Find("name").GetComponent<UILabel>();
            UILabel lbNum = this.mGO.transform.Find("num").GetComponent<UILabel>();
            ConfigItemData itemData = ConfigItemDataMgr.Get(m_data.base_id);
            if (itemData != null)
            {
                icon.spriteName = itemData.icon;
                lbName.text = itemData.name;
            }
            else if (ConfigPlayerDataMgr.IsPlayer(m_data.base_id))
            {
                ConfigPlayerData playerData = ConfigPlayerDataMgr.Get(m_data.base_id);
                icon.spriteName = playerData.icon;
                lbName.text = playerData.name;
            }
            lbNum.text = m_data.num.ToString();
        }

        public void Destroy()
        {
            Utils.SafeDestroy(ref mGO);
        }
    }
}
