// The work, result, ending and chapter-history part of the Scenario scene, and the Test scene's achievement tester.
using System.Linq;
using Telephone.ChapterHistory.Model;
using Telephone.ChapterHistory.View;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
    /// <summary>
    /// One entry per main chapter; its order sets each chapter button's and result group's x
    /// position in the history and gives one rank point map each in BuildWork.
    /// </summary>
    public static readonly string[] MainChapters = { "day0", "day1", "day2" };

    /// <summary>A chapter button: SighUIButton, label, dark layer shown while it is shut.</summary>
    static T ChapterView<T>(string name, GameObject parent, object model) where T : MonoBehaviour {
        var button = Make.Button<SighUIButton>(name, parent, name);
        var layer = Make.Image("DisableLayer", button.gameObject, "black");
        // The model's type picks the field: a ChapterResult goes to "_model", any other model to
        // "_chapterModel". The dark layer's colour is black at alpha 0.6.
        return button.gameObject.AddComponent<T>().Set(model is ChapterResult ? "_model" : "_chapterModel", model)
            .Set("_textUI", button.GetComponentInChildren<Text>()).Set("_button", button)
            .Set("_disableLayer", layer).Set("_disableColor", new Color(0, 0, 0, 0.6f));
    }

    static YesNoDialog YesNoDialogPrefab() {
        var dialog = Engine.Prefab("YesNoDialog", typeof(RectTransform));
        Make.Text("Question", dialog, "Replay this day? Later days will be shut again.");
        // The question text is a child of the dialog, but only the Yes and No buttons are wired
        // into YesNoDialog.
        return dialog.AddComponent<YesNoDialog>()
            .Set("_agreeButton", Make.Button("YesButton", dialog, "Yes")).Set("_cancelButton", Make.Button("NoButton", dialog, "No"));
    }

    /// <summary>The chapter history: main chapters, a side chapter, each day's results and the endings.</summary>
    static ChapterHistoryView ChapterHistory(GameObject canvas) {
        // The history sits three levels down, under UI, Windows and HistoryFrame on the canvas.
        var frame = Make.Node("HistoryFrame", Make.Node("Windows", Make.Node("UI", canvas)));
        var historyObject = Make.Node("ChapterHistory", frame);
        // Each language has two names, as many as the chapter groups set on the history view
        // below.
        var dropdown = Make.Add<Dropdown>("ChapterGroupDropdown", historyObject).gameObject.AddComponent<ChapterGroupDropdown>()
            .Set("_enNames", new[] { "Story", "Hundred calls" }).Set("_chNames", new[] { "故事", "百通电话" });
        var mainObject = Make.Node("MainGroup", historyObject);
        var scrollObject = Make.Node("Scroll", mainObject);
        ((RectTransform)scrollObject.transform).sizeDelta = new Vector2(1600, 600);
        var content = Make.Node("Content", scrollObject);
        var contentRect = (RectTransform)content.transform;
        // The content is 3200 wide inside a 1600 wide viewport, so it scrolls sideways by 1600.
        contentRect.sizeDelta = new Vector2(3200, 600);
        var scroll = scrollObject.AddComponent<ScrollRect>();
        scroll.content = contentRect;
        scroll.viewport = (RectTransform)scrollObject.transform;

        var chapters = MainChapters.Select((name, i) => {
            var view = ChapterView<SelectableChapterView>(name, content, new Chapter(name));
            // x = -1400 + i * 1000 puts day0, day1 and day2 at -1400, -400 and 600, all at y 100.
            view.transform.localPosition = new Vector3(-1400 + i * 1000, 100);
            return view;
        }).ToList();
        var side = ChapterView<SelectableChapterView>("day0_side", content, new Chapter("day0_side"));
        // The side chapter sits under day0, at the same x and y -100.
        side.transform.localPosition = new Vector3(-1400, -100);
        var results = MainChapters.Select((day, i) => {
            var group = Make.Node("Result" + i, content);
            // x = -900 + i * 1000 gives -900, 100 and 1100, so each day's result group sits 500 to
            // the right of its chapter.
            group.transform.localPosition = new Vector3(-900 + i * 1000, 100);
            var views = System.Enum.GetNames(typeof(RankType))
                .Select(rank => ChapterView<SelectableResultChapterView>(day + "_work_end_" + rank, group, new ChapterResult(day + "_work_end"))).ToList();
            // The result views start disabled.
            views.ForEach(view => view.enabled = false);
            return group.AddComponent<ResultChapterGroupView>().Set("_chapterViewList", views);
        }).ToList();
        var endingObject = Make.Node("Endings", content);
        endingObject.transform.localPosition = new Vector3(1500, -100);
        var endings = System.Enum.GetNames(typeof(RankType))
            .Select(rank => ChapterView<SelectableChapterView>("ending_" + rank.ToLowerInvariant(), endingObject, new Chapter("ending_" + rank.ToLowerInvariant()))).ToList();
        var endingGroup = endingObject.AddComponent<EndingChapterGroupView>().Set("_chapterViewList", endings);
        // This one button is set on the main group and the history view, closes the history, and
        // also carries the SceneChangeButton to Title.
        var returnButton = Make.Button("ChapterReturnButton", historyObject, "Return");
        mainObject.AddComponent<MainChapterGroup>().Set("_chapterGroupType", ChapterGroupType.Main).Set("_scrollRect", scroll)
            .Set("_sideScenarioFolder", "").Set("_chapterViewList", chapters).Set("_resultChapterGroupViewList", results)
            .Set("_sideChapterList", new[] { side }).Set("_endingChapterGroupView", endingGroup)
            .Set("_backChapterConfirmationPrefab", YesNoDialogPrefab()).Set("_returnButton", returnButton);

        var hundred = HundredCallGroup(historyObject);
        var history = historyObject.AddComponent<ChapterHistoryView>()
            .Set("_chapterGroupList", new ChapterGroup[] { mainObject.GetComponent<MainChapterGroup>(), hundred })
            .Set("_chapterGroupDropdown", dropdown).Set("_returnButton", returnButton);
        // The history view starts disabled.
        history.enabled = false;
        returnButton.onClick.AddListener(history.Close);
        returnButton.gameObject.AddComponent<SceneChangeButton>().Set("_toScene", SceneType.Title);
        // Every direct child of the history object (dropdown, both groups and the return button)
        // starts inactive.
        foreach (Transform child in historyObject.transform) child.gameObject.SetActive(false);
        return history;
    }

    /// <summary>The hundred-call chapters a score opens: (name, needed progress, needed correct answers).</summary>
    public static readonly (string name, int progress, int correct)[] HundredChapters = { ("hc_1", 0, 0), ("hc_2", 5, 0), ("hc_3", 9, 8) },
        CarpeChapters = { ("carpe_1", 3, 2) };

    static HundredCalChapterGroup HundredCallGroup(GameObject historyObject) {
        var groupObject = Make.Node("HundredGroup", historyObject);
        var scrollObject = Make.Node("HundredScroll", groupObject);
        ((RectTransform)scrollObject.transform).sizeDelta = new Vector2(1600, 600);
        var content = Make.Node("HundredContent", scrollObject);
        ((RectTransform)content.transform).sizeDelta = new Vector2(2400, 600);
        var scroll = scrollObject.AddComponent<ScrollRect>();
        scroll.content = (RectTransform)content.transform;
        scroll.viewport = (RectTransform)scrollObject.transform;
        HundredCallSelectableChapterView View((string name, int progress, int correct) chapter, int i, int y) {
            var view = ChapterView<HundredCallSelectableChapterView>(chapter.name, content, new Chapter(chapter.name))
                .Set("_needProgressScore", chapter.progress).Set("_needCorrectScore", chapter.correct);
            // x = -1000 + i * 800 with the given y; for example hc_3 at i = 2 lands at 600, 100,
            // and carpe_1 at -1000, -100.
            view.transform.localPosition = new Vector3(-1000 + i * 800, y);
            // Each view starts disabled.
            view.enabled = false;
            return view;
        }
        // Main and carpe chapters both use the "HundredCall/" folder; main views form the row at y
        // 100, carpe views the row at y -100.
        var group = groupObject.AddComponent<HundredCalChapterGroup>().Set("_chapterGroupType", ChapterGroupType.HundredCall)
            .Set("_mainScenarioFolder", "HundredCall/").Set("_carpeScenarioFolder", "HundredCall/").Set("_scrollRect", scroll)
            .Set("_mainChapterViewList", HundredChapters.Select((c, i) => View(c, i, 100)).ToList())
            .Set("_carpeChapterViewList", CarpeChapters.Select((c, i) => View(c, i, -100)).ToList());
        group.enabled = false;
        // The group is disabled and its scroll area inactive, on top of the history hiding its
        // children.
        scrollObject.SetActive(false);
        return group;
    }

    /// <summary>The hundred-call mode: the work game with lives, progress and the chapter history.</summary>
    static void BuildThousandBallDrill() {
        var control = BuildWorkGame<ThousandBallDrillGameControl>(out var canvas);
        var lives = Make.Node("Lives", canvas);
        // Three icons, Life1 to Life3, each starting on life_on and holding life_on and life_off
        // as its two sprites.
        for (var i = 0; i < 3; i++)
            Make.Image("Life" + (i + 1), lives, "life_on").gameObject.AddComponent<LifeIconItem>()
                .Set("_enableSprite", new Sprite("life_on")).Set("_disableSprite", new Sprite("life_off"));
        var lifeUI = lives.AddComponent<LifeUIControl>().Set("_lifeIconParent", lives.transform);
        var progress = Make.Text("Progress", canvas, "0").gameObject.AddComponent<ProgressUI>();
        control.Set("_lifeUI", lifeUI).Set("_progressUI", progress)
            .Set("_minWorkDifficulty", Difficulty(1, 10, 2, 3)).Set("_maxWorkDifficulty", Difficulty(3, 5, 0.5f, 1));
        // This mode builds its own chapter history on the work game's canvas and hands it to the
        // initializer together with the control.
        control.gameObject.AddComponent<HundredCallSceneInitializer>().Set("_connectGameControl", control).Set("_chapterHistory", ChapterHistory(canvas));
    }

    /// <summary>A work difficulty as scene data holds it.</summary>
    public static WorkDifficulty Difficulty(int maxCallCount, float overTime, float waitMin, float waitMax) {
        // maxCallCount and overTime are set in the initializer; the wait range ends are set
        // afterwards, one by one, on viewWaitRange.
        var difficulty = new WorkDifficulty { maxCallCount = maxCallCount, overTime = overTime };
        difficulty.viewWaitRange.min = waitMin;
        difficulty.viewWaitRange.max = waitMax;
        return difficulty;
    }

    /// <summary>A result paper with its rank stamp.</summary>
    static AdvResultObject ResultPrefab() {
        var paper = Engine.Prefab("ResultPaper", typeof(RectTransform));
        var back = paper.AddComponent<Image>();
        back.sprite = new Sprite("result_paper");
        back.color = new Color(1, 1, 1, 0);
        // The rank stamps are listed in the order stamp_s, stamp_a, stamp_b, stamp_c, and the
        // paper's background starts at alpha 0.
        return paper.AddComponent<AdvResultObject>().Set("_backImage", back).Set("_stumpImage", Make.Image("Stamp", paper, "stamp"))
            .Set("_rankSpriteList", Sprites("stamp_s", "stamp_a", "stamp_b", "stamp_c")).Set("_missCountText", Make.Text("MissCount", paper))
            .Set("_stampSE", Make.Clip("se_stamp", 1));
    }

    /// <summary>Work, results, endings and the chapter history, on the executer of the Scenario scene.</summary>
    static void BuildWork(GameObject canvas, GameObject layers, GameObject adv, AdvExecuter executer, AdvRegistryCustomize registry, AdvSystemCustomize system) {
        // Result papers are placed under their own node inside the layers.
        var resultLayer = Make.Node("ResultLayer", layers);
        adv.AddComponent<AdvResultCustomize>().Set("_executer", executer).Set("_system", system).Set("_registry", registry)
            .Set("_objectParent", resultLayer.transform).Set("_resultPrefab", ResultPrefab());

        var staffRoll = Make.Node("EndingStaffRoll", canvas);
        ((RectTransform)staffRoll.transform).sizeDelta = new Vector2(1920, 1080);
        var credits = Make.Text("EndingCredits", staffRoll, "Thank you for playing");
        credits.rectTransform.sizeDelta = new Vector2(1920, 1200);
        var scroller = staffRoll.AddComponent<StaffRollScroller>()
            .Set("_scrollArea", staffRoll.transform).Set("_scrollTarget", credits.rectTransform).Set("_scrollSpeedPerSec", 600f);
        scroller.enabled = false;
        // The scroller is disabled and the credits inactive when the scene starts.
        credits.gameObject.SetActive(false);

        // Points for each rank, in the order 3, 2, 1, 0; every main chapter's map below holds this
        // same array.
        var pointMap = new[] { 3, 2, 1, 0 };
        adv.AddComponent<AdvWorkCustomize>().Set("_executer", executer).Set("_registry", registry)
            .Set("_chapterHistory", ChapterHistory(canvas)).Set("_onOpenNextScenarioDisableList", new[] { layers })
            .Set("_staffRoll", scroller).Set("_staffRollAudio", Make.Clip("audio_staffroll", 30))
            .Set("_rankPointMapList", MainChapters.Select(_ => RankPoints(pointMap)).ToList())
            .Set("_pointScenarioMapList", new[] { (8, "ending_s"), (5, "ending_a"), (2, "ending_b"), (0, "ending_c") }.Select(p => PointScenario(p.Item1, p.Item2)).ToList());
    }

    /// <summary>
    /// Both helpers create a nested serializable type by its reflection name, where "+" joins
    /// AdvWorkCustomize to the nested type, and then fill its fields.
    /// </summary>
    static object RankPoints(int[] points) => Serializable("AdvWorkCustomize+_RankPointMap").Set("_rankPointList", points);
    static object PointScenario(int need, string scenario) => Serializable("AdvWorkCustomize+_PointScenarioMap").Set("_needPoint", need).Set("_scenarioName", scenario);

    /// <summary>A new value of a [Serializable] class private to the game's code, as scene data holds it.</summary>
    static object Serializable(string typeName) => System.Activator.CreateInstance(typeof(AdvWorkCustomize).Assembly.GetType(typeName), true);
}
