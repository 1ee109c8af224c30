// The host: does Unity's part for the game's code. It registers the scene builders, loads the boot scene, then runs
// player commands (one per line) with frames of simulated time between them, and prints what happens.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Only one host is live at a time; the static _current records which host's OnLog and OnTrace are
/// hooked to the static Application and Engine events.
/// </summary>
public class GameHost {
    /// <summary>
    /// Start unhooks the previous host's handlers through this field, so a second Start does not
    /// print every message twice.
    /// </summary>
    static GameHost _current;
    readonly TextWriter _output;
    /// <summary>
    /// Set after any command once Application.isQuitting is true; RunScript stops reading input at
    /// that point.
    /// </summary>
    public bool quit { get; private set; }

    public GameHost(TextWriter output) { _output = output; }

    /// <summary>Starts the game as a fresh run: the boot scene, on this thread's frame loop.</summary>
    public void Start() {
        // The old host's handlers come off before the new ones go on, otherwise both writers would
        // receive every log line and trace.
        if (_current != null) {
            Application.logMessageReceived -= _current.OnLog;
            Engine.Trace -= _current.OnTrace;
        }
        _current = this;
        Engine.Reset();
        Application.logMessageReceived += OnLog;
        Engine.Trace += OnTrace;
        // The scenes must be registered before LoadScene asks for Boot by name.
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Boot);
        // One frame runs straight away, so the boot scene's objects have started before the first
        // command is read.
        Engine.RunFrame();
    }

    /// <summary>
    /// Plain Log messages get the prefix "log: ", and other types get their lowercased type name,
    /// so LogType.Warning prints as "warning: " followed by the text.
    /// </summary>
    void OnLog(string condition, string stackTrace, LogType type) =>
        _output.WriteLine(type == LogType.Log ? "log: " + condition : type.ToString().ToLowerInvariant() + ": " + condition);
    void OnTrace(string message) => _output.WriteLine("* " + message);

    public void RunScript(TextReader input) {
        string line;
        while (!quit && (line = input.ReadLine()) != null) Run(line);
    }

    /// <summary>Runs one command; an unknown command or object is reported and changes nothing.</summary>
    public void Run(string line) {
        // Runs of spaces are dropped, so "click   Bubble1/Police   2" splits into three words.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines whose first word starts with # are treated as comments and run
        // nothing.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        // The rest of the line is joined back with single spaces, so multi-word names reach
        // select, mouse, press and connect.
        var arg = words.Length > 1 ? string.Join(" ", words.Skip(1)) : "";
        switch (words[0]) {
            // The invariant culture makes "0.5" parse the same way on every machine locale.
            case "wait": Engine.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            // Only the second word is used as the name; an optional third word picks the n-th
            // match, so "click Button 2" clicks the second object named Button.
            case "click": Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1); break;
            case "mouse": Mouse(arg); break;
            case "select": WithObject(arg, go => EventSystem.current?.SetSelectedGameObject(go)); Engine.RunFrame(); break;
            case "pick": WithObject(words[1], go => go.GetComponent<Dropdown>().value = int.Parse(words[2])); Engine.RunFrame(); break;
            case "press": Rewired.ReInput.players.GetPlayer(0).Press(arg); Engine.RunFrame(); Engine.RunFrame(); break;
            case "axis": Rewired.ReInput.players.GetPlayer(0).SetAxis(words[1], float.Parse(words[2], CultureInfo.InvariantCulture)); Engine.RunFrame(); break;
            case "connect": Rewired.ReInput.Connect(arg); Engine.RunFrame(); break;
            case "disconnect": Rewired.ReInput.Disconnect(); Engine.RunFrame(); break;
            case "resize": UnityEngine.Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), false); Engine.RunFrame(); break;
            case "screen": Screen(); break;
            case "quit": Application.Quit(); break;
            default: _output.WriteLine("unknown command: " + words[0]); break;
        }
        // The quit flag is checked after every command, because the quit command and game code
        // running during frames can both call Application.Quit.
        if (Application.isQuitting) quit = true;
    }

    /// <summary>
    /// A "Parent/Child" name matches an object named Child whose direct parent is named Parent;
    /// only the first and last parts are compared, so "A/B/C" matches C under A. The index is
    /// 1-based: 1 skips none, and 2 skips the first match.
    /// </summary>
    void WithObject(string name, Action<GameObject> action, int index = 1) {
        var parts = name.Split('/');
        var go = UnityEngine.Object.FindObjectsOfType<GameObject>()
            .Where(g => g.name == parts[^1] && (parts.Length == 1 || g.transform.parent != null && g.transform.parent.name == parts[0]))
            .Skip(index - 1).FirstOrDefault();
        if (go == null) _output.WriteLine("no active object named " + name);
        else action(go);
    }

    /// <summary>A left click on that object (the index-th of that name): pointer down that frame, then its click handlers.</summary>
    void Click(string name, int index) => WithObject(name, go => {
        // The button stays held through the handlers and one frame, then is released before
        // another frame, so code that polls Input sees a full press and release.
        Input.SetMouseButton(0, true);
        var data = new PointerEventData(EventSystem.current);
        // Only an interactable Selectable takes the selection, as happens with a real click.
        if (go.GetComponent<Selectable>() is Selectable s && s.IsInteractable()) EventSystem.current?.SetSelectedGameObject(go);
        // Handlers run only on this object, and every pointer-down handler runs before any click
        // handler; parents are not searched.
        foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
        foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        Engine.RunFrame();
        Input.SetMouseButton(0, false);
        Engine.RunFrame();
    }, index);

    void Mouse(string how) {
        // "down" only presses and "up" only releases; any other word, or none, does both, with a
        // frame after each.
        if (how != "up") { Input.SetMouseButton(0, true); Engine.RunFrame(); }
        if (how != "down") { Input.SetMouseButton(0, false); Engine.RunFrame(); }
    }

    /// <summary>Prints every active object that shows something, in hierarchy order.</summary>
    void Screen() {
        _output.WriteLine($"--- screen at {Time.time:F2}s, scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}, window {UnityEngine.Screen.width}x{UnityEngine.Screen.height}");
        // Objects kept with DontDestroyOnLoad sit in their own scene, so their roots are appended
        // after the active scene's roots.
        var roots = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()
            .Concat(UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null && g.scene.name == "DontDestroyOnLoad"));
        foreach (var root in roots) Print(root, "");
    }

    void Print(GameObject go, string parentPath) {
        // An inactive object is skipped together with its whole subtree.
        if (!go.activeInHierarchy) return;
        var path = parentPath + "/" + go.name;
        // Graphics with alpha 0 or below are left out, so elements faded fully out do not show.
        // Describe returns null for unlisted component types, and those nulls are dropped.
        var parts = go.GetComponents<Behaviour>().Where(b => b.enabled && !(b is Graphic g && g.color.a <= 0)).Select(Describe).Where(d => d != null).ToList();
        if (EventSystem.current && EventSystem.current.currentSelectedGameObject == go) parts.Add("[selected]");
        // An object with nothing to show prints no line, but its children are still visited and
        // keep the full path.
        if (parts.Count > 0) _output.WriteLine(path + " " + string.Join(" ", parts));
        foreach (Transform child in go.transform) Print(child.gameObject, path);
    }

    /// <summary>
    /// Newlines in text are escaped so each object stays on one line. A Dropdown's 0-based value is
    /// shown 1-based, so value 0 with three options prints "(1 of 3)".
    /// </summary>
    static string Describe(Behaviour b) => b switch {
        Text t => $"text=\"{t.text.Replace("\n", "\\n")}\"" + (t.color.a < 1 ? $" alpha={t.color.a:F2}" : "") + (t.fontStyle == FontStyle.Bold ? " bold" : ""),
        Dropdown d => $"dropdown=\"{d.captionText}\" ({d.value + 1} of {d.options.Count})",
        Image i => $"image={(i.sprite ? i.sprite.name : "none")} alpha={i.color.a:F2}",
        Button btn => "button" + (btn.interactable ? "" : " (not interactable)"),
        _ => null,
    };
}
