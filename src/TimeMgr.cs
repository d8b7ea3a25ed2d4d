using UnityEngine;

/// <summary>
/// 游戏时间: the frame delta and the time since start, in game (scaled) time.
/// </summary>
public static class TimeMgr
{
    public static float deltaTime
    {
        get { return Time.deltaTime; }
    }

    public static float time
    {
        get { return Time.time; }
    }
}
