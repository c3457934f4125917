using UnityEngine;

/// <summary>
/// The missile launch effect; PrefabFactory holds its prefab.
/// </summary>
public partial class MissileFire : MonoBehaviour {
}
