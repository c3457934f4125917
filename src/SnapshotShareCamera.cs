using UnityEngine;

public partial class SnapshotShareCamera : MonoBehaviour
{
	/// <summary>
	/// Same read-back, but for the share snapshot.
	/// </summary>
	private void OnPostRender()
	{
		this.shareSnapshot.ProcessSnapshot();
	}
}
