using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Points at teammates who are off screen: one marker per teammate, in the teammate's colour, held
/// at the edge of the screen in the teammate's direction. Markers hide while the teammate is on
/// screen, dead or gone, and never show for the local player.
/// </summary>
public partial class EdgeMarkerController : Singleton<EdgeMarkerController>
{
	// The marker copied for each teammate; it stays hidden itself.
	public Image markerPrototype;
	// Distance of a marker from the screen edge, as a fraction of the screen.
	public float edgeMargin = 0.05f;

	private class Marker
	{
		public NetworkedPlayer player;
		public Image image;
	}

	private List<Marker> markers = new List<Marker>();

	protected override void Awake()
	{
		base.Awake();
		if (markerPrototype != null)
		{
			markerPrototype.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Assigns the teammate to marker slot index, replacing whoever held it.
	/// </summary>
	public void SetUp(NetworkedPlayer player, int index, Color color)
	{
		if (index < 0)
		{
			return;
		}
		while (markers.Count <= index)
		{
			markers.Add(new Marker());
		}

		Marker marker = markers[index];
		marker.player = player;
		if (marker.image == null && markerPrototype != null)
		{
			marker.image = Instantiate(markerPrototype, markerPrototype.transform.parent);
			marker.image.name = string.Format("EdgeMarker ({0})", index);
		}
		if (marker.image != null)
		{
			marker.image.color = color;
			marker.image.gameObject.SetActive(false);
		}
	}

	void LateUpdate()
	{
		Camera cam = Camera.main;
		foreach (Marker marker in markers)
		{
			if (marker.image == null)
			{
				continue;
			}

			bool show = false;
			Vector2 anchor = Vector2.zero;
			if (cam != null && marker.player != null && marker.player != NetworkedPlayer.myPlayer && !marker.player.isDead)
			{
				Vector3 viewport = cam.WorldToViewportPoint(marker.player.transform.position);
				// Behind the camera the projection is mirrored.
				if (viewport.z < 0f)
				{
					viewport.x = 1f - viewport.x;
					viewport.y = 1f - viewport.y;
				}
				bool onScreen = viewport.z >= 0f && viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
				if (!onScreen)
				{
					show = true;
					anchor = new Vector2(Mathf.Clamp(viewport.x, edgeMargin, 1f - edgeMargin), Mathf.Clamp(viewport.y, edgeMargin, 1f - edgeMargin));
				}
			}

			if (marker.image.gameObject.activeSelf != show)
			{
				marker.image.gameObject.SetActive(show);
			}
			RectTransform rect = marker.image.GetComponent<RectTransform>();
			if (show && rect != null)
			{
				rect.anchorMin = anchor;
				rect.anchorMax = anchor;
				rect.anchoredPosition = Vector2.zero;
			}
		}
	}
}
