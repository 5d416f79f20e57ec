// Stand-in for vp_Timer (UFPS timer plug-in): runs callbacks after a delay in game time, ticked by
// Stubs.Engine.On_Frame; a Handle holds one schedule at a time. Callbacks on destroyed objects are dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class vp_Timer
{
    public delegate void Callback();

    public class Handle
    {
        internal Entry entry;
    }

    internal sealed class Entry
    {
        internal float due;   // in Time.time
        internal Callback call;
        internal bool alive = true;
    }

    static readonly List<Entry> entries = new List<Entry>();
    static GameObject root;   // as vp_Timer's own "Timers" object: gone when the engine quits, and the timers with it

    public static void In(float delay, Callback callback, Handle timerHandle = null)
    {
        if (root == null)
        {
            entries.Clear();
            root = new GameObject("Timers");
            UnityEngine.Object.DontDestroyOnLoad(root);
        }
        Stubs.Engine.On_Frame -= Tick;
        Stubs.Engine.On_Frame += Tick;
        var e = new Entry { due = Time.time + delay, call = callback };
        if (timerHandle != null) { Cancel(timerHandle); timerHandle.entry = e; }
        entries.Add(e);
    }

    public static void Cancel(Handle timerHandle)
    {
        if (timerHandle?.entry != null) timerHandle.entry.alive = false;
    }

    public static void CancelAll()
    {
        foreach (var e in entries) e.alive = false;
    }

    static void Tick()
    {
        if (root == null) { entries.Clear(); return; }
        foreach (var e in entries.ToArray())
        {
            if (!e.alive || Time.time < e.due - 1e-4f) continue;
            e.alive = false;
            if (e.call.Target is UnityEngine.Object o && o == null) continue;
            try { e.call(); }
            catch (Exception x) { Stubs.Engine.Log_Exception(x); }
        }
        entries.RemoveAll(e => !e.alive);
    }
}
