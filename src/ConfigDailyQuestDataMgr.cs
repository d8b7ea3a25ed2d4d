/// <summary>
/// Finds a daily quest row by id through a linear scan of the loaded table, or returns null when it
/// is absent.
/// </summary>
public static class ConfigDailyQuestDataMgr
{
    public static ConfigDailyQuestData Get(int questId)
    {
        ConfigDailyQuestData[] all = ConfigManager.Rows<ConfigDailyQuestData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].id == questId)
                return all[i];
        return null;
    }
}
