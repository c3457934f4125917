public partial class GunAttachment : global::UnityEngine.MonoBehaviour {
	/// <summary>
	/// Returns the serialized id unchanged.
	/// </summary>
	public string Id() {
		return id;
	}
}
