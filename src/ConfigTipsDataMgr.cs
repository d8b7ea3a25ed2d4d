/// <summary>
/// Looks up a tips row by id with a linear scan, or returns null when it is absent.
/// </summary>
public static class ConfigTipsDataMgr
{
    public static ConfigTipsData Get(int id)
    {
        ConfigTipsData[] all = ConfigManager.Rows<ConfigTipsData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].id == id)
                return all[i];
        return null;
    }
}
