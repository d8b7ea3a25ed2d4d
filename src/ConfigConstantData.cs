/// <summary>
/// 常量表：key → value（字符串）。
/// </summary>
public class ConfigConstantData : ConfigBase
{
    public string key;
    public string value;
}
