/// <summary>
/// The name input window; the back key closes it (the name change goes through ModifyName).
/// </summary>
public class SetNameWindow : SingletonWindow<SetNameWindow>
{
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
}
