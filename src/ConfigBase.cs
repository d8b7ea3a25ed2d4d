/// <summary>
/// 配置表一行的基类：ConfigManager 按字段名把表里的值填进子类的 public 字段。
/// </summary>
public class ConfigBase
{
    public ConfigBase()
    {}
}
