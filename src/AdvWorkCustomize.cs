/*
 * Registers the Work_Game script commands by name on the executer's commandMap, and each handler
 * reads its string arguments from ICustomEventArgs. The save commands update SaveInspector.model
 * and then call SaveInspector.Save. The presentation commands turn off skipping, open the chapter
 * history, hide listed objects and fade in. SetDifficulty fills
 * ScenarioHierarchy.nextWorkDifficulty, and AdvResultObject reads its dayIndex. TransitionEnding
 * adds up points for the saved day ranks, picks an ending scenario from a point table, and queues
 * it to run when the executer next ends.
 */
using DG.Tweening;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Async;
using UnityEngine;

/// <summary>
/// Work_Game用のアドヴ特殊コマンドクラス
/// </summary>
public class AdvWorkCustomize : MonoBehaviour , IAdvCustomize
{
    [SerializeField]
    private AdvExecuter _executer = null;
    [SerializeField]
    private AdvRegistryCustomize _registry = null;
    [SerializeField]
    private Telephone.ChapterHistory.View.ChapterHistoryView _chapterHistory = null;
    [SerializeField]
    private List<GameObject> _onOpenNextScenarioDisableList = new List<GameObject>();
    [SerializeField]
    private StaffRollScroller _staffRoll = null;
    [SerializeField]
    private AudioClip _staffRollAudio = null;

    [SerializeField]
    private List<_RankPointMap> _rankPointMapList = new List<_RankPointMap>();
    [SerializeField]
    private List<_PointScenarioMap> _pointScenarioMapList = new List<_PointScenarioMap>();

    /// <summary>
    /// ランク別のポイントマップ
    /// </summary>
    [System.Serializable]
    private class _RankPointMap
    {
        /// <summary>
        /// Index i of the point list gives the points for (RankType)i. An index past the end is
        /// clamped to the last entry, and an empty list gives 0 points.
        /// </summary>
        public int GetPoint(RankType rank)
        {
            if (_rankPointList.Count == 0)
            {
                return 0;
            }
            int index = (int)rank;
            index = Mathf.Clamp(index, 0, _rankPointList.Count - 1);
            return _rankPointList[index];
        }

        /// <summary>
        /// TransitionEnding uses this only for a logged check that the list has one value per
        /// RankType.
        /// </summary>
        public bool IsEqualRankAmount()
        {
            return _rankPointList.Count == System.Enum.GetValues(typeof(RankType)).Length;
        }

        [SerializeField]
        private List<int> _rankPointList = new List<int>();
    }

    /// <summary>
    /// TransitionEnding scans these entries in list order and takes the first one whose needPoint
    /// is at or below the total. The list therefore has to run from the highest needPoint to the
    /// lowest for the best ending to be reached first.
    /// </summary>
    [System.Serializable]
    private class _PointScenarioMap
    {
        public int needPoint { get { return _needPoint; } }
        public string scenarioName { get { return _scenarioName; } }

        [SerializeField]
        private int _needPoint = 0;
        [SerializeField]
        private string _scenarioName = string.Empty;
    }

    /// <summary>
    /// Each indexer assignment replaces any handler already stored under the same command name.
    /// </summary>
    private void Awake()
    {
        if (_executer == null)
        {
            Debug.LogError("_executer is not valid");
        }
        if (_registry == null)
        {
            Debug.LogError("_registry is not valid");
        }
        if (_staffRoll == null)
        {
            Debug.LogError("_staffRoll is not valid");
        }
        if (_staffRollAudio == null)
        {
            Debug.LogError("_staffRollAudio is not valid");
        }

        // 勤務難易度
        _executer.commandMap["Work.SetDifficuly"] = _SetDifficultyCommand;
        // 「Save.Scenario」シーン保存
        _executer.commandMap["Save.Scenario"] = _SaveScenarioOpenCommand;
        // 「Save.SideScenario」サイドシーン追加
        _executer.commandMap["Save.SideScenario"] = _SaveSideScenarioOpenCommand;
        // 「Save.CurrentScenario」今開いているシーンの保存
        _executer.commandMap["Save.CurrentScenario"] = _SaveCurrentScenarioOpenCommand;
        // 「Save.Result」リザルト保存
        _executer.commandMap["Save.Result"] = _SaveResultCommand;
        // 「Save.Ending」エンディング保存
        _executer.commandMap["Save.Ending"] = _SaveEndingCommand;
        // エンディングから遷移
        _executer.commandMap["TransitionEnding"] = _TransitionEndingCommand;
        // 次のシナリオを開く処理
        _executer.commandMap["OpenNextScenario"] = _OpenNextScenarioCommand;
        // チャプター履歴を開く処理
        _executer.commandMap["OpenChapterHistory"] = _OpenChapterHistoryCommand;
        // 100コールのチャプター履歴を開く処理
        _executer.commandMap["OpenHundredCallChapterHistory"] = _OpenHundredCallChapterHistoryCommand;
        // エンディングを見せる処理
        _executer.commandMap["ShowEnding"] = _ShowEndingCommand;
    }

