using UnityEngine;

/// <summary>
/// Marks the point attacks come from. When a body holds several, the one with the highest
/// priority is used.
/// </summary>
public partial class AttackTransform : MonoBehaviour {
	public int priority = 0;
}
