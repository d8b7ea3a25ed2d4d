using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 定时器: runs a callback once after a delay in seconds of game time; Framework.Update ticks it,
/// and the end of a run (GameState_Kupao.Exit) clears what is still pending.
/// </summary>
public static class Scheduler
{
    private class Event
    {
        public float time;
        public Action cb;
    }

    private static List<Event> s_events = new List<Event>();

    public static void RegisterEvent(float delay, Action cb)
    {
        if (cb == null)
            return;
        s_events.Add(new Event { time = Time.time + delay, cb = cb });
    }

    public static void Update()
    {
        if (s_events.Count == 0)
            return;
        // Callbacks may register new events, so the due ones are taken out first.
        List<Event> due = s_events.FindAll(e => e.time <= Time.time);
        if (due.Count == 0)
            return;
        s_events.RemoveAll(e => due.Contains(e));
        for (int i = 0; i < due.Count; ++i)
        {
            try
            {
                due[i].cb();
            }
            catch (Exception e)
            {
                Logger.Error("Scheduler event exception {0}", e);
            }
        }
    }

    public static void Clear()
    {
        s_events.Clear();
    }
}
