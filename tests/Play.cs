// Test helper: plays the game through the host's command runner, on a save folder of its own.
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable {
    public readonly StringWriter output = new StringWriter();
    public readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    GameHost _host;

    public Play(string steamLanguage = "english") => Start(steamLanguage);

    /// <summary>Starts the game again, as a person would, on the same save folder.</summary>
    public Play Start(string steamLanguage = "english") {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", dataPath);
        Environment.SetEnvironmentVariable("STEAM_UI_LANGUAGE", steamLanguage);
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS", Path.Combine(dataPath, "StreamingAssets"));
        _host = new GameHost(output);
        _host.Start();
        return this;
    }

    public Play Run(params string[] commands) {
        foreach (var command in commands) _host.Run(command);
        return this;
    }

    /// <summary>Writes a scenario file where ScenarioHierarchy reads it.</summary>
    public static void WriteScenario(string dataPath, string language, string name, string text) {
        var file = Path.Combine(dataPath, "StreamingAssets", "Scenario", language, name + ".txt");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
    }

    /// <summary>What the screen command prints now.</summary>
    /// <summary>Starts a new game whose first scenario (day0) is this text, and waits until it runs.</summary>
    public static Play Scenario(string day0, params (string name, string text)[] others) {
        var play = new Play();
        WriteScenario(play.dataPath, "English", "day0", day0);
        foreach (var (name, text) in others) WriteScenario(play.dataPath, "English", name, text);
        return play.Run("wait 5", "click StartButton", "wait 2.5");
    }

    /// <summary>Writes a WAV file of that many seconds as an asset of the bundle folder.</summary>
    public static void WriteBundleClip(string dataPath, string bundle, string name, float seconds) {
        var folder = Path.Combine(dataPath, "StreamingAssets", bundle);
        Directory.CreateDirectory(folder);
        const int rate = 8000;
        var data = (int)(rate * seconds) * 2;
        using var w = new BinaryWriter(File.Create(Path.Combine(folder, name + ".wav")));
        w.Write("RIFF".ToCharArray()); w.Write(36 + data); w.Write("WAVEfmt ".ToCharArray()); w.Write(16);
        w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
        w.Write("data".ToCharArray()); w.Write(data); w.Write(new byte[data]);
    }

    /// <summary>The text of the first message window.</summary>
    public static string message => UnityEngine.Object.FindObjectsOfType<ADVText>().FirstOrDefault()?.textUI.text;

    public string Screen() {
        var before = output.ToString().Length;
        Run("screen");
        return output.ToString().Substring(before);
    }

    /// <summary>Starts the game and waits until the title is in and faded in.</summary>
    public static Play ToTitle(string steamLanguage = "english") => new Play(steamLanguage).Run("wait 5");


    public void Dispose() {
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}
