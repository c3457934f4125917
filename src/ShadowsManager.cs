/*
 * Spawns a shadow prefab for each renderer passed in, parented under the last manager to awaken.
 * With no manager, CreateShadow does nothing.
 */
using UnityEngine;

public partial class ShadowsManager : MonoBehaviour {
	public static ShadowsManager _instance;
	public ArShadow arShadowPrefab;


	void Awake() {
		_instance = this;
	}

	//
	// Static Interface
	//

	public static void CreateShadow(Renderer r, bool dynamic, float size) {
		if(_instance == null) {
			return;
		}

		var instance = Instantiate(_instance.arShadowPrefab);
		instance.ConnectRenderer(r, dynamic, size);
		// Passing true keeps the shadow's world pose when it is parented.
		instance.transform.SetParent(_instance.transform, true);
		instance.name = string.Format("AR Shadow ({0})", dynamic ? "dynamic" : "static");
	}
}
