/// <summary>
/// The settings window; the back key closes it.
/// </summary>
public class SettingWindow : SingletonWindow<SettingWindow>
{
    public SettingWindow() : base(WindowDef.LayerType.Panel3)
    {
    }

    public override string Bundle
    {
        get
        {
            return "SettingWindow";
        }
    }
}
