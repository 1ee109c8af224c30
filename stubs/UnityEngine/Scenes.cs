// Stand-in for Unity's SceneManagement, AddressableAssets and Events: scenes come from the host's builders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single, Additive }

    public struct Scene {
        internal Scene(int handle) { this.handle = handle; }
        public int handle { get; }
        public string name => Engine.sceneNames.TryGetValue(handle, out var n) ? n : "";
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
        public GameObject[] GetRootGameObjects() {
            var h = handle;
            return Engine.LiveObjects().Where(o => o.transform.parent == null && o.sceneHandle == h).ToArray();
        }
    }

    public static class SceneManager {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);
        internal static void Reset() { sceneLoaded = null; sceneUnloaded = null; }
        public static Scene GetActiveScene() => new Scene(Engine.activeScene);
        public static int sceneCount => Engine.loadedScenes.Count(h => h != Engine.DontDestroyScene);
        public static Scene GetSceneAt(int index) => new Scene(Engine.loadedScenes.Where(h => h != Engine.DontDestroyScene).ElementAt(index));
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(sceneName, mode == LoadSceneMode.Additive);
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations {
    /// <summary>An awaitable load; its Task ends when the load has run on the frame loop.</summary>
    public struct AsyncOperationHandle<T> {
        internal AsyncOperationHandle(Task<T> task) { Task = task; }
        public Task<T> Task { get; }
        public TaskAwaiter<T> GetAwaiter() => Task.GetAwaiter();
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders {
    public struct SceneInstance {
        internal SceneInstance(SceneManagement.Scene scene) { Scene = scene; }
        public SceneManagement.Scene Scene { get; }
    }
}

namespace UnityEngine.AddressableAssets {
    using UnityEngine.ResourceManagement.AsyncOperations;
    using UnityEngine.ResourceManagement.ResourceProviders;

    public static class Addressables {
        const string ScenePrefix = "Assets/Game/Scenes/", SceneSuffix = ".unity";
        /// <summary>The game's labels ("FirstLoad", "default") hold no assets here: the scene builders make them.</summary>
        public static AsyncOperationHandle<IList<T>> LoadAssetsAsync<T>(string label, Action<T> callback) where T : Object =>
            new AsyncOperationHandle<IList<T>>(Task.FromResult<IList<T>>(new List<T>()));

        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, SceneManagement.LoadSceneMode mode = SceneManagement.LoadSceneMode.Single) {
            var address = key.ToString();
            var name = address.StartsWith(ScenePrefix) && address.EndsWith(SceneSuffix)
                ? address.Substring(ScenePrefix.Length, address.Length - ScenePrefix.Length - SceneSuffix.Length) : address;
            var load = Engine.QueueLoad(name, mode == SceneManagement.LoadSceneMode.Additive);
            return new AsyncOperationHandle<SceneInstance>((Task<SceneInstance>)Engine.Own(load.ContinueWith(t => new SceneInstance(t.Result), TaskContinuationOptions.ExecuteSynchronously)));
        }
    }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent {
        [NonSerialized] readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveListener(UnityAction call) => _calls.Remove(call);
        /// <summary>
        /// Only listeners added in code exist here, while Unity's UnityEvent also calls the
        /// persistent listeners serialized with it from the inspector.
        /// </summary>
        public void Invoke() { foreach (var call in _calls.ToList()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> {
        [NonSerialized] readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _calls.Remove(call);
        public void Invoke(T0 arg0) { foreach (var call in _calls.ToList()) call(arg0); }
    }
}
