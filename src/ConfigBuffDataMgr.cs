/// <summary>
/// Looks up a buff row by id with a linear scan of the loaded table, returning null when no row
/// matches.
/// </summary>
public static class ConfigBuffDataMgr
{
    public static ConfigBuffData Get(int buffId)
    {
        ConfigBuffData[] all = ConfigManager.Rows<ConfigBuffData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].id == buffId)
                return all[i];
        return null;
    }
}
