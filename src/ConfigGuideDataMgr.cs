/// <summary>
/// Treats guide rows as a linked list through next_id and finds its two ends with nested scans over
/// the whole table.
/// </summary>
public static class ConfigGuideDataMgr
{
    /// <summary>
    /// 第一步：没有其它步骤指向它的那一步。
    /// </summary>
    public static ConfigGuideData GetFirstGuide()
    {
        ConfigGuideData[] all = ConfigManager.Rows<ConfigGuideData>();
        for (int i = 0; i < all.Length; i++)
        {
            bool pointed = false;
            for (int j = 0; j < all.Length; j++)
                if (all[j].next_id == all[i].id)
                    pointed = true;
            // The first row in table order that no row points to is returned, so with several
            // heads only the earliest counts; if every row is pointed to, the result is null.
            if (!pointed)
                return all[i];
        }
        return null;
    }

    /// <summary>
    /// 最后一步：next_id 不指向任何一步（0 或结束标记）的那一步。
    /// </summary>
    public static ConfigGuideData GetLastGuide()
    {
        ConfigGuideData[] all = ConfigManager.Rows<ConfigGuideData>();
        for (int i = 0; i < all.Length; i++)
        {
            bool hasNext = false;
            for (int j = 0; j < all.Length; j++)
                if (all[j].id == all[i].next_id)
                    hasNext = true;
            if (!hasNext)
                return all[i];
        }
        return null;
    }
}
