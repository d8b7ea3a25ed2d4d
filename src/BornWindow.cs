/// <summary>
/// The title screen of a new realm. While it is open the back key is ignored; when it opens the
/// map it sets mapOpen, so the map shows no gift popups that time (MapWindow clears the flag).
/// </summary>
public class BornWindow : SingletonWindow<BornWindow>
{
    public static bool mapOpen { get; set; }

    public BornWindow() : base(WindowDef.LayerType.Panel3)
    {
    }

    public override string Bundle
    {
        get
        {
            return "BornWindow";
        }
    }
}
