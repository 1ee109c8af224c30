// Stand-in for Steamworks.NET (the Steam client, a sign-in and platform service): the UI language comes from the
// setting STEAM_UI_LANGUAGE (default "english"); achievements are kept in memory for the run; nothing is sent anywhere.
using System;
using System.Collections.Generic;

namespace Steamworks {
    public struct AppId_t {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultInvalidParam = 8 }

    public struct CGameID {
        readonly ulong _id;
        public CGameID(AppId_t appId) { _id = appId.m_AppId; }
        public static explicit operator ulong(CGameID id) => id._id;
    }

    public struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; }
    public struct UserStatsStored_t { public ulong m_nGameID; public EResult m_eResult; }
    public struct UserAchievementStored_t {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress, m_nMaxProgress;
    }

    /// <summary>A handler for one kind of callback, called from SteamAPI.RunCallbacks.</summary>
    public sealed class Callback<T> {
        readonly Action<T> _handler;
        Callback(Action<T> handler) { _handler = handler; }
        public static Callback<T> Create(Action<T> handler) {
            var callback = new Callback<T>(handler);
            SteamAPI.handlers.Add(o => { if (o is T t) callback._handler(t); });
            return callback;
        }
    }

    public static class SteamAPI {
        internal static readonly List<Action<object>> handlers = new List<Action<object>>();
        static readonly Queue<object> pending = new Queue<object>();
        internal static void Post(object callback) => pending.Enqueue(callback);
        public static bool Init() {
            handlers.Clear();
            pending.Clear();
            SteamUserStats.unlocked.Clear();
            // This always succeeds and wipes the handlers, the queued callbacks and the unlocked
            // achievements. In Steamworks.NET, Init returns false when the Steam client isn't
            // running.
            return true;
        }
        public static void RunCallbacks() {
            while (pending.Count > 0) {
                var callback = pending.Dequeue();
                foreach (var handler in handlers.ToArray()) handler(callback);
            }
        }
        public static void Shutdown() => handlers.Clear();
    }

    /// <summary>The user's achievements: every name is known; unlocked ones are kept until the next SteamAPI.Init.</summary>
    public static class SteamUserStats {
        internal static readonly HashSet<string> unlocked = new HashSet<string>();
        public static bool RequestCurrentStats() {
            SteamAPI.Post(new UserStatsReceived_t { m_nGameID = (ulong)new CGameID(SteamUtils.GetAppID()), m_eResult = EResult.k_EResultOK });
            return true;
        }
        public static bool SetAchievement(string name) {
            // Any name is accepted here and true is returned. Steam returns false for a name the
            // app doesn't define, or before the user's stats have been received.
            unlocked.Add(name);
            return true;
        }
        public static bool ClearAchievement(string name) {
            unlocked.Remove(name);
            return true;
        }
        public static bool GetAchievement(string name, out bool achieved) {
            achieved = unlocked.Contains(name);
            return true;
        }
        /// <summary>
        /// Here "name" gives back the API name itself, and every other key gives an empty string.
        /// Steam gives the achievement's configured display name, description or hidden flag.
        /// </summary>
        public static string GetAchievementDisplayAttribute(string name, string key) => key == "name" ? name : "";
    }

    public static class SteamUtils {
        public static AppId_t GetAppID() => new AppId_t(uint.TryParse(Environment.GetEnvironmentVariable("STEAM_APP_ID"), out var id) ? id : 0);
        public static string GetSteamUILanguage() => Environment.GetEnvironmentVariable("STEAM_UI_LANGUAGE") ?? "english";
    }

    public static class SteamFriends {
        public static string GetPersonaName() => Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME") ?? "player";
    }

    public static class SteamApps {
        public static string GetCurrentGameLanguage() => SteamUtils.GetSteamUILanguage();
    }
}
