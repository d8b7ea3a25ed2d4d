using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A single purchase offer. A pack paid through the SDK (Action_Purchase) is granted here.
/// </summary>
public class PurchaseWindow : SingletonWindow<PurchaseWindow>
{
    public PurchaseWindow() : base(WindowDef.LayerType.Panel3)
    {
    }

    public override string Bundle
    {
        get
        {
            return "PurchaseWindow";
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        this.Register("AnchorCenter/btn_close").onClick = new UIEventListener.VoidDelegate(this.OnClickClose);
    }

    /// <summary>
    /// go may be null (back key).
    /// </summary>
    public void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }

    public void RewardForPurchase(ConfigPurchaseData data)
    {
        List<ItemData> items = RewardWindow.GrantGifts(data);
        Close();
        SingletonWindow<RewardWindow>.Instance.OpenByType(1, items, ConfigMultilingualDataMgr.Get(89).value);
    }
}
