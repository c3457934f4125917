public partial class GunAttachment : global::UnityEngine.MonoBehaviour {
	public GunAttachment.Type type;
	public string id;

	/// <summary>
	/// Returns the serialized id unchanged.
	/// </summary>
	public string Id() {
		return id;
	}

	/// <summary>
	/// The kind of attachment.
	/// </summary>
	public enum Type {
		MAGAZINE
	}
}
