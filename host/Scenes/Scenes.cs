// The scene builders: what Unity would load from the game's .unity files, registered under the scene names the code loads.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static partial class Scenes {
    public const string Boot = "Boot", Initializer = "Initialize";

    public static void Register() {
        Engine.RegisterScene(Boot, BuildBoot);
        Engine.RegisterScene(Initializer, BuildInitializer);
        Engine.RegisterScene(nameof(SceneType.Title), BuildTitle);
    }

    static void BuildBoot() {
        Make.Add<ProjectBooter>("ProjectBooter").Set("_firstSceneName", Initializer);
    }

    /// <summary>The splash with its warning text, and the managers kept across scenes.</summary>
    static void BuildInitializer() {
        var splash = Make.Node("Splash");
        Make.Image("Logo", splash, "splash_logo");
        var warning = Make.Text("WarningText", splash);
        Make.Add<ProjectInitializer>("ProjectInitializer")
            .Set("_splashParent", splash)
            .Set("_transitionMinSecond", 2f)
            .Set("_firstScene", SceneType.Title)
            .Set("_warningLangageList", new[] {
                "この物語はフィクションです。実在の人物・団体とは関係ありません。",
                "This story is fiction. Any resemblance to real persons or organisations is coincidental.",
                "本故事纯属虚构，与真实人物和团体无关。",
            })
            .Set("_warningText", warning);

        Make.Add<SaveInspector>("SaveInspector").Set("_saveKey", "TelephoneProjectSave");
        Make.Add<ScenarioHierarchy>("ScenarioHierarchy").Set("_basePath", "Scenario/");
        Make.Add<AudioManager>("AudioManager").Set("_clipList", new[] { Make.Clip("audio_12905", 120) });
        var fader = Make.Node("FaderCanvas");
        var loadingLogo = Make.Image("LoadingLogo", fader, "loading");
        loadingLogo.enabled = false;
        fader.AddComponent<FaderCanvas>().Set("_faderimage", Make.Image("Fader", fader, "black")).Set("_loadingLogo", loadingLogo);
    }

    static GameObject Canvas(string name = "Canvas") {
        Make.Add<EventSystem>("EventSystem");
        return Make.Node(name);
    }

    static void BuildTitle() {
        var canvas = Canvas();
        var start = Make.Button("StartButton", canvas, "Start");
        Make.Add<TitleControl>("TitleControl", canvas).Set("_firstSelectButton", start);
    }
}