    /// <summary>
    /// エンディングを見せるコマンド
    /// </summary>
    private async UniTask _ShowEndingCommand(ICustomEventArgs arg)
    {
        // Skipping is turned off so the staff roll and fades play at normal speed.
        _executer.Skip(false);

        // AddTo ties the staff-roll audio's lifetime to this component.
        AudioPlayer audio = AudioManager.PlaySound(_staffRollAudio)
            .AddTo(this)
            .Play();

        // The scroll starts before the fade-in and is awaited after it, so the scroll and the fade
        // run at the same time.
        var staffRoll = _staffRoll.StaffRollScroll();
        await FaderCanvas.FadeIn(0.8f);
        await staffRoll;
        audio.FadeOutDispose(0.5f);
        await FaderCanvas.FadeOut(0.8f);
        // The title transition is started without being awaited.
        SceneTransitioner.Transition(SceneType.Title.ToString()).Forget();
    }

    /// <summary>
    /// 100コールチャプター保持コマンド
    /// </summary>
    private async UniTask _OpenHundredCallChapterHistoryCommand(ICustomEventArgs arg)
    {
        // スキップしてたらスキップ解除
        _executer.Skip(false);

        // 100コールのチャプター履歴に遷移
        await _chapterHistory.OpenAndTargetCurrentChapterAsync(SaveInspector.model.lastViewScenarioName);

        // Null entries in the list are skipped rather than failing the command.
        foreach (var obj in _onOpenNextScenarioDisableList)
        {
            if (obj == null)
            {
                continue;
            }
            obj.SetActive(false);
        }

        // There is a 500 ms pause before the fade-in.
        await UniTask.Delay(500);
        // 中身も見れるようにフェードインする
        await FaderCanvas.FadeIn(0.3f);
        // スクロールができるようにする
        _chapterHistory.scrollRect.enabled = true;
    }

    /// <summary>
    /// チャプター履歴遷移コマンド
    /// </summary>
    private async UniTask _OpenChapterHistoryCommand(ICustomEventArgs arg)
    {
        // スキップしてたらスキップ解除
        _executer.Skip(false);

        // チャプター履歴の中で一番下に位置するチャプターに遷移する
        await _chapterHistory.OpenAndTargetCurrentChapterAsync(ScenarioHierarchy.nextScenario);
        // 次のシナリオを開く演出で使うオブジェクトを非表示にする
        foreach (var obj in _onOpenNextScenarioDisableList)
        {
            if (obj == null)
            {
                continue;
            }
            obj.SetActive(false);
        }

        await UniTask.Delay(500);
        // 中身も見れるようにフェードインする
        await FaderCanvas.FadeIn(0.3f);
        // スクロールができるようにする
        _chapterHistory.scrollRect.enabled = true;
    }

    /// <summary>
    /// 次のシナリオを表示する処理
    /// </summary>
    private async UniTask _OpenNextScenarioCommand(ICustomEventArgs arg)
    {
        // スキップしてたらスキップ解除
        _executer.Skip(false);
        // Scrolling stays off during the open animation and is turned back on at the end.
        _chapterHistory.scrollRect.enabled = false;

        // チャプター履歴を開く演出
        await _chapterHistory.OpenAndTargetCurrentChapterAsync("");
        // 次のシナリオを開く演出で使うオブジェクトを非表示にする
        foreach(var obj in _onOpenNextScenarioDisableList)
        {
            if(obj == null)
            {
                continue;
            }
            obj.SetActive(false);
        }

        await UniTask.Delay(500);
        // 次のシナリオが開放されたような演出
        await FaderCanvas.FadeIn(0.3f);
        // The move to the next scenario runs after the fade-in, so it is visible.
        await _chapterHistory.ToNextScenarioAsync();
        // スクロールができるようにする
         _chapterHistory.scrollRect.enabled = true;
    }

