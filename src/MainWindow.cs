using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The city screen shown by GameState_Main. Its bottom bar opens the map, the endless shop and the
/// code exchange.
/// </summary>
public class MainWindow : SingletonWindow<MainWindow>
{
    private GameObject bottom;
    private GameObject strengthenTips;
    private GameObject strengthenEffect;

    public MainWindow() : base(WindowDef.LayerType.Panel1)
    {
    }

    public override string Bundle
    {
        get
        {
            return "MainWindow";
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        this.bottom = this.Find("Bottom");
        this.strengthenTips = this.Find("Bottom/BtnStrengthen/tips");
        this.Register("Bottom/BtnMap").onClick = new UIEventListener.VoidDelegate(this.OnClickMap);
        this.Register("Bottom/BtnKupao").onClick = new UIEventListener.VoidDelegate(this.OnClickKupao);
        this.Register("Bottom/BtnExchange").onClick = new UIEventListener.VoidDelegate(this.OnClickExchange);
    }

    /// <summary>
    /// Text of the exit confirmation.
    /// </summary>
    public static string exit()
    {
        return "确定要退出游戏吗？";
    }

    /// <summary>
    /// A gift bag bought with the quick-buy button (Action_BuyBagFast).
    /// </summary>
    public static void FastBuyGiftBagSuc(ConfigPurchaseData data)
    {
        List<ItemData> items = RewardWindow.GrantGifts(data);
        SingletonWindow<RewardWindow>.Instance.OpenByType(1, items, ConfigMultilingualDataMgr.Get(89).value);
    }

    /// <summary>
    /// Shows or hides the bottom bar; nothing to do before the window was loaded.
    /// </summary>
    public void UpdateBottomBtn(bool show)
    {
        if (bottom != null)
        {
            bottom.SetActive(show);
        }
    }

    /// <summary>
    /// The "strengthen succeeded" effect.
    /// </summary>
    public void PlayEffect()
    {
        if (strengthenEffect == null)
        {
            Singleton<AssetMgr>.Instance.LoadEffect("ui_qianghuacg_effect001", (GameObject prefab) =>
            {
                if (prefab != null && Wnd != null)
                {
                    strengthenEffect = Utils.Instantiate(prefab, Wnd.transform);
                    strengthenEffect.SetActive(true);
                }
            });
        }
        else
        {
            strengthenEffect.SetActive(false);
            strengthenEffect.SetActive(true);
        }
    }

    public void ShowStrengthenTips(bool show)
    {
        if (strengthenTips != null)
        {
            strengthenTips.SetActive(show);
        }
    }

    private void OnClickMap(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SingletonWindow<MapWindow>.Instance.Open();
    }

    private void OnClickKupao(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SingletonWindow<KupaoShopWindow>.Instance.Open();
    }

    private void OnClickExchange(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SingletonWindow<ExchangeWindow>.Instance.Open();
    }
}
