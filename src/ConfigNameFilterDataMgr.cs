/*
 * Copies the non-empty filter words from the name-filter table into a static list that
 * HasFilterWord checks; Load must run after the tables are loaded, or the list stays empty.
 */
using System.Collections.Generic;

public static class ConfigNameFilterDataMgr
{
    private static List<string> s_words = new List<string>();

    /// <summary>
    /// 读入屏蔽词（起名时用）。
    /// </summary>
    public static void Load()
    {
        s_words.Clear();
        foreach (ConfigNameFilterData data in ConfigManager.Rows<ConfigNameFilterData>())
        {
            if (!string.IsNullOrEmpty(data.word))
                s_words.Add(data.word);
        }
    }

    /// <summary>
    /// 名字里含屏蔽词时为 true。
    /// </summary>
    public static bool HasFilterWord(string name)
    {
        for (int i = 0; i < s_words.Count; i++)
            if (name.Contains(s_words[i]))
                return true;
        return false;
    }
}
