using UnityEngine;

/// <summary>
/// One piece of a clothing or weapon model. Rigging shows only the pieces whose male flag matches
/// the wearer's body; type says which kind of clothing the piece belongs to.
/// </summary>
public partial class ClothingPart : MonoBehaviour {
	public bool male = true;
	public Clothing.Type type = Clothing.Type.SHIRT;
}
