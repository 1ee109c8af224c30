// Stand-in for Unity's assets and sound: blank placeholder assets with a name, and an AudioSource that keeps play state.
namespace UnityEngine {
    /// <summary>A blank asset; scene builders make placeholders by name.</summary>
    public class Sprite : Object { public Sprite(string name) { this.name = name; } }
    public class Font : Object { public Font(string name) { this.name = name; } }
    public class Shader : Object { public Shader(string name) { this.name = name; } }

    /// <summary>A material keeps its shader and the values set on it.</summary>
    public class Material : Object {
        readonly System.Collections.Generic.Dictionary<string, object> _values = new System.Collections.Generic.Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }
        public Shader shader { get; }
        public void SetColor(string property, Color value) => _values[property] = value;
        public void SetFloat(string property, float value) => _values[property] = value;
    }
    public class SpriteRenderer : Behaviour {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Keeps its projection settings (nothing is rendered).</summary>
    public class Camera : Behaviour {
        public float orthographicSize { get; set; } = 5;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public class RuntimeAnimatorController : Object { public RuntimeAnimatorController(string name) { this.name = name; } }

    /// <summary>Keeps its controller and the triggers set on it (no animation is played).</summary>
    public class Animator : Behaviour {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public System.Collections.Generic.List<string> triggers { get; } = new System.Collections.Generic.List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public sealed class AudioClip : Object {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays a clip for its length (no sound output); starts and stops are traced for the host.</summary>
    public class AudioSource : Behaviour {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        float _delay;

        public void Play(ulong delay = 0) {
            time = 0;
            _delay = delay / 44100f;
            isPlaying = true;
            Engine.Emit("sound start: " + (clip ? clip.name : "(none)") + (loop ? " (loop)" : ""));
        }

        public void Stop() {
            if (!isPlaying) return;
            isPlaying = false;
            time = 0;
            Engine.Emit("sound stop: " + (clip ? clip.name : "(none)"));
        }

        void Update() {
            if (!isPlaying) return;
            if (_delay > 0) { _delay -= Time.deltaTime; return; }
            if (!clip) { Stop(); return; }
            time += Time.deltaTime;
            if (time < clip.length) return;
            if (loop) time -= clip.length;
            else Stop();
        }

        void OnDestroy() => Stop();
    }
}

namespace UnityEngine {
    /// <summary>An asset bundle: a folder whose audio clips are WAV files named after the asset.</summary>
    public sealed class AssetBundle : Object {
        string _folder;

        public static AssetBundle LoadFromFile(string path) =>
            System.IO.Directory.Exists(path) ? new AssetBundle { _folder = path, name = System.IO.Path.GetFileName(path) } : null;

        public T LoadAsset<T>(string name) where T : Object {
            var file = System.IO.Path.Combine(_folder, name + ".wav");
            if (typeof(T) != typeof(AudioClip) || !System.IO.File.Exists(file)) return null;
            // The clip's length is its data size over the byte rate of the WAV header.
            var bytes = System.IO.File.ReadAllBytes(file);
            var byteRate = System.BitConverter.ToInt32(bytes, 28);
            var dataSize = System.BitConverter.ToInt32(bytes, 40);
            var frequency = System.BitConverter.ToInt32(bytes, 24);
            var channels = System.BitConverter.ToInt16(bytes, 22);
            return AudioClip.Create(name, (int)((long)dataSize * frequency / byteRate), channels, frequency, false) as T;
        }
    }
}