    /// <summary>
    /// リザルトの評価から次のエンディングに遷移
    /// </summary>
    async UniTask _TransitionEndingCommand(ICustomEventArgs arg)
    {
        // 現在セーブファイルに保存されているリザルトのランクのリストから、次のエンディングを評価を参照して決める
        List<TelephoneProjectResutSaveModel> results = SaveInspector.model.resultList;
        // リザルトの数とランクのポイントマップの数は合わせる必要がある
        if(results.Count != _rankPointMapList.Count)
        {
            // The size checks here and below only log errors. The point loop still runs over the
            // shorter of the two lists.
            Debug.LogError("resultList range not equal rankPointList count");
        }

        // ランクの評価の点数が同じ長さにすいる必要がある
        foreach(_RankPointMap item in _rankPointMapList)
        {
            if(!item.IsEqualRankAmount())
            {
                Debug.LogError("rankPointMap count is not equal rank count");
            }
        }

        // ランクに対して評価が決まっているマップ
        if(_pointScenarioMapList.Count != System.Enum.GetValues(typeof(RankType)).Length)
        {
            Debug.LogError("pointScenarioMapList count is not equal rank count");
        }
        // 総計点数
        int pointTotal = 0;
        // rank 累計点数を集計
        for (int index = 0; index < results.Count && index < _rankPointMapList.Count; ++index)
        {
            TelephoneProjectResutSaveModel result = results[index];
            // Each day's saved rank is scored with that day's own point map. For example, maps
            // {5,3,1} and {5,3,1} with ranks (RankType)0 and (RankType)2 give 5 + 1 = 6 points.
            int point = _rankPointMapList[index].GetPoint(result.rankType);
            pointTotal += point;
        }
        Debug.Log(string.Format("endingPoint:{0}",pointTotal));

        // If no entry's needPoint is at or below the total, the last entry's scenario is used. For
        // example, needPoints {10, 5, 0} with 6 points select the entry needing 5.
        string toScenarioName = _pointScenarioMapList.Last().scenarioName;
        foreach (_PointScenarioMap pointScenario in _pointScenarioMapList)
        {
            if(pointScenario.needPoint <= pointTotal)
            {
                toScenarioName = pointScenario.scenarioName;
                break;
            }
        }

        // The scenario is loaded before any state changes. If loading fails, the method returns
        // without setting isBreak or queuing anything.
        string scenario = await ScenarioHierarchy.LoadScenarioAsync(toScenarioName);
        if (scenario == null)
        {
            Debug.LogError("scenario <" + toScenarioName + "> is not found");
            return;
        }

        ScenarioHierarchy.nextScenario = toScenarioName;
        // The variable is declared before Subscribe so the handler can dispose its own
        // subscription. This makes it fire only on the first end event, and that event runs the
        // loaded scenario.
        System.IDisposable disposable = null;
        disposable = _executer.onEndAsObservable
            .Subscribe(async _ =>
            {
                disposable.Dispose();
                await _executer.ExecuteScenario(scenario);
            });

        // Setting isBreak marks the command arguments for the executer. The ending scenario starts
        // only when onEndAsObservable fires.
        arg.isBreak = true;
    }
        
    /// <summary>
    /// 途中でゲームして終わるためにセーブファイルに記載
    /// </summary>
    private async UniTask _SaveCurrentScenarioOpenCommand(ICustomEventArgs arg)
    {
        // 記録されてたら何もしない
        if (SaveInspector.model.openScenarioKeyList.Contains(ScenarioHierarchy.nextScenario))
        {
            return;
        }

        // Saving happens only when nextScenario is new to the list. An already recorded scenario
        // leaves lastViewScenarioName as it was.
        SaveInspector.model.openScenarioKeyList.Add(ScenarioHierarchy.nextScenario);
        SaveInspector.model.lastViewScenarioName = ScenarioHierarchy.nextScenario;
        SaveInspector.Save();
    }

    /// <summary>
    /// エンディングのランクをセーブする処理
    /// </summary>
    private async UniTask _SaveEndingCommand(ICustomEventArgs arg)
    {
        IReadOnlyList<string> args = arg.args;
        // This command expects one argument, the ending rank name.
        if (args.Count < 1) { Debug.LogError("ArgumentException"); return; }
        string rankName = args[0];  // 保存するエンディングのランク

        RankType rankType = RankType.C;
        // A name that is not a RankType member logs a warning, and nothing is unlocked or saved.
        if (!System.Enum.TryParse(rankName, out rankType))
        {
            Debug.LogWarning("<" + rankName + "> is not RankType");
            return;
        }

        // エンディングランクの実績解除する
        _UnlockEndingAchievement(rankType);

        // The achievement is unlocked before this check, so a repeated ending still tries to
        // unlock it. A rank is stored once, and a duplicate skips the save.
        if (SaveInspector.model.endingRankList.Contains(rankType))
        {
            return;
        }

        SaveInspector.model.endingRankList.Add(rankType);
        SaveInspector.Save();
    }

