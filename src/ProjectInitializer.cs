/*
 * Drives the splash stage. Start launches the boot sequence without awaiting it, then settles the
 * language and shows the warning text for it. On the first launch the language can come from
 * Steam's UI language and is saved. Later launches restore it from the save. The boot sequence
 * loads assets labelled "default" and holds the splash for a minimum time. It then fades out,
 * removes the splash and hands the first scene to SceneTransitioner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;
using UnityEngine.AddressableAssets;
using Sigh;
using System.Linq;

public class ProjectInitializer : MonoBehaviour {
    [SerializeField]
    private GameObject _splashParent = null;

    [SerializeField]
    private float _transitionMinSecond;

    [SerializeField]
    private SceneType _firstScene;

    [TextArea] [SerializeField]
    private List<string> _warningLangageList = new List<string>();
    [SerializeField]
    private Text _warningText;
    private float _timeCounter = 0;

    private void Start() {
        if(!_warningText) {
            Debug.LogError("_warningText is not found");
        }

        // The list is indexed by the language's enum value below, so it needs at least one entry
        // per LanguageType.
        if(_warningLangageList.Count < System.Enum.GetValues(typeof(LanguageType)).Length) {
            Debug.LogError("_warningLangageList range is lower langage count");
        }

        _BootAsync().Forget();
        if(SteamManager.Initialized) {
            // This must run before the block below, because it reads isFirstStartUp, which that
            // block clears.
            _InitializeFromSteamWork();
        }

        // On later launches the saved language wins. On the first launch the current language is
        // saved and the flag is cleared, so the Steam mapping applies only once.
        if(!SaveInspector.model.isFirstStartUp) {
            ScenarioHierarchy.langageType = SaveInspector.model.language;
        } else {
            SaveInspector.model.language = ScenarioHierarchy.langageType;
            SaveInspector.model.isFirstStartUp = false;
            SaveInspector.Save();
        }

        _warningText.text = _warningLangageList[(int)ScenarioHierarchy.langageType];
    }

    private void _InitializeFromSteamWork() {
        var appId = Steamworks.SteamUtils.GetAppID();
        Debug.Log("SteamAppID: " + appId.m_AppId.ToString());
        Debug.Log("userViewName: " + Steamworks.SteamFriends.GetPersonaName());

        if(SaveInspector.model.isFirstStartUp) {
            var steamUiLangage = Steamworks.SteamUtils.GetSteamUILanguage();
            Debug.Log("steamUILangage : " + steamUiLangage);

            var currentGameLangage = Steamworks.SteamApps.GetCurrentGameLanguage();
            Debug.Log("gameLangage: " + currentGameLangage);

            // Both Chinese variants map to SimplifiedChinese, and any unlisted language falls back
            // to English. GetCurrentGameLanguage is only logged.
            switch(steamUiLangage) {
                case "english":
                default:
                ScenarioHierarchy.langageType = LanguageType.English;
                break;

                case "schinese":
                case "tchinese":
                ScenarioHierarchy.langageType = LanguageType.SimplifiedChinese;
                break;

                case "japanese":
                ScenarioHierarchy.langageType = LanguageType.Japanese;
                break;
            }
        }
    }

    private async UniTask _BootAsync() {
        // The start time includes asset loading. With _transitionMinSecond at 3, a 1-second load
        // waits about 2 more seconds, while a 4-second load moves on at once.
        _timeCounter = Time.time;

        var loadAssets = Addressables.LoadAssetsAsync<UnityEngine.Object>("default", null);
        await loadAssets.Task;

        // Checked each frame, continuing on the first frame where the condition holds.
        await UniTask.WaitUntil(
            ()=> {
                return Time.time - _timeCounter >= _transitionMinSecond;
        });

        await FaderCanvas.FadeOut();

        if(_splashParent) {
            Destroy(_splashParent);
        }

        // The 500 ms pause runs while the screen is faded out and the splash is gone.
        await UniTask.Delay(500);

        await SceneTransitioner.__Initialize(_firstScene.ToString());
    }
}
