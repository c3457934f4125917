/*
 * After this camera renders, asks the share snapshot to process its snapshot.
 */
using UnityEngine;

public partial class SnapshotShareCamera : MonoBehaviour
{
	public ShareSnapshot shareSnapshot;
	private void OnPostRender()
	{
		this.shareSnapshot.ProcessSnapshot();
	}
}
