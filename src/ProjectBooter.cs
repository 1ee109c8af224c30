/*
 * Loads every addressable asset labelled "FirstLoad", then the first scene by its asset path.
 * SteamManager.Initialized is evaluated and its result discarded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx.Async;
using UnityEngine.AddressableAssets;

public class ProjectBooter : MonoBehaviour {
    [SerializeField]
    private string _firstSceneName = "";

    private void Start() {
        _BootAsync().Forget();

        _ = SteamManager.Initialized;
    }

    private async UniTask _BootAsync() {
        var asyncOperationHandle = Addressables.LoadAssetsAsync<UnityEngine.Object>("FirstLoad",null);
        await asyncOperationHandle.Task;
         // For example, a _firstSceneName of Title resolves to Assets/Game/Scenes/Title.unity.
         await Addressables.LoadSceneAsync("Assets/Game/Scenes/"+_firstSceneName+".unity");
    }
}
