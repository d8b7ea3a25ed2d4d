/// <summary>
/// Picks the current bonus tier as the row with the largest need_star that does not exceed the
/// player's total dungeon stars, then reads its bonuses; when no tier is reached, each bonus is 0.
/// </summary>
public static class ConfigTengDataMgr
{
    public static int GetCurAddScoringMultiple()
    {
        ConfigTengData data = GetCurData();
        return data != null ? data.add_scoring_multiple : 0;
    }

    public static int GetCurAddLife()
    {
        ConfigTengData data = GetCurData();
        return data != null ? data.add_life : 0;
    }

    public static int GetReFullLifeTimes()
    {
        ConfigTengData data = GetCurData();
        return data != null ? data.refull_life_times : 0;
    }

    /// <summary>
    /// 当前已达到的最高一级（按已得星星数）。
    /// </summary>
    private static ConfigTengData GetCurData()
    {
        int stars = GameData.GetAllDungeonStar();
        ConfigTengData cur = null;
        foreach (ConfigTengData data in ConfigManager.Rows<ConfigTengData>())
        {
            // Example: tiers at 0, 30 and 60 stars with 45 stars earned select the 30 tier; on a
            // tie the earlier row is kept.
            if (data.need_star <= stars && (cur == null || data.need_star > cur.need_star))
                cur = data;
        }
        return cur;
    }
}
