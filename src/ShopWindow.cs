/*
 * Builds its rows from the purchase table. RefreshAll destroys the old rows, then clones the
 * hidden template once per row that matches the current tab. Each clone is placed 120 units below
 * the one before and named after its purchase id, which OnClickBuy reads back from the clicked
 * button's parent. The tab lives in m_type, so it outlasts closing. Opening, tab clicks and
 * purchases all end in RefreshAll, which does nothing while the window is closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop with a stamina, a gold and a diamond tab. A tab lists the purchase rows whose
/// shop_type is the tab + 1. Cash packs go through the SDK (Action_Purchase, granted in
/// RewardForPurchase); diamond-priced packs are paid and granted here.
/// </summary>
public class ShopWindow : SingletonWindow<ShopWindow>
{
    private GameObject itemTemplate;
    private GameObject itemTarget;
    private UILabel lb_diamond;
    private UILabel lb_gold;
    /// <summary>
    /// The tab shown on a plain Open before any tab has been chosen.
    /// </summary>
    private ConfigPurchaseDataMgr.PurchaseType m_type = ConfigPurchaseDataMgr.PurchaseType.Diamond;
    /// <summary>
    /// Set by OpenByType and cleared in Close before it is invoked.
    /// </summary>
    private Action m_onClose;
    private List<GameObject> cells = new List<GameObject>();

    public ShopWindow() : base(WindowDef.LayerType.Panel3)
    {
    }

    public override string Bundle
    {
        get
        {
            return "ShopWindow";
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        this.itemTarget = this.Find("AnchorCenter/ItemList");
        this.itemTemplate = this.Find("AnchorCenter/Item");
        this.lb_diamond = this.Find<UILabel>("AnchorTop/lb_diamond");
        this.lb_gold = this.Find<UILabel>("AnchorTop/lb_gold");
        // The template stays hidden, so only the clones show. Each clone is activated after it is
        // filled in.
        this.itemTemplate.SetActive(false);
        this.Register("AnchorCenter/Tab_tili").onClick = new UIEventListener.VoidDelegate(this.OnClickTabTili);
        this.Register("AnchorCenter/Tab_gold").onClick = new UIEventListener.VoidDelegate(this.OnClickTabGold);
        this.Register("AnchorCenter/Tab_diamond").onClick = new UIEventListener.VoidDelegate(this.OnClickTabDiamond);
        this.Register("AnchorCenter/btn_close").onClick = new UIEventListener.VoidDelegate(this.OnClickClose);
    }

    /// <summary>
    /// Opens on that tab; onClose runs once when the shop closes. The flag (true from the map's
    /// stamina prompt) changes nothing here.
    /// </summary>
    public void OpenByType(ConfigPurchaseDataMgr.PurchaseType tab, Action onClose, bool flag)
    {
        // Replaced even when the shop is already open, so an earlier callback is dropped without
        // running.
        m_onClose = onClose;
        if (IsOpened)
        {
            // An open shop only switches tabs and redraws; Open is not called again.
            SwitchToType(tab);
            return;
        }
        // Set before Open, so the RefreshAll run from OnActive builds this tab.
        m_type = tab;
        Open();
    }

    public void SwitchToType(ConfigPurchaseDataMgr.PurchaseType tab)
    {
        m_type = tab;
        RefreshAll();
    }

    public void RefreshAll()
    {
        // While closed there is nothing to draw; OnActive rebuilds everything on the next open.
        if (!IsOpened)
        {
            return;
        }
        for (int i = 0; i < cells.Count; i++)
        {
            GameObject go = cells[i];
            // Each old row object is destroyed before the list is cleared, so rows never pile up
            // across tabs.
            Utils.SafeDestroy(ref go);
        }
        cells.Clear();

        ConfigPurchaseData[] rows = ConfigManager.Rows<ConfigPurchaseData>();
        for (int i = 0; i < rows.Length; i++)
        {
            // The tab's enum value plus one must equal the row's shop_type. For example, the tab
            // with value 0 lists rows with shop_type 1.
            if (rows[i].shop_type != (int)m_type + 1)
            {
                continue;
            }
            ConfigPurchaseData data = rows[i];
            GameObject go = Utils.Instantiate(itemTemplate, itemTarget.transform);
            // OnClickBuy parses this name back into the purchase id, so it must stay the bare id.
            go.name = data.id.ToString();
            // Uses the count placed so far, so the third row sits at y = -240.
            go.transform.localPosition = new Vector3(0f, -120f * cells.Count, 0f);
            go.SetActive(true);
            go.transform.Find("name").GetComponent<UILabel>().text = data.name;
            go.transform.Find("desc").GetComponent<UILabel>().text = data.desc;
            // Both price kinds are stored in hundredths and shown with integer division. For
            // example, 1200 shows as 12 diamonds, or as ￥ 12元 for a cash price.
            go.transform.Find("price").GetComponent<UILabel>().text = data.price_type == (int)PurchaseType.Diamond
                ? string.Format("{0}", data.price / 100) : string.Format("￥ {0}元", data.price / 100);
            this.Register(go.transform.Find("Btn_buy").gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickBuy);
            cells.Add(go);
        }
        lb_diamond.text = GameData.diamond.ToString();
        lb_gold.text = GameData.gold.ToString();
    }

    /// <summary>
    /// Grants a pack paid through the SDK and shows it.
    /// </summary>
    public void RewardForPurchase(ConfigPurchaseData data)
    {
        // Called once the SDK reports a paid pack. It grants the gifts, shows them, and redraws if
        // the shop is open.
        List<ItemData> items = RewardWindow.GrantGifts(data);
        ShowReward(items);
        RefreshAll();
    }

    public override void Close()
    {
        // A second Close does nothing, so the callback runs at most once per open.
        if (!IsOpened)
        {
            return;
        }
        base.Close();
        // The field is cleared before the call, so a callback that reopens the shop with a new
        // callback keeps that new one.
        Action onClose = m_onClose;
        m_onClose = null;
        if (onClose != null)
        {
            onClose();
        }
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            RefreshAll();
        }
    }

    private void OnClickBuy(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // The buy button's parent is the row clone, whose name is its purchase id.
        ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(int.Parse(go.transform.parent.name));
        if (data == null)
        {
            return;
        }
        if (data.price_type == (int)PurchaseType.Diamond)
        {
            // For example, a stored price of 3000 costs 30 diamonds.
            int cost = data.price / 100;
            if (GameData.diamond < cost)
            {
                // When short, nothing is charged; the shop only switches to the diamond tab.
                SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                return;
            }
            // Diamonds are taken before the gifts are granted, and the refresh then shows the new
            // balance.
            GameData.diamond -= cost;
            GameData.AddSpeedDiamond(cost);
            ShowReward(RewardWindow.GrantGifts(data));
            RefreshAll();
            return;
        }
        // The row and the purchase action are recorded before the SDK call. Nothing is granted
        // here; granting happens later through RewardForPurchase.
        ConfigPurchaseDataMgr.CurPurchaseData = data;
        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
        PluginRequest.Instance.Purchase(data, string.Empty);
    }

    private void ShowReward(List<ItemData> items)
    {
        // Same reward window call and text entry as StrengthenWindow.RewardForPurchase.
        SingletonWindow<RewardWindow>.Instance.OpenByType(1, items, ConfigMultilingualDataMgr.Get(89).value);
    }

    private void OnClickTabTili(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Tili);
    }

    private void OnClickTabGold(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
    }

    private void OnClickTabDiamond(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }
}
