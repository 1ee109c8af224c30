// The scene builders: what Unity would load from the game's .unity files, registered under the scene names the code loads.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes {
    /// <summary>
    /// Every other scene is registered under its SceneType member name through nameof, while
    /// ArsWork uses a literal name.
    /// </summary>
    public const string Boot = "Boot", Initializer = "Initialize";

    /// <summary>
    /// Register must run before anything loads a scene by name, including the Boot load in
    /// GameHost.Start.
    /// </summary>
    public static void Register() {
        Engine.RegisterScene(Boot, BuildBoot);
        Engine.RegisterScene(Initializer, BuildInitializer);
        Engine.RegisterScene(nameof(SceneType.Title), BuildTitle);
        Engine.RegisterScene(nameof(SceneType.Scenario), BuildScenario);
        Engine.RegisterScene(nameof(SceneType.Test), BuildTest);
        Engine.RegisterScene(nameof(SceneType.Game), BuildGame);
        Engine.RegisterScene("ArsWork", BuildArsWork);
        Engine.RegisterScene(nameof(SceneType.ThousandBallDrill), BuildThousandBallDrill);
        Engine.RegisterScene(nameof(SceneType.Tutorial), BuildTutorial);
    }

    static void BuildBoot() {
        // Boot holds only the booter, pointed at the Initialize scene.
        Make.Add<ProjectBooter>("ProjectBooter").Set("_firstSceneName", Initializer);
    }

    /// <summary>The splash with its warning text, and the managers kept across scenes.</summary>
    static void BuildInitializer() {
        var splash = Make.Node("Splash");
        Make.Image("Logo", splash, "splash_logo");
        var warning = Make.Text("WarningText", splash);
        // The three warnings follow the language order used throughout: Japanese, English, then
        // Chinese.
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

        // These managers are scene roots; the screen command lists roots kept with
        // DontDestroyOnLoad after the active scene's roots.
        Make.Add<SaveInspector>("SaveInspector").Set("_saveKey", "TelephoneProjectSave");
        Make.Add<ScenarioHierarchy>("ScenarioHierarchy").Set("_basePath", "Scenario/").Set("_nextWorkDifficulty", Difficulty(2, 8, 0, 3));
        Make.Add<RewiredControllerConectionManager>("RewiredControllerConectionManager");
        Make.Add<SteamAchievement>("SteamAchievement");
        Make.Add<ControllerConnectManager>("ControllerConnectManager");
        Make.Add<WindowAdjuster>("WindowAdjuster").Set("_aspectRate", new Vector2(16, 9));
        Make.Add<UISelectManager>("UISelectManager");
        // The clip is a blank two-minute clip.
        Make.Add<AudioManager>("AudioManager").Set("_clipList", new[] { Make.Clip("audio_12905", 120) });
        var fader = Make.Node("FaderCanvas");
        var loadingLogo = Make.Image("LoadingLogo", fader, "loading");
        // The loading logo starts disabled, and the fader holds both it and the black fader image.
        loadingLogo.enabled = false;
        fader.AddComponent<FaderCanvas>().Set("_faderimage", Make.Image("Fader", fader, "black")).Set("_loadingLogo", loadingLogo);
    }

    static GameObject Canvas(string name = "Canvas") {
        // Each call adds a new EventSystem root, so every scene built with a canvas has one.
        Make.Add<EventSystem>("EventSystem");
        return Make.Node(name);
    }

    static void BuildTitle() {
        var canvas = Canvas();
        var logo = Make.Image("Logo", canvas, "title_logo_ja");
        // The sprite list follows language order, and the starting sprite is the Japanese logo.
        logo.gameObject.AddComponent<ImageLocalization>().Set("_spriteList", Sprites("title_logo_ja", "title_logo_en", "title_logo_zh"));
        logo.gameObject.AddComponent<Animator>();
        logo.gameObject.AddComponent<AnimationLocalization>().Set("_animatorControllerList",
            new[] { "title_logo_ja", "title_logo_en", "title_logo_zh" }.Select(n => new RuntimeAnimatorController(n)));

        var menu = Make.Node("Menu", canvas);
        menu.AddComponent<VerticalLayoutGroup>();
        // The spacings are per language: 20 for Japanese, 30 for English and 25 for Chinese.
        menu.AddComponent<LayoutSpacingLocalization>().Set("_spaceList", new List<float> { 20, 30, 25 });
        var start = Make.Button<SighUIButton>("StartButton", menu, "はじめる");
        start.gameObject.AddComponent<GameStartButton>().Set("_defaultScenarioName", "day0");
        // At this point the Label made by Make.Button is the button's only child, so GetChild(0)
        // finds it; the highlight image is added later, in MenuReactions.
        var startLabel = start.transform.GetChild(0).gameObject;
        startLabel.AddComponent<TextLocalization>().Set("_textList", new[] { "はじめる", "Start", "开始" });
        startLabel.AddComponent<FontLocalization>().Set("_fontList", new[] { new Font("font_ja"), new Font("font_en"), new Font("font_zh") });
        startLabel.AddComponent<TextLineSpacingLocalization>().Set("_lineSpacingList", new List<float> { 1.2f, 1f, 1.1f });
        Make.Button<SighUIButton>("ScenarioButton", menu, "Prologue").gameObject.AddComponent<ScenarioStartButton>().Set("_startScenarioName", "day0");
        var staffRollButton = Make.Button<SighUIButton>("StaffRollButton", menu, "Staff");
        var hundred = Make.Button<SighUIButton>("HundredCallButton", menu, "100 calls");
        // The hundred-call mode colours the button's own Label text.
        hundred.gameObject.AddComponent<HundredCallModeButton>().Set("_introScenario", "hundred_intro")
            .Set("_buttonText", hundred.GetComponentInChildren<Text>()).Set("_releasedColor", new Color(1, 0.8f, 0.2f));
        Make.Button<SighUIButton>("TestButton", menu, "Test").gameObject.AddComponent<SceneChangeButton>().Set("_toScene", SceneType.Test);
        Make.Button<SighUIButton>("TutorialButton", menu, "Tutorial").gameObject.AddComponent<SceneChangeButton>().Set("_toScene", SceneType.Tutorial);
        Make.Button<SighUIButton>("DeleteSaveButton", menu, "Delete save").gameObject.AddComponent<SaveDataDeleteButton>();
        Make.Button<SighUIButton>("ExitButton", menu, "Exit").gameObject.AddComponent<ApplicationExitButton>();

        var languages = Make.Node("Languages", canvas);
        foreach (var (name, label, language) in new[] { ("JapaneseButton", "日本語", LanguageType.Japanese), ("EnglishButton", "English", LanguageType.English), ("ChineseButton", "简体中文", LanguageType.SimplifiedChinese) }) {
            var button = Make.Button<SighUIButton>(name, languages, label);
            button.gameObject.AddComponent<LanguageSelectButton>().Set("_label", button.GetComponentInChildren<Text>()).Set("_languageType", language);
        }
        // The dropdown fields are in the same order as the language buttons.
        Make.Add<Dropdown>("LanguageDropdown", canvas).gameObject.AddComponent<LangageDropdown>().Set("_dropdownFieldList", new[] { "日本語", "English", "简体中文" });
        Make.Add<Dropdown>("ScenarioDropdown", canvas).gameObject.AddComponent<ScenarioDropdown>();
        Make.Text("VersionText", canvas).gameObject.AddComponent<VersionText>().Set("_head", "ver ");

        var staffRoll = Make.Node("StaffRoll", canvas);
        ((RectTransform)staffRoll.transform).sizeDelta = new Vector2(1920, 1080);
        var credits = Make.Text("Credits", staffRoll, "Staff\nScenario, program, art and sound: the team");
        // The credits text is 2000 tall inside a 1920 by 1080 area; at 300 per second it moves its
        // own height in about 6.7 seconds.
        credits.rectTransform.sizeDelta = new Vector2(1920, 2000);
        var skip = Make.Button("SkipButton", staffRoll, "Skip");
        var scroller = staffRoll.AddComponent<StaffRollScroller>()
            .Set("_scrollArea", staffRoll.transform).Set("_scrollTarget", credits.rectTransform).Set("_scrollSpeedPerSec", 300f);
        skip.onClick.AddListener(scroller.CancelScrollSequence);
        // The staff roll starts idle: the scroller is disabled and the credits and skip button are
        // hidden.
        scroller.enabled = false;
        credits.gameObject.SetActive(false);
        skip.gameObject.SetActive(false);
        staffRollButton.gameObject.AddComponent<ViewStaffRollButton>().Set("_staffRollScroller", scroller);

        // OptionWindow runs after the language buttons exist, which its name search needs, and
        // before MenuReactions, so the Options button it adds to the menu also gets reactions.
        OptionWindow(canvas, menu);
        foreach (var button in menu.GetComponentsInChildren<SighUIButton>(true)) MenuReactions(button);
        // The children are stacked 60 apart from y 0. With nine buttons, Options is the ninth, at
        // index 8, so it lands at y -480.
        for (var i = 0; i < menu.transform.childCount; i++) menu.transform.GetChild(i).localPosition = new Vector3(0, -60 * i);
        TitleEffects(canvas, start);
        // The start button is passed as the title's first selection.
        Make.Add<TitleControl>("TitleControl", canvas).Set("_firstSelectButton", start);
    }

    static void BuildScenario() {
        var executer = BuildAdv(Canvas());
        Make.Add<ScenarioSceneInitlizer>("ScenarioSceneInitlizer").Set("_advExecuter", executer);
    }

    static void BuildTest() {
        var canvas = Canvas();
        // Test reuses the full scenario build on its canvas and adds the debug objects below.
        var executer = BuildAdv(canvas);
        Make.Add<TestInitialize>("TestInitialize").Set("_advExecuter", executer);
        // The debug inspector is given a time scale of 2.
        Make.Add<DebugInspector>("DebugInspector").Set("_timeScale", 2f);
        var tester = Make.Add<Dropdown>("AchievementDropdown", canvas).gameObject.AddComponent<AchievementTester>();
        // The tester is given the Dropdown on its own object.
        tester.Set("_achievementDropdown", tester.GetComponent<Dropdown>());
        Make.Button("UnlockAchievementButton", canvas, "Unlock").onClick.AddListener(tester.UnlockCurrentAchievement);
        Make.Button("ClearAchievementButton", canvas, "Clear").onClick.AddListener(tester.ClearAchevementCurrentAchievement);
        Make.Button("ClearAllAchievementsButton", canvas, "Clear all").onClick.AddListener(tester.ClearAllAchevementCurrentAchievement);
    }

    /// <summary>
    /// One new sprite is made per name, in argument order.
    /// </summary>
    static Sprite[] Sprites(params string[] names) => names.Select(n => new Sprite(n)).ToArray();
}
