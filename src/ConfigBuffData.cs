/// <summary>
/// Buff 表：id = 类型 × 100 + 等级（见 Buff.Types）。
/// </summary>
public class ConfigBuffData : ConfigBase
{
    public int id;
    public int overlap;             // Buff.OverlapFlags
    public float value;
    public float duration;          // 秒
    public string snd;
    public string voice;
    public string effect;
    public string camera_effect;
    public int effect_pos;          // Buff.EffectPosTypes
    public int[] end_buffs = new int[0];
    public int flags;               // 第 1 位：按角色等级加时长
    public string icon;
    public string desc;
}
