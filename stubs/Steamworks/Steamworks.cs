// Stand-in for Steamworks.NET (Steam client not available): a local client with its own stats and achievements.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    internal static class LocalSteamClient
    {
        internal static bool initialized, statsReceived, running = true;
        internal static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        internal static readonly HashSet<string> achievements = new HashSet<string>();
        internal static readonly List<Action> pending = new List<Action>();
        internal static event Action Cleared;

        static LocalSteamClient()
        {
            // Queued answers arrive at each frame's end with no SteamAPI.RunCallbacks call, unlike
            // Steamworks.NET, which answers only inside RunCallbacks.
            EngineHost.FrameEnded += RunCallbacks;
            EngineHost.Resetting += () => { running = true; initialized = statsReceived = false; stats.Clear(); achievements.Clear(); pending.Clear(); Cleared?.Invoke(); };
        }

        // Answers queued requests (the real client answers a frame or so later).
        static void RunCallbacks()
        {
            var due = new List<Action>(pending);
            pending.Clear();
            foreach (Action a in due) a();
        }
    }

    public static class SteamAPI
    {
        public static bool Init() => LocalSteamClient.initialized = LocalSteamClient.running;
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            if (!LocalSteamClient.initialized) return false;
            LocalSteamClient.pending.Add(() => { LocalSteamClient.statsReceived = true; Callback<UserStatsReceived_t>.Dispatch(new UserStatsReceived_t()); });
            return true;
        }

        // Stats and achievements can be read and set only once the current stats arrived.
        public static bool GetStat(string name, out int data)
        {
            data = 0;
            if (!LocalSteamClient.statsReceived) return false;
            // An unknown stat name reads as 0 and still returns true here, whereas Steam returns
            // false for a stat the app does not define.
            LocalSteamClient.stats.TryGetValue(name, out data);
            return true;
        }

        public static bool SetAchievement(string name)
        {
            if (!LocalSteamClient.statsReceived) return false;
            LocalSteamClient.achievements.Add(name);
            return true;
        }

        public static bool StoreStats() => LocalSteamClient.statsReceived;
    }

    public struct UserStatsReceived_t { }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        static readonly List<Callback<T>> registered = new List<Callback<T>>();
        readonly DispatchDelegate handler;

        static Callback() { LocalSteamClient.Cleared += registered.Clear; }
        Callback(DispatchDelegate handler) { this.handler = handler; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var c = new Callback<T>(func);
            registered.Add(c);
            return c;
        }

        internal static void Dispatch(T param)
        {
            foreach (Callback<T> c in registered.ToArray()) c.handler(param);
        }
    }
}

// Stand-in for Steamworks.NET's SteamManager script: tells whether the Steam API is up.
public class SteamManager : MonoBehaviour
{
    public static bool Initialized => Steamworks.LocalSteamClient.initialized;
}
