/// <summary>
/// The Teng bonus window (levels of ConfigTengDataMgr); the back key closes it.
/// </summary>
public class TengWindow : SingletonWindow<TengWindow>
{
    public TengWindow() : base(WindowDef.LayerType.Panel2)
    {
    }

    public override string Bundle
    {
        get
        {
            return "TengWindow";
        }
    }
}
