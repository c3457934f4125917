/*
 * Clones this entry under the same parent as a scoreboard row. The copy gets this entry's position
 * and scale, plus the row's player and AI view id.
 */
using GameSparks.Core;
using UnityEngine;

public partial class MatchInfoEntry : MonoBehaviour
{
	public PhotonPlayer player;
	public int aiPhotonViewId;

	public MatchInfoEntry MakeCopy(ScoreboardEntry se)
	{
		// Instantiate copies this object's state, so the copy is switched on explicitly below.
		MatchInfoEntry copy = Instantiate (gameObject).GetComponent<MatchInfoEntry> ();

		copy.transform.SetParent (transform.parent);

		copy.transform.localPosition = transform.localPosition;
		copy.transform.localScale = transform.localScale;

		copy.gameObject.SetActive(true);

		copy.player = se.player;
		copy.aiPhotonViewId = se.aiPhotonViewId;

		copy.RefreshVisuals ();

		return copy;
	}

	public void RefreshVisuals()
	{
	}

	/// <summary>
	/// Walks the hierarchy depth-first and sets the layer on every descendant.
	/// </summary>
	private void SetLayerRecursively(GameObject obj, int newLayer)
	{
		if (null == obj)
		{
			return;
		}

		obj.layer = newLayer;

		foreach (Transform child in obj.transform)
		{
			if (null == child)
			{
				continue;
			}

			SetLayerRecursively(child.gameObject, newLayer);
		}
	}
}
