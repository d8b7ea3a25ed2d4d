/// <summary>
/// Reads key-value constants by linear search, with helpers that parse a value as an integer or as
/// a begin#end time window.
/// </summary>
public static class ConfigConstantDataMgr
{
    public static ConfigConstantData Get(string key)
    {
        ConfigConstantData[] all = ConfigManager.Rows<ConfigConstantData>();
        for (int i = 0; i < all.Length; i++)
            if (all[i].key == key)
                return all[i];
        return null;
    }

    /// <summary>
    /// 整数常量；没有该 key 或不是整数时为 0。
    /// </summary>
    public static int GetInt(string key)
    {
        ConfigConstantData data = Get(key);
        int value = 0;
        if (data != null)
            int.TryParse(data.value, out value);
        return value;
    }

    /// <summary>
    /// 绑定计费点推荐是否在有效期内：常量 "purchase_bind_time" 为 "开始秒#结束秒"（unix 时间，结束 0 为不限）。
    /// </summary>
    public static bool IsInPurchaseBindTime(int unixSeconds)
    {
        ConfigConstantData data = Get("purchase_bind_time");
        if (data == null || string.IsNullOrEmpty(data.value))
            return false;
        string[] parts = data.value.Split('#');
        int begin = 0, end = 0;
        // A missing or unparsable part leaves 0 because TryParse writes 0 on failure; "100#0"
        // accepts any time from 100 on, and "100#200" accepts 100 through 200 inclusive.
        int.TryParse(parts[0], out begin);
        if (parts.Length > 1)
            int.TryParse(parts[1], out end);
        return unixSeconds >= begin && (end == 0 || unixSeconds <= end);
    }
}
