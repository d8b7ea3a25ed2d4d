/// <summary>
/// 新手引导步骤表：next_id 为下一步，0 表示结束。
/// </summary>
public class ConfigGuideData : ConfigBase
{
    public int id;
    public int next_id;
    public string bundle;           // 该步所在窗口的 Bundle
    public string desc;
    public string hook;             // 点击该步时调用的窗口方法（按钮的引导入口）
}
