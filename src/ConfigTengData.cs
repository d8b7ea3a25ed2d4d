/// <summary>
/// 藤蔓等级表：集满 need_star 颗关卡星星即达到该级，给出积分倍数、体力与每局补体力次数加成。
/// </summary>
public class ConfigTengData : ConfigBase
{
    public int id;
    public int need_star;
    public int add_scoring_multiple;
    public int add_life;
    public int refull_life_times;
}
