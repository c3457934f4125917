using UnityEngine;

/// <summary>
/// The cracked-camera screen effect; PrefabFactory holds its prefab.
/// </summary>
public partial class CamCrack : MonoBehaviour {
}
