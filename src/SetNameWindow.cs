using UnityEngine;

/// <summary>
/// The name input window, opened from the name on MainFrameTopWindow; OK sends the typed name
/// (ModifyName) and the reply closes it. The back key closes it.
/// </summary>
public class SetNameWindow : SingletonWindow<SetNameWindow>
{
    private UIInput _input;

    public SetNameWindow() : base(WindowDef.LayerType.Panel3)
    {
    }

    public override string Bundle
    {
        get
        {
            return "SetNameWindow";
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        _input = Find<UIInput>("AnchorCenter/Input");
        this.Register("AnchorCenter/BtnOk").onClick = new UIEventListener.VoidDelegate(this.OnClickOk);
    }

    private void OnClickOk(GameObject go)
    {
        string name = _input.label.text.Trim();
        if (name == string.Empty)
        {
            return;
        }
        SoundManager.PlayBtnClickSnd();
        if (ConfigNameFilterDataMgr.HasFilterWord(name))
        {
            TipsWindow.Open("名字含有屏蔽字，请重新输入", 0f, 0f);
            return;
        }
        SendAgent.ModifyNameReq(name);
    }
}
