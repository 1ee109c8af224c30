// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public class Object {
        string _name = "";
        /// <summary>A component's name is its GameObject's.</summary>
        public string name {
            get => this is Component c && c.gameObject is GameObject go ? go.name : _name;
            set { if (this is Component c && c.gameObject is GameObject go) go.name = value; else _name = value; }
        }
        internal bool destroyed;
        internal bool destroyQueued;

        public static implicit operator bool(Object o) => !IsNull(o);
        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>
        /// The delay t is ignored and the object is queued for destruction at once, where Unity
        /// waits t seconds first.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) => Engine.QueueDestroy(obj);
        public static void DontDestroyOnLoad(Object obj) {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            // The root of any object is moved here, while Unity's DontDestroyOnLoad only works on
            // root GameObjects and warns otherwise.
            if (go) go.transform.root.gameObject.sceneHandle = Engine.DontDestroyScene;
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        /// <summary>
        /// worldPositionStays is ignored here, unlike Unity, where it decides whether the copy
        /// keeps its world or its local placement under the parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.LiveObjects().Where(go => go.activeInHierarchy)
            .SelectMany(go => go == null ? Enumerable.Empty<T>() : go.components.OfType<T>().Where(c => !(c is Behaviour b) || b.enabled))
            .Concat(typeof(T) == typeof(GameObject) ? Engine.LiveObjects().Where(go => go.activeInHierarchy).Cast<T>() : Enumerable.Empty<T>())
            .ToArray();
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        internal int sceneHandle;
        bool _active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types) {
            this.name = name;
            sceneHandle = Engine.NewObjectScene();
            Engine.Track(this);
            components.Add(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            components[0].gameObject = this;
            foreach (var t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy => !destroyed && _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(transform.root.gameObject.sceneHandle);
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        internal bool live => !prefab && !transform.root.gameObject.prefab && !destroyed;

        public void SetActive(bool value) {
            if (_active == value) return;
            _active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Descend(this).Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>() {
            for (var t = transform; t != null; t = t.parent) {
                var c = t.gameObject.GetComponent<T>();
                if (c != null && !(c is Object o && !o)) return c;
            }
            return default;
        }
        internal static IEnumerable<GameObject> Descend(GameObject go) {
            yield return go;
            foreach (var child in go.transform.children.ToList())
                foreach (var d in Descend(child.gameObject)) yield return d;
        }

        /// <summary>
        /// The name is matched exactly here, while Unity also reads a name with slashes as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, started, enableCalled;
        public bool enabled {
            get => m_Enabled;
            set {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour {
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }
}
