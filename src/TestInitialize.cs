/*
 * On Start, awaits the next scenario from ScenarioHierarchy and starts it on the assigned
 * AdvExecuter without awaiting it; a null result is logged and nothing runs.
 */
using UniRx.Async;
using UnityEngine;

public class TestInitialize : MonoBehaviour
{
    [SerializeField]
    private AdvExecuter _advExecuter = null;

    void Awake()
    {
        if (_advExecuter == null)
        {
            Debug.LogError("_advExecuter is not found");
        }
    }

    async void Start()
    {
        string nextScenario = await ScenarioHierarchy.LoadNextScenario();

        if (nextScenario == null)
        {
            Debug.LogError($"ScenarioHierarchy.nextScenario<{ScenarioHierarchy.nextScenario}> is undefined");
            return;
        }

        _advExecuter.ExecuteScenario(nextScenario).Forget();
    }
}
