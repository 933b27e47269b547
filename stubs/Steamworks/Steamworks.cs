// Stand-in for Steamworks.NET (SteamManager, SteamUserStats, Callback<T>, ids and stats callbacks).
// There is no Steam client here: achievements are kept in memory and the stats calls are answered
// as a present client would, each result delivered to the Callback<T> handlers right away
// (src never pumps SteamAPI.RunCallbacks).
using System.Collections.Generic;
using System.IO;

public static class SteamManager
{
    // The in-memory client below is always up.
    public static bool Initialized { get { return true; } }
}

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }

        public static explicit operator AppId_t(uint value) { return new AppId_t(value); }

        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t appId) { m_GameID = appId.m_AppId; }

        public override string ToString() { return m_GameID.ToString(); }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
    }

    // Keeps the handlers created for a callback type; each delivered result goes to all of them.
    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> live = new List<Callback<T>>();
        private readonly DispatchDelegate handler;

        private Callback(DispatchDelegate func) { handler = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> cb = new Callback<T>(func);
            live.Add(cb);
            return cb;
        }

        internal static void Dispatch(T result)
        {
            foreach (Callback<T> cb in live.ToArray())
                if (cb.handler != null) cb.handler(result);
        }
    }

    public static class SteamUserStats
    {
        private static readonly HashSet<string> achieved = new HashSet<string>();
        private static readonly List<string> unstored = new List<string>();

        // The running app, as a Steam client learns it outside Steam: from steam_appid.txt (else 0).
        private static ulong GameId()
        {
            uint id = 0;
            if (File.Exists("steam_appid.txt")) uint.TryParse(File.ReadAllText("steam_appid.txt").Trim(), out id);
            return new CGameID(new AppId_t(id)).m_GameID;
        }

        public static bool RequestCurrentStats()
        {
            Callback<UserStatsReceived_t>.Dispatch(new UserStatsReceived_t { m_nGameID = GameId(), m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (string.IsNullOrEmpty(pchName)) return false;
            if (achieved.Add(pchName)) unstored.Add(pchName);
            return true;
        }

        // Commits the achievements set since the last store, then reports the stats stored.
        public static bool StoreStats()
        {
            ulong game = GameId();
            string[] names = unstored.ToArray();
            unstored.Clear();
            foreach (string n in names)
                Callback<UserAchievementStored_t>.Dispatch(new UserAchievementStored_t { m_nGameID = game, m_rgchAchievementName = n });
            Callback<UserStatsStored_t>.Dispatch(new UserStatsStored_t { m_nGameID = game, m_eResult = EResult.k_EResultOK });
            return true;
        }
    }
}
