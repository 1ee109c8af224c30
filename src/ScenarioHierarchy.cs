/*
 * Keeps scenario state shared across scenes in a persistent singleton. This covers the next
 * scenario name and difficulty, the last miss and correct counts, and the current language as a
 * UniRx ReactiveProperty. LoadScenarioAsync builds a StreamingAssets path from the base path, the
 * language name and the scenario name. It reads the whole file, then records the text both in a
 * dictionary keyed by that name and in a list. The static accessors go through _instance, so Awake
 * must have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using UniRx;
using UniRx.Async;
using System.Threading;

public class ScenarioHierarchy : MonoBehaviour {
    private static ScenarioHierarchy _instance = null;

    [SerializeField]
    private string _basePath = string.Empty;

    [SerializeField] [TextArea]
    private List<string> _loadedScenarios = new List<string> ();

    [SerializeField]
    private string _nextScenario = string.Empty;
    [SerializeField]
    private WorkDifficulty _nextWorkDifficulty = new WorkDifficulty();
    //キー：KeyPath 値：シナリオ
    private Dictionary<string, string> _loadedScenarioHierarchy = new Dictionary<string, string> ();
    public static Dictionary<string, string> loadedScenarioHierarchy => _instance._loadedScenarioHierarchy;
    public static string nextScenario {
        get {
            return _instance._nextScenario;
        }
        set {
            _instance._nextScenario = value;
        }
    }
    [SerializeField]
    private int _lastMiss;
    public static int lastMiss{
        get => _instance._lastMiss;
        set => _instance._lastMiss = value;
    }
    [SerializeField]
    private int _lastCorrect;
    public static int lastCorrect{
        get => _instance._lastCorrect;
        set => _instance._lastCorrect = value;
    }
    public static LanguageType langageType {
        get => langageTypeRp.Value;
        set => langageTypeRp.Value = value;
    }
    /// <summary>
    /// Starts as Japanese. Subscribers to langageTypeRp are notified when langageType changes, and
    /// UniRx's ReactiveProperty skips setting an equal value.
    /// </summary>
    private ReactiveProperty<LanguageType> _langageTypeRp{
        get;
    } = new ReactiveProperty<LanguageType>(LanguageType.Japanese);
    
    public static string basePath => _instance._basePath;
    public static ReactiveProperty<LanguageType> langageTypeRp => _instance._langageTypeRp;
    public static WorkDifficulty nextWorkDifficulty{
        get => _instance._nextWorkDifficulty;
        set => _instance._nextWorkDifficulty = value;
    }

    private void Awake () {
        if (_instance) {
            Debug.Log ("instance is already instantiate");
            Destroy (this.gameObject);
            return;
        }

        _instance = this;

        DontDestroyOnLoad (this);
    }

    public static async UniTask<string> LoadNextScenario(CancellationToken token = default) {
        return await LoadScenarioAsync(nextScenario);
    }

    public static async UniTask<string> LoadScenarioAsync(string path, CancellationToken token = default) {
        // No separator follows _basePath, so it must end with "/". For example, "Scenario/",
        // English and "intro" give <streamingAssets>/Scenario/English/intro.txt.
        var fullPath = Application.streamingAssetsPath + "/" + _instance._basePath + langageType.ToString()+"/"+ path +".txt";

        // A missing file returns null and leaves both caches untouched, so callers must check for
        // null.
        if(!File.Exists(fullPath)) {
            Debug.LogError(fullPath + " is not exists");
            return null;
        }

        string scenario = null;
        using(var reader = new StreamReader(fullPath)) {
            scenario = await reader.ReadToEndAsync();
        }

        // Reloading the same path overwrites its dictionary entry, but the list gets another copy
        // each time.
        _instance._loadedScenarioHierarchy[path] = scenario;
        _instance._loadedScenarios.Add(scenario);
        return scenario;
    }
}
