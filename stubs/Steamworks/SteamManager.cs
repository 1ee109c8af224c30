// Stand-in for the SteamManager behaviour that Steamworks.NET users copy into their games: starts the Steam API on
// first use, runs its callbacks each frame and shuts it down at the end.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour {
    static SteamManager _instance;
    bool _initialized;

    static SteamManager Instance {
        get {
            if (!_instance) _instance = new GameObject("SteamManager").AddComponent<SteamManager>();
            return _instance;
        }
    }

    public static bool Initialized => Instance._initialized;

    void Awake() {
        if (_instance && _instance != this) { Destroy(gameObject); return; }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        _initialized = SteamAPI.Init();
    }

    void Update() {
        if (_initialized) SteamAPI.RunCallbacks();
    }

    void OnDestroy() {
        if (_instance != this || !_initialized) return;
        SteamAPI.Shutdown();
        _initialized = false;
    }
}
