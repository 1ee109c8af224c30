/*
 * Defines the saved game state and a per-ending result record, plus a persistent singleton that
 * stores the state as JSON in SaveManager under one key. The first instance's Awake initializes
 * SaveManager, loads its data, then deserializes the model. Other code reads and changes
 * SaveInspector.model directly, then calls Save to write it. Every static member goes through
 * _instance, so they all need that Awake to have run.
 */
using UniRx.Async;
using Sigh;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Private fields are marked SerializeField so JsonUtility writes them. List properties have only
/// getters, so callers change their contents in place. A new model starts with isFirstStartUp and
/// firstHundredCallMode both true.
/// </summary>
[Serializable]
public class TelephoneProjectSaveModel {
    [SerializeField]
    private bool _isFirstStartUp = true;
    public bool isFirstStartUp {
        get {
            return _isFirstStartUp;
        }

        set {
            _isFirstStartUp = value;
        }
    }

    [SerializeField]
    private LanguageType _language;
    public LanguageType language {
        get {
            return _language;
        }

        set {
            _language = value;
        }
    }

    [SerializeField]
    private List<string> _openScenarioKeyList = new List<string>();
    public List<string> openScenarioKeyList {
        get {
            return _openScenarioKeyList;
        }
    }

    [SerializeField]
    private List<string> _sideScenarioKeyList = new List<string>();
    public List<string> sideScenarioKeyList {
        get {
            return _sideScenarioKeyList;
        }
    }

    [SerializeField]
    private List<TelephoneProjectResutSaveModel> _resultList = new List<TelephoneProjectResutSaveModel>();
    public List<TelephoneProjectResutSaveModel> resultList {
        get {
            return _resultList;
        }
    }

    [SerializeField]
    private List<RankType> _endingRankList = new List<RankType>();
    public List<RankType> endingRankList {
        get {
            return _endingRankList;
        }
    }

    [SerializeField]
    private bool _firstHundredCallMode = true;
    public bool firstHundredCallMode {
        get {
            return _firstHundredCallMode;
        }

        set {
            _firstHundredCallMode = value;
        }
    }

    [SerializeField]
    private int _hundredCallModeScoreSum;
    public int hundredCallModeScoreSum {
        get {
            return _hundredCallModeScoreSum;
        }
        set {
            _hundredCallModeScoreSum = value;
        }
    }

    [SerializeField]
    private int _hundredCallModeHighProgressScore;
    public int hundredCallModeHighProgressScore {
        get {
            return _hundredCallModeHighProgressScore;
        }
        set {
            _hundredCallModeHighProgressScore = value;
        }
    }

    [SerializeField]
    private int _hundredCallModeHighCorrectScore;
    public int hundredCallModeHighCorrectScore {
        get {
            return _hundredCallModeHighCorrectScore;
        }
        set {
            _hundredCallModeHighCorrectScore = value;
        }
    }

    [SerializeField]
    private int _lastHundredCallModeHighProgressScore;
    public int lastHundredCallModeHighProgressScore {
        get {
            return _lastHundredCallModeHighProgressScore;
        }
        set {
            _lastHundredCallModeHighProgressScore = value;
        }
    }

    [SerializeField]
    private int _lastHundredCallModeHighCorrectScore;
    public int lastHundredCallModeHighCorrectScore {
        get {
            return _lastHundredCallModeHighCorrectScore;
        }
        set {
            _lastHundredCallModeHighCorrectScore = value;
        }
    }

    [SerializeField]
    private string _lastViewScenarioName = "";
    public string lastViewScenarioName {
        get {
            return _lastViewScenarioName;
        }

        set {
            _lastViewScenarioName = value;
        }
    }

    /// <summary>
    /// This is true once any recorded ending rank differs from C. An empty list gives false, [C, C]
    /// gives false, and adding any other rank makes it true.
    /// </summary>
    public bool isHundredCallRunOpen {
        get {
            return endingRankList.Any(rank => rank != RankType.C);
        }
    }
}

/// <summary>
/// Rank and miss count are set only through the two-argument constructor. The parameterless one
/// leaves the default rank and zero misses.
/// </summary>
[Serializable]
public class TelephoneProjectResutSaveModel {
    [SerializeField]
    private RankType _rankType;
    public RankType rankType {
        get {
            return _rankType;
        }
    }
    [SerializeField]
    private int _missCount;
    public int missCount {
        get {
            return _missCount;
        }
    }

    public TelephoneProjectResutSaveModel() { }

    public TelephoneProjectResutSaveModel(RankType setRankType, int setMissCount) {
        _rankType = setRankType;
        _missCount = setMissCount;
    }
}

public class SaveInspector : MonoBehaviour {
    private static SaveInspector _instance = null;

    [SerializeField]
    private string _saveKey = string.Empty;
    [SerializeField]
    private TelephoneProjectSaveModel _model = new TelephoneProjectSaveModel();
    public static TelephoneProjectSaveModel model {
        get {
            return _instance._model;
        }
    }

    /// <summary>
    /// A later duplicate destroys its object. SaveManager is initialized and loaded before Load
    /// because Load reads its stored string.
    /// </summary>
    private void Awake() {
        if (_instance != null) {
            Destroy(gameObject);
            return;
        }
        _instance = this;

        SaveManager.Initialize();
        SaveManager.LoadData();
        Load();
        DontDestroyOnLoad(this);
    }

    public static void Save() {
        // With no key, nothing is written and the in-memory model is unchanged.
        if (string.IsNullOrEmpty(_instance._saveKey)) {
            Debug.LogWarning("save key is empty");
            return;
        }

        var saveJson = JsonUtility.ToJson(_instance._model);
        SaveManager.SetString(_instance._saveKey, saveJson);
        SaveManager.Save();
    }

    public static void Load() {
        // With no key, the inspector-serialized model stays in use.
        if (string.IsNullOrEmpty(_instance._saveKey)) {
            Debug.LogWarning("save key is empty");
            return;
        }

        // A missing key yields the empty-string default.
        var loadJson = SaveManager.GetString(_instance._saveKey, string.Empty);
        _instance._model = JsonUtility.FromJson<TelephoneProjectSaveModel>(loadJson);

        // A null result is replaced with a default model, so model is non-null whenever Load gets
        // this far.
        if (_instance._model == null) {
            _instance._model = new TelephoneProjectSaveModel();
        }
    }

    /// <summary>
    /// Resets to defaults, including isFirstStartUp back to true, and writes at once. The next
    /// ProjectInitializer start therefore treats the launch as the first.
    /// </summary>
    public static void Clear() {
        _instance._model = new TelephoneProjectSaveModel();

        var saveJson = JsonUtility.ToJson(_instance._model);
        SaveManager.SetString(_instance._saveKey, saveJson);
        SaveManager.Save();
    }
}
