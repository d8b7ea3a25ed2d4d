/// <summary>
/// 技能表：job 为角色 id。
/// </summary>
public class ConfigSkillData : ConfigBase
{
    public int id;
    public int job;
    public string name;
    public string icon;
    public float cooldown;
    public float duration;
    public int buff_id;
}
