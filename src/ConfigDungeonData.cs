/*
 * Row type for a dungeon level, with helpers that turn its parallel star arrays into targets and
 * formatted text and its flat reward arrays into item and count pairs. GetTargetNum is the shared
 * index rule: both description methods and GetConditionByStar clamp through it.
 */
using System.Collections.Generic;

/// <summary>
/// 关卡表：id = 剧场 × 1000 + 关卡号。三颗星的目标：condition_type[i] / condition_value[i]
/// （类型：1 分数，2 金币，3 距离米数）。奖励为 [物品 id, 数量, ...]。
/// </summary>
public class ConfigDungeonData : ConfigBase
{
    /// <summary>
    /// Any value other than FirstSuccess makes GetReward use the regular reward array.
    /// </summary>
    public enum RewardType
    {
        FirstSuccess,
    }

    public class Condition
    {
        public int type;
        public int completeValue;
    }

    public class Reward
    {
        public int item_id;
        public int count;
    }

    public int id;
    public string title;
    public string name;
    public int block;               // 1 普通关卡图标
    public int recommend_tili;
    public string goalicon;
    public string desc;             // {0} 一星目标
    public string desc2;            // {0} 当前星的目标
    public string revive_desc;      // {0} 还差多少
    public int[] condition_type;
    public int[] condition_value;
    public int[] reward;
    public int[] first_reward;

    public string GetDesc()
    {
        return string.Format(desc ?? string.Empty, GetTargetNum(0));
    }

    public string GetDesc2(int star)
    {
        return string.Format(desc2 ?? string.Empty, GetTargetNum(star));
    }

    public string GetReviveDesc(int star, int progress)
    {
        // Example: a target of 500 with progress 320 formats 180; progress past the target shows
        // 0, never a negative number.
        int left = GetTargetNum(star) - progress;
        return string.Format(revive_desc ?? string.Empty, left > 0 ? left : 0);
    }

    /// <summary>
    /// 第 star 颗星（0 起）的目标数；超出的下标取最后一颗星。
    /// </summary>
    public int GetTargetNum(int star)
    {
        if (condition_value == null || condition_value.Length == 0)
            return 0;
        if (star < 0)
            star = 0;
        // Example: values {100, 200, 300} give 300 for star 5 and 100 for star -1.
        return condition_value[star < condition_value.Length ? star : condition_value.Length - 1];
    }

    public Condition GetConditionByStar(int star)
    {
        Condition cond = new Condition();
        cond.completeValue = GetTargetNum(star);
        if (condition_type != null && condition_type.Length > 0)
            cond.type = condition_type[star >= 0 && star < condition_type.Length ? star : condition_type.Length - 1];
        return cond;
    }

    public List<Reward> GetReward(RewardType type)
    {
        int[] src = type == RewardType.FirstSuccess ? first_reward : reward;
        List<Reward> list = new List<Reward>();
        if (src != null)
        {
            // Entries are read as (id, count) pairs, and an odd trailing entry is ignored: {5, 2,
            // 7} yields one reward.
            for (int i = 0; i + 1 < src.Length; i += 2)
                list.Add(new Reward { item_id = src[i], count = src[i + 1] });
        }
        return list;
    }
}
