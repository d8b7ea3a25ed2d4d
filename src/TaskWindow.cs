/// <summary>
/// The daily task window; the back key closes it.
/// </summary>
public class TaskWindow : SingletonWindow<TaskWindow>
{
    public TaskWindow() : base(WindowDef.LayerType.Panel2)
    {
    }

    public override string Bundle
    {
        get
        {
            return "TaskWindow";
        }
    }
}
