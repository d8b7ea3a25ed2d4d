/// <summary>
/// 多语言文字表。
/// </summary>
public class ConfigMultilingualData : ConfigBase
{
    public int id;
    public string value;
}
