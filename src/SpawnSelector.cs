/*
 * Runs the map used to pick a spawn point. A click is turned into 0-to-1 coordinates between the
 * origin, right and top transforms, sent to the arena to find a walkable spawn, and shown by the
 * main marker, which glides to that spot. SetMarker and HideMarker place or hide other players'
 * markers from world positions. A random spawn is set once the local player exists, and a banner
 * ad shows on start and hides on disable.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public partial class SpawnSelector : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	/// <summary>
	/// Last world position per marker, used to replay the Tap animation only when a marker moves.
	/// </summary>
	private UnityEngine.Vector3[] markerPositions;
	private UnityEngine.Vector3 markerTarget;
	public static SpawnSelector _instance;
	public SpawnMarker[] markers = new SpawnMarker[0];
	public Transform marker;
	public Transform origin;
	public Transform right;
	public Transform top;
	public UnityEngine.UI.Text myName;

	public static SpawnSelector Instance
	{
		get
		{
			return SpawnSelector._instance;
		}
	}

	private void Awake()
	{
		SpawnSelector._instance = this;
	}

	private void Start()
	{
		if (!MatchManager.isInTutorial)
		{
			this.markerPositions = new Vector3[this.markers.Length];
			for (int i = 0; i < this.markerPositions.Length; i++)
			{
				// Starts at a point far above the arena, so the first SetMarker for each index
				// counts as a move.
				this.markerPositions[i] = Vector3.up * 1000f;
			}
		}
		base.StartCoroutine(this.SetSpawnWhenMyPlayerExists());
		AdController.Instance().ShowBannerAd();
		this.myName.text = PlayerPrefs.GetString("playerName", string.Empty);
	}

	private IEnumerator SetSpawnWhenMyPlayerExists()
	{
		// Checks each frame until the local networked player exists, then picks a uniformly random
		// spawn on the map.
		while (NetworkedPlayer.myPlayer == null)
		{
			yield return null;
		}
		this.SetSpawn(new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)));
		yield break;
	}

	private void OnDisable()
	{
		AdController.Instance().HideBannerAd();
	}

	public void SetMainMarkerColor(Color color, string playerName)
	{
		this.marker.GetComponent<SpawnMarker>().Colorize(color, playerName);
	}

	public void HideMarker(int index)
	{
		// An index past the end of the marker array is ignored.
		if (index >= this.markers.Length)
		{
			return;
		}
		if (this.markers[index].gameObject.activeSelf)
		{
			this.markers[index].gameObject.SetActive(false);
		}
	}

	public void SetMarker(int index, Vector3 worldPosition, Color color, string playerName)
	{
		if (index >= this.markers.Length)
		{
			return;
		}
		// The world position is mapped to 0-to-1 map coordinates and placed by lerping along the
		// origin-to-right and origin-to-top offsets. For example, x 0.5 and y 0 put the marker
		// halfway from origin toward right.
		Vector3 normalizedPos = Arena.Current().WorldPositionToNormalizedPosition(worldPosition);
		this.markers[index].Colorize(color, playerName);
		this.markers[index].GetComponent<RectTransform>().localPosition = this.origin.localPosition + Vector3.Lerp(Vector3.zero, this.right.localPosition - this.origin.localPosition, normalizedPos.x) + Vector3.Lerp(Vector3.zero, this.top.localPosition - this.origin.localPosition, normalizedPos.y);
		// Tap plays only when the position differs from the one last stored for this index.
		if (this.markerPositions[index] != worldPosition)
		{
			this.markers[index].GetComponent<Animator>().SetTrigger("Tap");
		}
		this.markerPositions[index] = worldPosition;
		if (!this.markers[index].gameObject.activeSelf)
		{
			this.markers[index].gameObject.SetActive(true);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// pressPosition is where the press began, not where it was released.
		Vector2 normalizedPosition = this.NormalizedPosition(eventData.pressPosition);
		this.SetSpawn(normalizedPosition);
		this.marker.GetComponent<Animator>().SetTrigger("Tap");
		SoundManager.PlaySound2D(GameSound.Gameplay_Player_Spawn, 1f);
	}

	private void SetSpawn(Vector2 normalizedPosition)
	{
		Vector2 walkableNormalizedPos;
		// The spawn goes to the nearest walkable point; walkableNormalizedPos gets its normalized
		// place, which the marker then glides to.
		NetworkedPlayer.SetMySpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(normalizedPosition, out walkableNormalizedPos, E_NAV_GROUP.SMALL));
		this.markerTarget = this.origin.localPosition + Vector3.Lerp(Vector3.zero, this.right.localPosition - this.origin.localPosition, walkableNormalizedPos.x) + Vector3.Lerp(Vector3.zero, this.top.localPosition - this.origin.localPosition, walkableNormalizedPos.y);
		// The marker jumps to the clicked spot; Update then eases it toward the walkable spot held
		// in markerTarget.
		this.marker.localPosition = this.origin.localPosition + Vector3.Lerp(Vector3.zero, this.right.localPosition - this.origin.localPosition, normalizedPosition.x) + Vector3.Lerp(Vector3.zero, this.top.localPosition - this.origin.localPosition, normalizedPosition.y);
		if (!this.marker.gameObject.activeSelf)
		{
			this.marker.gameObject.SetActive(true);
		}
	}

	private Vector2 NormalizedPosition(Vector2 screenPoint)
	{
		Vector2 originPos = new Vector2(this.origin.position.x, this.origin.position.y);
		Vector2 topPos = new Vector2(this.top.position.x, this.top.position.y);
		Vector2 rightPos = new Vector2(this.right.position.x, this.right.position.y);
		// Each axis is the length of the point's projection onto that axis divided by the axis
		// length, so a point at right gives 1 on x. Because it is a length, the value is never
		// negative.
		return new Vector2(Vector3.Project(screenPoint - originPos, rightPos - originPos).magnitude / Vector3.Distance(originPos, rightPos), Vector3.Project(screenPoint - originPos, topPos - originPos).magnitude / Vector3.Distance(originPos, topPos));
	}

	private void Update()
	{
		if (this.marker.localPosition != this.markerTarget)
		{
			// Each frame covers 10*deltaTime of the remaining gap, about a sixth at 60 fps, so the
			// marker slows as it nears.
			this.marker.localPosition = Vector3.Lerp(this.marker.localPosition, this.markerTarget, 10f * Time.deltaTime);
		}
	}
}
