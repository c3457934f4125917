using UnityEngine;

public class BraTech : MonoBehaviour {
	/// <summary>
	/// Only the first renderer gets a new material instance; the others share it so all tint alike.
	/// </summary>
	public Material Colorize(Color color) {
		Material materialToUse = null;
		// The child renderer shares the same material in the prefab, no need to create another instance!
		foreach(MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>(true)) {
			if(materialToUse != null) {
				renderer.sharedMaterial = materialToUse;
			} else {
				renderer.material.color = color;
				materialToUse = renderer.material;
			}
		}

		return materialToUse;
	}

	/// <summary>
	/// Accessing material per renderer creates instances, so they are destroyed here with this
	/// object.
	/// </summary>
	void OnDestroy() {
		foreach(MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>(true)) {
			Destroy(renderer.material);
		}
	}
}
