// Stand-in for Steamworks.NET (the Steam client, a sign-in and platform service): the UI language comes from the
// setting STEAM_UI_LANGUAGE (default "english"); nothing is sent anywhere.
using System;

namespace Steamworks {
    public struct AppId_t {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public static class SteamAPI {
        public static bool Init() => true;
        public static void RunCallbacks() { }
        public static void Shutdown() { }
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
