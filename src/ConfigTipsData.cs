/// <summary>
/// 提示框文字表。content 可带 {0}{1}{2} 与字面的 \n。
/// </summary>
public class ConfigTipsData : ConfigBase
{
    public int id;
    public string caption;
    public string content;
}
