/*
 * Lazily supplies a single CoroutineManager: the getter reuses the cached one, else finds one in
 * the scene, else builds a new GameObject for it, and Awake keeps it across scene loads.
 */
using UnityEngine;

public partial class CoroutineManager : MonoBehaviour {
    public static CoroutineManager _instance;


    public static CoroutineManager instance {
        get {
            // Unity's object truth test also treats a destroyed component as missing, so a stale
            // reference is replaced.
            if(!_instance) {
                _instance = FindObjectOfType(typeof(CoroutineManager)) as CoroutineManager;
            }
            if(!_instance) {
                GameObject manager = new GameObject("CoroutineManager");
                _instance = manager.AddComponent<CoroutineManager>();
            }
            return _instance;
        }
    }

    void Awake() {
        DontDestroyOnLoad(this.gameObject);
    }

    void onApplicationQuit() {
        _instance = null;
    }
}
