
/// <summary>
/// 界面定义
/// </summary>
public class WindowDef
{
    /// <summary>
    /// The layer a window is placed in; later layers are drawn over earlier ones.
    /// </summary>
    public enum LayerType
    {
        Menu1,
        Panel1,
        Panel2,
        Panel3,
        Panel5,
    }
}