    /// <summary>
    /// エンディングランク解放時実績を解放する
    /// </summary>
    private void _UnlockEndingAchievement(RankType rank)
    {
        // ランク実績を解釈
        string rankAchievementName = "Ending_"+rank.ToString();
        SteamAchievement.AchievementType rankAchievement;
        // The name is built as "Ending_" + rank. When no AchievementType member matches, the
        // method logs an error and stops before the completion check.
        if (!System.Enum.TryParse(rankAchievementName, out rankAchievement))
        {
            Debug.LogError("Achievement<" + rankAchievementName+ "> is not contains AcievementType");
            return;
        }
        // ランク実績を解放
        SteamAchievement.UnlockAchievement(rankAchievement);

        // エンディング実績がすべて解放されていたらコンプリート実績を解放
        var endingAchievementArray = SteamAchievement.achievementList.Where(achievement => System.Text.RegularExpressions.Regex.Match(achievement.key, @"^Ending_").Success);
        // This counts achieved entries whose key starts with "Ending_", and Ending_Complete's own
        // key matches that pattern too. When the count reaches the number of RankType names,
        // Ending_Complete is unlocked.
        if(endingAchievementArray.Where(achievement => achievement.achieved).Count() >= System.Enum.GetNames(typeof(RankType)).Length)
        {
            SteamAchievement.UnlockAchievement(SteamAchievement.AchievementType.Ending_Complete);
        }
    }

    /// <summary>
    /// リザルトを保存する処理
    /// </summary>
    private async UniTask _SaveResultCommand(ICustomEventArgs arg)
    {
        IReadOnlyList<string> args = arg.args;
        // This command expects four arguments: the day index and three miss-count thresholds.
        if (args.Count < 4) { Debug.LogError("ArgumentException"); return; }
        string dayStr = args[0];    // 何日目
        int dayIndex = 0;
        // A failed parse only logs. TryParse leaves dayIndex at 0, so the result is then saved at
        // index 0.
        if (!int.TryParse(dayStr,out dayIndex))
        {
            Debug.LogError("dayIndex<" + dayStr + "> is not int");
        }

        // 見逃しの条件は何回目まで
        List<string> conditionStrList = new List<string>();
        conditionStrList.Add(args[1]);
        conditionStrList.Add(args[2]);
        conditionStrList.Add(args[3]);

        List<int> missConditionCountList = new List<int>();
        foreach(string condition in conditionStrList)
        {
            int missCount = 0;
            // An unparsable threshold is added as 0, which a run matches only with zero misses.
            if (!int.TryParse(condition, out missCount))
            {
                Debug.LogWarning("condition<" + condition + "> is already not number");
            }
            missConditionCountList.Add(missCount);
        }

        // The rank is chosen the same way as in AdvResultObject.ShowResult. The first threshold
        // with lastMiss <= value gives (RankType)index, and no match leaves C.
        RankType rank = RankType.C;
        // 見逃した数がcondition以内なら
        foreach(var conditionMissCountAndRank in missConditionCountList.Select((Value,Index) => new {Value,Index}))
        {
            // 見逃し数がcondition内でだったら
            if (ScenarioHierarchy.lastMiss <= conditionMissCountAndRank.Value)
            {
                // RankTypeが見逃し数以内となるRankType
                rank = (RankType)conditionMissCountAndRank.Index;
                break;
            }
            // 何もしない -> 次の見逃し条件
        }

        // インデックスがセーブリザルトリストサイズ足りないとき足りるまで増やす
        while (SaveInspector.model.resultList.Count < dayIndex + 1)
        {
            // The list is padded with default entries until dayIndex is a valid index. For
            // example, a count of 1 with dayIndex 3 adds three entries.
            SaveInspector.model.resultList.Add(new TelephoneProjectResutSaveModel());
        }

        // リザルト保存
        SaveInspector.model.resultList[dayIndex] = new TelephoneProjectResutSaveModel(rank, ScenarioHierarchy.lastMiss);
        
        // The last-viewed name is nextScenario with "_work_end" replaced by "_opning". If that
        // text is absent, the name is unchanged.
        SaveInspector.model.lastViewScenarioName = ScenarioHierarchy.nextScenario.Replace("_work_end", "_opning");
        SaveInspector.Save();
    }

