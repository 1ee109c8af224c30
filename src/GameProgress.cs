/*
 * Keeps a single static instance that survives scene loads; a second one logs an error and takes
 * its place.
 */
using UnityEngine;

public class GameProgress : MonoBehaviour {
    private static GameProgress _instance = null;

    private void Awake() {
        if (_instance) {
            Debug.LogError("instance is already instantiate");
        }

        _instance = this;

        DontDestroyOnLoad(this);
    }

    private void Update() {
    }
}
