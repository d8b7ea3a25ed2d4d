/*
 * Row type for the daily quest table, filled field by field from JSON by ConfigManager.
 */
using System.Collections.Generic;

/// <summary>
/// 每日任务表。
/// </summary>
public class ConfigDailyQuestData : ConfigBase
{
    public int id;
    public string trigger;
    public List<int> trigger_args_list;
    public string desc;
}