    /// <summary>
    /// シーンを保存する処理
    /// </summary>
    private async UniTask _SaveScenarioOpenCommand(ICustomEventArgs arg)
    {
        IReadOnlyList<string> args = arg.args;
        if (args.Count < 1) { Debug.LogError("ArgumentException"); return; }
        // Every argument name not already stored is added. Each new one becomes
        // lastViewScenarioName, so the last new argument wins. The save runs even when nothing was
        // added.
        foreach(var scenarioName in args)
        {
            if (!SaveInspector.model.openScenarioKeyList.Contains(scenarioName))
            {
                SaveInspector.model.openScenarioKeyList.Add(scenarioName);
                SaveInspector.model.lastViewScenarioName = scenarioName;
            }
        }
        SaveInspector.Save();
    }

    /// <summary>
    /// サイドシナリオオープンコマンド
    /// </summary>
    private async UniTask _SaveSideScenarioOpenCommand(ICustomEventArgs arg)
    {
        IReadOnlyList<string> args = arg.args;
        if (args.Count < 1) { Debug.LogError("ArgumentException"); return; }
        // Unlike Save.Scenario, this command does not update lastViewScenarioName.
        foreach (string scenarioName in args)
        {
            if (!SaveInspector.model.sideScenarioKeyList.Contains(scenarioName))
            {
                SaveInspector.model.sideScenarioKeyList.Add(scenarioName);
            }
        }
        SaveInspector.Save();
    }

    /// <summary>
    /// ゲームの難易度を設定
    /// </summary>
    async UniTask _SetDifficultyCommand(ICustomEventArgs arg)
    {
        // Only the day index is required. The optional arguments are positional: max calls,
        // overtime, minimum wait and maximum wait, each with the default declared below.
        IReadOnlyList<string> args = arg.args;
        if (args.Count < 1) { Debug.LogError("ArgumentException"); return; }
        int dayIndex = 0;
        int maxCallCount = 2;
        float overTime = 8f;
        float viewWaitRangeMin = 0f;
        float viewWaitRangeMax = 3f; 

        string dayIndexStr = arg.args[0];
        // Any parse failure returns before nextWorkDifficulty is touched, so a bad argument leaves
        // the earlier settings in place.
        if (!int.TryParse(dayIndexStr, out dayIndex))
        {
            Debug.LogError("dayIndex<" + dayIndexStr + "> is not int");
            return;
        }

        if (args.Count >= 2)
        {
            string maxCallCountStr = arg.args[1];
            if (!int.TryParse(maxCallCountStr, out maxCallCount))
            {
                Debug.LogError("maxCallCount<" + maxCallCountStr + "> is not float");
                return;
            }
        }

        // オーバータイム
        if (args.Count >= 3)
        {
            string overTimeStr = arg.args[2];
            // The invariant culture makes "8.5" parse the same way under any system locale.
            if (!float.TryParse(overTimeStr, NumberStyles.Float, CultureInfo.InvariantCulture, out overTime))
            {
                Debug.LogError("maxCallCount<" + overTimeStr + "> is not float");
                return;
            }
        }

        // 表示待ち時間の最小値
        if (args.Count >= 4)
        {
            string waitTimeMin = arg.args[3];
            if (!float.TryParse(waitTimeMin, NumberStyles.Float, CultureInfo.InvariantCulture, out viewWaitRangeMin))
            {
                Debug.LogError("maxCallCount<" + waitTimeMin + "> is not float");
                return;
            }
        }

        // 表示待ち時間の最大値
        if (args.Count >= 5)
        {
            string waitTimeMax = arg.args[4];
            if (!float.TryParse(waitTimeMax, NumberStyles.Float, CultureInfo.InvariantCulture, out viewWaitRangeMax))
            {
                Debug.LogError("maxCallCount<" + waitTimeMax + "> is not float");
                return;
            }
        }

        // Every field is written from the parsed values or their defaults, so unspecified fields
        // go back to the defaults here.
        WorkDifficulty difficulty = ScenarioHierarchy.nextWorkDifficulty;
        difficulty.dayIndex = dayIndex;
        difficulty.maxCallCount = maxCallCount;
        difficulty.overTime = overTime;
        difficulty.viewWaitRange.min = viewWaitRangeMin;
        difficulty.viewWaitRange.max = viewWaitRangeMax;
    }
}
