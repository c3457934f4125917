/*
 * Keeps static flags recording whether a capture, and a good capture, have been made. It also
 * copies a render texture into a texture held by the single persistent instance. Awake registers
 * that instance and clears the flags, and SaveCapture does nothing until it has run.
 */
using UnityEngine;

public partial class CaptureManager : MonoBehaviour {
	private static CaptureManager cm;
	private static bool hasCapture;
	private static bool hasGoodCapture;
	private Texture2D lastCapture;


	void Awake() {
		DontDestroyOnLoad(gameObject);
		cm = this;
		Reset();
	}

	public static void Reset() {
		hasCapture = hasGoodCapture = false;
	}

	public static void Captured() {
		hasCapture = true;
	}

	public static void CapturedGood() {
		hasCapture = hasGoodCapture = true;
	}

	public static bool HasCapture() {
		return hasCapture;
	}

	public static bool HasGoodCapture() {
		return hasGoodCapture;
	}

	public static void SaveCapture(RenderTexture target) {
		if(cm == null || target == null) {
			return;
		}

		// This destroys the last capture.
		if(cm.lastCapture != null) {
			Destroy(cm.lastCapture);
		}
		cm.lastCapture = new Texture2D(target.width, target.height, TextureFormat.RGB24, true);
		Rect readArea = new Rect(0f, 0f, target.width, target.height);
		// ReadPixels reads from the active render texture, so target is made active for the read
		// and cleared afterward.
		RenderTexture.active = target;
		cm.lastCapture.ReadPixels(readArea, 0, 0, true);
		cm.lastCapture.Apply();
		RenderTexture.active = null;
	}
}
