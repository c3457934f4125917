/*
 * After this camera renders, asks the high-score snapshot to process its snapshot.
 */
using UnityEngine;

public partial class SnapshotCamera : MonoBehaviour
{
	public HighScoreSnapshot highScoreSnapshot;
	private void OnPostRender()
	{
		this.highScoreSnapshot.ProcessSnapshot();
	}
}
