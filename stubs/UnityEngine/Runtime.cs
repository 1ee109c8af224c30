// Stand-in for Unity's runtime services: Debug, Application, Time, Input, Screen and the inspector attributes.
using System;
using System.IO;

namespace UnityEngine {
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception, LogType.Exception);
        static void Write(object message, LogType type) {
            var text = message is Exception e ? e.GetType().Name + ": " + e.Message : message?.ToString() ?? "Null";
            Application.RaiseLog(text, message is Exception ex ? ex.StackTrace ?? "" : "", type);
        }
    }

    public static class Application {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        /// <summary>Every Debug message; the host prints them, tests read them.</summary>
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        /// <summary>Setting UNITY_STREAMING_ASSETS, else StreamingAssets beside the program.</summary>
        public static string streamingAssetsPath =>
            Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS") ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>Setting UNITY_PERSISTENT_DATA, else a folder in the user's local data.</summary>
        public static string persistentDataPath {
            get {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "telephone-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// A fixed string here, where Unity returns the project's version setting.
        /// </summary>
        public static string version => "1.0.0";
        public static bool isQuitting { get; private set; }
        public static void Quit() {
            isQuitting = true;
            Engine.Emit("application quit");
        }
        internal static void Reset() => isQuitting = false;
    }

    public static class Time {
        /// <summary>
        /// Each Advance adds this fixed step scaled by timeScale, so time moves by frame count
        /// rather than by the clock as it does in Unity.
        /// </summary>
        public const float FrameSeconds = 1f / 60f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }
        internal static void Advance() {
            deltaTime = FrameSeconds * timeScale;
            time += deltaTime;
            unscaledTime += FrameSeconds;
            frameCount++;
        }
        internal static void Reset() { time = unscaledTime = deltaTime = 0; timeScale = 1; frameCount = 0; }
    }

    public static class Input {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        /// <summary>The host presses or releases a mouse button; the down and up states last one frame.</summary>
        public static void SetMouseButton(int button, bool pressed) {
            if (pressed && !held[button]) down[button] = true;
            if (!pressed && held[button]) up[button] = true;
            held[button] = pressed;
        }
        internal static void EndFrame() {
            Array.Clear(down, 0, 3);
            Array.Clear(up, 0, 3);
            mouseScrollDelta = Vector2.zero;
        }
    }

    public static class Screen {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// The fullscreen argument is ignored here, while Unity switches the display mode with it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) {
            Screen.width = width;
            Screen.height = height;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    public sealed class TextAreaAttribute : PropertyAttribute {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public sealed class CreateAssetMenuAttribute : Attribute {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
