using UnityEngine;

/// <summary>
/// Starts the tag script ScenarioHierarchy.nextScenario in the scene's TyranoExecuter.
/// </summary>
public class TutorialInitialize : MonoBehaviour
{
    [SerializeField]
    private TyranoExecuter _tyranoExecuter = null;

    async void Start()
    {
        string nextScenario = await ScenarioHierarchy.LoadNextScenario();
        if (nextScenario == null)
        {
            Debug.LogError($"ScenarioHierarchy.nextScenario<{ScenarioHierarchy.nextScenario}> is undefined");
            return;
        }
        _tyranoExecuter.ExecuteScenario(nextScenario);
    }
}
