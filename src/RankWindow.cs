/// <summary>
/// The leaderboard window; the back key closes it.
/// </summary>
public class RankWindow : SingletonWindow<RankWindow>
{
    public RankWindow() : base(WindowDef.LayerType.Panel2)
    {
    }

    public override string Bundle
    {
        get
        {
            return "RankWindow";
        }
    }
}
