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
        var folder = Path.Combine(dataPath, "StreamingAssets", "Scenario", language);
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, name + ".txt"), text);
    }

    /// <summary>What the screen command prints now.</summary>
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
