/*
 * Keeps a rotating minimap centred on the observed player and places a marker for each teammate.
 * Start builds parallel arrays of dots, pulse effects and skull images, one entry per teammate
 * dot, and SetTeammates then shows and colours them, so Start must run first. Each frame, Update
 * turns world positions into normalized arena coordinates and then into local offsets along the
 * origin→right and origin→forward marker axes. It moves the pivot to the observer and clamps
 * off-map teammates to the mask edge, then RotateMap turns the map to match the camera heading.
 * The zone methods write circle vectors into the registered material and mark the image for
 * re-rendering.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

// The minimap is a UI object: Update/RotateMap turn and move its own RectTransform.
[RequireComponent(typeof(RectTransform))]
public partial class MiniMap : MonoBehaviour
{
	/// <summary>
	/// Scratch value that Update and the zone methods share; it holds the normalized position of
	/// whichever player or zone was processed last.
	/// </summary>
	private UnityEngine.Vector2 rawPosition;
	/// <summary>
	/// Slot i shows teammates[i]. The dotPulses, dots and skulls arrays built in Start use the same
	/// indexing and have this array's length.
	/// </summary>
	public Transform[] teammateDots = new Transform[0];
	private dotPulse[] dotPulses;
	private System.Collections.Generic.List<NetworkedPlayer> teammates = new System.Collections.Generic.List<NetworkedPlayer>();
	private UnityEngine.Material minimapMaterial;
	private Image[] dots;
	/// <summary>
	/// Local offsets from origin to the right and forward markers, which span the map's two axes. A
	/// value of zero means not yet computed, so Update and the zone methods fill them in lazily.
	/// </summary>
	private UnityEngine.Vector3 rightVector;
	private UnityEngine.Vector3 forwardVector;
	private Image[] skulls;
	private UnityEngine.RectTransform rectTransform;
	private UnityEngine.Vector3 cameraForward;
	public UnityEngine.Transform gameCamera;
	/// <summary>
	/// Assigned in Awake, so the most recently awoken minimap is the one Instance() returns.
	/// </summary>
	public static MiniMap _instance;
	/// <summary>
	/// Makes sure that only the first RegisterMinimapMaterial call starts WaitThenInitialize; later
	/// calls just swap the material.
	/// </summary>
	private bool initialized;
	/// <summary>
	/// RotateMap compares against this and only sets a new rotation when the flattened camera
	/// heading has changed.
	/// </summary>
	private UnityEngine.Vector3 lastCameraForward;
	public Transform origin;
	public Transform right;
	public Transform forward;
	public Transform dot;
	/// <summary>
	/// These bound the textured area in the same local space as origin/right/forward, and
	/// UVCorrectedPosition converts between the two frames.
	/// </summary>
	public Transform uv_origin;
	public Transform uv_right;
	public Transform uv_forward;
	public RectTransform maskRect;
	public RectTransform mapRect;
	public Image minimapImage;
	public Text timerText;
	public Material globalMiniMapMaterial;
	public float referenceRadius;

	public static MiniMap Instance() {
		return _instance;
	}

	void Awake() {
		_instance = this;
		timerText.text = string.Empty;		// stop displaying the default time

		// The shared material starts with both zone overlays hidden and receives the radius that
		// the shader scales against.
		if (globalMiniMapMaterial != null) {
			globalMiniMapMaterial.SetInt("_ShowSafeZone", 0);
			globalMiniMapMaterial.SetInt("_ShowPlayZone", 0);
			globalMiniMapMaterial.SetFloat("_ReferenceRadius", referenceRadius);
		}
	}

	// Use this for initialization
	void Start () {
		// In the tutorial none of the per-dot arrays are built, so the dots stay as they were set
		// up in the scene.
		if (!MatchManager.isInTutorial) {
		// turn off all teammate dots
			foreach (Transform _t in teammateDots) {
				_t.gameObject.SetActive(false);
			}


	// set up arrays of teammate dots, teammate dot images, and teammate dot skulls
			dotPulses = new dotPulse[teammateDots.Length];
			dots = new Image[teammateDots.Length];
			skulls = new Image[teammateDots.Length];
			for (int d = 0; d < teammateDots.Length; d++) {
				// Each dot is expected to carry a dotPulse child and an Image of its own, with a
				// child Image tagged "Skull". GetComponentsInChildren also returns the dot's own
				// Image, and skulls[d] stays null when no tagged image exists.
				dotPulses[d] = teammateDots[d].GetComponentInChildren<dotPulse>();
				dotPulses[d].gameObject.SetActive(false);
				dots[d] = teammateDots[d].GetComponent<Image>();
				Image [] _dotImages = teammateDots[d].GetComponentsInChildren<Image>();
				foreach (Image i in _dotImages) {
					if (string.Equals(i.tag, "Skull")) {
						skulls[d] = i;
						break;
					}
				}
			}
		}
	}

	public void SetTeammates(List<NetworkedPlayer> teammates, Color[] teammateColors) {
		this.teammates = teammates;

		// Shows min(teammates.Count, teammateDots.Length) dots, so 5 teammates with 4 dots shows
		// 4. A teammate with no matching colour is drawn grey.
		for (int i = 0; i < teammates.Count && i < teammateDots.Length; i++) {
			teammateDots[i].gameObject.SetActive(true);

			dots[i].color = i < teammateColors.Length ? teammateColors[i] : Color.grey;
			dotPulses[i].GetComponent<Image>().color = dots[i].color;
		}

		// hide the default dot
		dot.gameObject.SetActive(false);
	}

	public void RegisterMinimapMaterial (Material m) {
		minimapMaterial = m;

		if (!initialized) {
			StartCoroutine(WaitThenInitialize());
			initialized = true;
		}
	}

	IEnumerator WaitThenInitialize() {
		// After the wait, the zone flags are cleared on whichever material is registered at that
		// moment.
		yield return Util.WaitForSeconds(1f, 0.1f);

		HidePlayZone();
		HideSafeZone();
	}

	// Update is called once per frame
	void Update () {
		if (null == rectTransform)
			rectTransform = GetComponent<RectTransform>();

		if (rightVector == Vector3.zero)
			rightVector = right.localPosition - origin.localPosition;
		if (forwardVector == Vector3.zero)
			forwardVector = forward.localPosition - origin.localPosition;

		// With teammates there are two passes. The first handles the observer's own entry and sets
		// the pivot; the second places every other teammate, clamped to the visible mask.
		if (teammates.Count > 0) {
			for (int i = 0; i < teammates.Count; i++) {
				if (teammates[i] == NetworkedPlayer.observerPlayer && i < teammateDots.Length) {

					if ((teammates[i] == null)				// networked player is gone
						|| teammates[i].isDead) {			// networked player is dead
						if (!skulls[i].enabled) {
							skulls[i].enabled = true;
							dots[i].enabled = false;
							dotPulses[i].gameObject.SetActive(false);
						}
					} else {
						if (dotPulses[i].gameObject.activeSelf) {
							dotPulses[i].gameObject.SetActive(false);
							dots[i].enabled = true;
						}
						    
						// Vector3.Lerp clamps t to 0..1, so x=0.5, y=0.25 places the dot at origin
						// + half of rightVector + a quarter of forwardVector. Coordinates outside
						// 0..1 land on the map edge.
						rawPosition = Arena.Current().WorldPositionToNormalizedPosition(teammates[i].transform.position);
						// The pivot setter keeps the anchored position, so the observer's spot on
						// the map stays fixed on screen and the rotation in RotateMap happens
						// around it.
						rectTransform.pivot = UVCorrectedPosition(rawPosition);
						teammateDots[i].localPosition = origin.localPosition
							+ Vector3.Lerp(Vector3.zero, rightVector, rawPosition.x)
							+ Vector3.Lerp(Vector3.zero, forwardVector, rawPosition.y);
						teammateDots[i].rotation = Quaternion.identity;
					}
				}
			}

			for (int i = 0; i < teammates.Count; i++) {
				if (teammates[i] != NetworkedPlayer.observerPlayer && i < teammateDots.Length) {
					if ((teammates[i] == null)				// networked player is gone
						|| teammates[i].isDead) {			// networked player is dead
						if (!skulls[i].enabled) {
							skulls[i].enabled = true;
							dots[i].enabled = false;
							dotPulses[i].gameObject.SetActive(false);
						}
					} else {
						rawPosition = Arena.Current().WorldPositionToNormalizedPosition(teammates[i].transform.position);
						Vector3 _localPosition_map = origin.localPosition
							+ Vector3.Lerp(Vector3.zero, rightVector, rawPosition.x)
							+ Vector3.Lerp(Vector3.zero, forwardVector, rawPosition.y);

						// Goes through world space to express the dot's map-local position in the
						// mask's local space, where it can be tested against the mask rect.
						Vector3 _localPosition_mask = maskRect.InverseTransformPoint(mapRect.TransformPoint(_localPosition_map));
						// When the point falls outside the visible mask it is clamped to the
						// nearest edge: with a mask x range of -100..100, x=150 becomes 100. The
						// point is then converted back to map space, and the plain dot is swapped
						// for the pulse to flag an off-screen teammate.
						if (!maskRect.rect.Contains(_localPosition_mask)) {
							_localPosition_mask = new Vector3(
								Mathf.Clamp(_localPosition_mask.x, maskRect.rect.xMin, maskRect.rect.xMax),
								Mathf.Clamp(_localPosition_mask.y, maskRect.rect.yMin, maskRect.rect.yMax),
								_localPosition_mask.z);

							_localPosition_map = mapRect.InverseTransformPoint(maskRect.TransformPoint(_localPosition_mask));

// start pulsing

							if (!dotPulses[i].gameObject.activeSelf) {
								dotPulses[i].gameObject.SetActive(true);
								dots[i].enabled = false;
							}
						} else {
// stop pulsing
							if (dotPulses[i].gameObject.activeSelf) {
								dotPulses[i].gameObject.SetActive(false);
								dots[i].enabled = true;
							}
						}

						teammateDots[i].localPosition = _localPosition_map;
						// A world rotation of identity cancels the map's own rotation, so markers
						// stay upright.
						teammateDots[i].rotation = Quaternion.identity;
					}
				}
			}

		} else if (NetworkedPlayer.observerTransform != null) {
			// With no teammate list, the single default dot follows the observer transform and
			// sets the pivot instead.
			rawPosition = Arena.Current().WorldPositionToNormalizedPosition(NetworkedPlayer.observerTransform.transform.position);
			rectTransform.pivot = UVCorrectedPosition(rawPosition);

			dot.localPosition = origin.localPosition
				+ Vector3.Lerp(Vector3.zero, rightVector, rawPosition.x)
				+ Vector3.Lerp(Vector3.zero, forwardVector, rawPosition.y);
			dot.rotation = Quaternion.identity;
		}

		RotateMap();
	}

	// convert UV's to positions on the minimap
	Vector3 UVCorrectedPosition (Vector2 position) {
		Vector3 _uvOrigin = uv_origin.localPosition;
		// Lerp first turns the normalized position into a local coordinate between the origin and
		// right/forward markers, and InverseLerp then re-expresses it inside the uv marker range,
		// clamped to 0..1. For example, origin.x 0, right.x 200, uv_origin.x 20, uv_right.x 180
		// and position.x 0.5 give 100, which maps to (100-20)/160 = 0.5.
		return (new Vector2(Mathf.InverseLerp(_uvOrigin.x, uv_right.localPosition.x, 
				Mathf.Lerp(origin.localPosition.x, right.localPosition.x, position.x)),
			Mathf.InverseLerp(uv_origin.localPosition.y, uv_forward.localPosition.y, 
				Mathf.Lerp(origin.localPosition.y, forward.localPosition.y, position.y))));
	}

	void RotateMap() {
		if (null == gameCamera) {
			gameCamera = GameCamera.Instance().transform;
		}

		if (null != gameCamera) {
			cameraForward = gameCamera.transform.forward;
			// Dropping the vertical component means that only yaw affects the map, and camera
			// pitch alone never re-rotates it.
			cameraForward.y = 0;

			if (cameraForward != lastCameraForward) {
				// The signed angle between world forward and the flattened camera heading about
				// the up axis becomes the map's z rotation.
				rectTransform.localRotation = Quaternion.Euler(0, 0,
					Util.AngleSigned(Vector3.forward, cameraForward, Vector3.up));

				lastCameraForward = cameraForward;
			}
		}
	}

	public void ShowSafeZone() {
		if (null != minimapMaterial) {
			minimapMaterial.SetInt("_ShowSafeZone", 1);
		}

		// Marks the Image's material as dirty so the shader flag change shows up in the next
		// render.
		minimapImage.SetMaterialDirty();
	}

	public void HideSafeZone() {
		if (null != minimapMaterial) {
			minimapMaterial.SetInt("_ShowSafeZone", 0);
		}

		minimapImage.SetMaterialDirty();
	}
		
	public void HidePlayZone() {
		if (null != minimapMaterial) {
			minimapMaterial.SetInt("_ShowPlayZone", 0);
		}

		minimapImage.SetMaterialDirty();
	}		

	public void UpdateSafeZone(Vector3 position, float radius) {
		if (rightVector == Vector3.zero)
			rightVector = right.localPosition - origin.localPosition;
		if (forwardVector == Vector3.zero)
			forwardVector = forward.localPosition - origin.localPosition;
		
		// The shader vector swaps the axes and flips x, so a corrected position of (0.2, 0.7) is
		// sent as (0.7, 0.8, radius, 0).
		rawPosition = UVCorrectedPosition(Arena.Current().WorldPositionToNormalizedPosition(position));
		if (null != minimapMaterial) {
			minimapMaterial.SetVector("_SafeZone",
				new Vector4(
					rawPosition.y,
					1 - rawPosition.x,
					radius,
					0));
		}

		minimapImage.SetMaterialDirty();
	}

	public void UpdatePlayWall(Vector3 position, float radius) {
		if (rightVector == Vector3.zero)
			rightVector = right.localPosition - origin.localPosition;
		if (forwardVector == Vector3.zero)
			forwardVector = forward.localPosition - origin.localPosition;

		rawPosition = UVCorrectedPosition(Arena.Current().WorldPositionToNormalizedPosition(position));
		if (null != minimapMaterial) {
			// Unlike UpdateSafeZone, this also switches the overlay on; the safe zone needs a
			// separate ShowSafeZone call.
			minimapMaterial.SetInt("_ShowPlayZone", 1);
			minimapMaterial.SetVector("_PlayZone",
				new Vector4(
					rawPosition.y,
					1 - rawPosition.x,
					radius,
					0));
		}

		minimapImage.SetMaterialDirty();
	}

	/// <summary>
	/// Shows the time.
	/// </summary>
	public void ShowTime() {
		timerText.enabled = true;
	}

	/// <summary>
	/// Hides the time.
	/// </summary>
	public void HideTime() {
		timerText.enabled = false;
	}

	/// <summary>
	/// Updates the time.
	/// </summary>
	/// <param name="minutes">Minutes.</param>
	/// <param name="seconds">Seconds.</param>
	public void UpdateTime(int minutes, int seconds) {
		// Seconds are zero-padded and minutes are not, so 3 minutes 5 seconds shows "3:05".
		timerText.text = string.Format("{0}:{1}", minutes.ToString(), seconds.ToString("D2"));
	}
}
