/// <summary>
/// Looks up a gift-bag UI row whose id equals the bundle id by linear scan, or returns null when
/// none matches.
/// </summary>
public static class ConfigGiftBagUIDataMgr
{
    public static ConfigGiftBagUIData Get(int bundleId)
    {
        ConfigGiftBagUIData[] all = ConfigManager.Rows<ConfigGiftBagUIData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].id == bundleId)
                return all[i];
        return null;
    }
}
