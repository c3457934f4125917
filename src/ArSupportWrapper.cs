using UnityEngine;

public partial class ArSupportWrapper : MonoBehaviour {
	public static ArSupportWrapper _instance;
	private bool didCacheSupportResult;
	private bool cachedSupportResult;
	public GameObject arCoreManager;


	// Ensure that the object is not destroyed so its components will run.
	// Also, note the singleton setup, allowing access to this component from
	// other objects without scene references.
	void Awake() {
		DontDestroyOnLoad(gameObject);
		_instance = this;
	}

	void Start() {
	}

	public static ArSupportWrapper Instance() {
		return _instance;
	}

	// The result is cached after it is determined.
	public bool ArIsSupported() {
		// The first result is kept for the rest of the session.
		if(didCacheSupportResult) {
			return cachedSupportResult;
		}

		// Always reports false as written.
		didCacheSupportResult = true;
		cachedSupportResult = false;

		return false;
	}

	public void StartSession(bool start) {
		arCoreManager.SetActive(start);
	}

	public void StartSurfaceDetection() {
	}

	public void StopSurfaceDetection() {
	}
}
