/// <summary>
/// Looks up a multilingual text row by id with a linear scan, returning null when the id is
/// missing.
/// </summary>
public static class ConfigMultilingualDataMgr
{
    public static ConfigMultilingualData Get(int id)
    {
        ConfigMultilingualData[] all = ConfigManager.Rows<ConfigMultilingualData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].id == id)
                return all[i];
        return null;
    }
}
