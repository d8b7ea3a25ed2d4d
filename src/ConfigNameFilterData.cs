/// <summary>
/// 起名屏蔽词表。
/// </summary>
public class ConfigNameFilterData : ConfigBase
{
    public int id;
    public string word;
}
