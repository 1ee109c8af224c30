/*
 * When its scene starts, loads the scenario named by ScenarioHierarchy.nextScenario, starts
 * AdvExecuter on that text without awaiting it, then destroys its own object. Awake also switches
 * off automatic focus for UI selection.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UniRx.Async;
using System.Threading;

public class ScenarioSceneInitlizer : MonoBehaviour {
    [SerializeField]
    private AdvExecuter _advExecuter = null;

    private EventSystem _eventSystem = null;

    private void Awake () {
        if (_advExecuter == null) {
            Debug.LogError ("_advExecuter is not found");
        }

        _eventSystem = FindObjectOfType<EventSystem>();
        SetSelectorAutoFocus(false);
    }

    private void Start() {
        _SceneInitializeAsync().Forget();
    }

    public void SetSelectorAutoFocus(bool flag) {
        UISelectManager.isAutoFocus = flag;
    }

    private async UniTask _SceneInitializeAsync(CancellationToken token = default) {
        var nextScenario = await ScenarioHierarchy.LoadNextScenario(token);

        // Null means the scenario file was missing. The object then stays alive and no scenario
        // runs.
        if(nextScenario == null) {
            Debug.LogError("ScenarioHierarchy.nextScenario<"+ScenarioHierarchy.nextScenario+"> is undefined");
            return;
        }
        
        _advExecuter.ExecuteScenario(nextScenario).Forget();
        // This is destroyed right after AdvExecuter is started, so it must not own anything that
        // run needs.
        Destroy(this.gameObject);
    }
}
