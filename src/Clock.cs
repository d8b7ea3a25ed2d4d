using System;

/// <summary>
/// 时钟: the device clock corrected by the server time (SyncTimeHandle calls SetGameTime).
/// Dates are in local time, so day boundaries are the player's.
/// </summary>
public class Clock : Singleton<Clock>
{
    // server seconds minus device seconds
    private long m_offset;

    /// <summary>
    /// Current unix seconds.
    /// </summary>
    public long seconds
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + m_offset; }
    }

    public DateTime dateTime
    {
        get { return GetTime(seconds); }
    }

    /// <summary>
    /// The local date and time of a unix timestamp.
    /// </summary>
    public DateTime GetTime(long unixSeconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).LocalDateTime;
    }

    public void SetGameTime(int unixSeconds)
    {
        m_offset = unixSeconds - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Logger.Debug("Clock.SetGameTime {0}, offset {1}s", unixSeconds, m_offset);
    }
}
