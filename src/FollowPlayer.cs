using UnityEngine;

/// <summary>
/// The camera target: follows the player the camera watches (the local player, or the teammate
/// being spectated), easing toward the player's position every frame.
/// </summary>
public partial class FollowPlayer : MonoBehaviour
{
	public Vector3 offset = Vector3.zero;
	// How quickly the target closes the gap; about this fraction of it per second.
	public float followSharpness = 10f;

	private NetworkedPlayer player;
	private static FollowPlayer _instance;

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// The target in the scene, or null when the scene has none.
	/// </summary>
	public static FollowPlayer Instance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType<FollowPlayer>();
		}
		return _instance;
	}

	/// <summary>
	/// Snaps to the new player so the camera does not sweep across the map.
	/// </summary>
	public void SetPlayer(NetworkedPlayer player)
	{
		this.player = player;
		if (player != null)
		{
			transform.position = player.transform.position + offset;
		}
	}

	void LateUpdate()
	{
		if (player == null)
		{
			return;
		}
		transform.position = Vector3.Lerp(transform.position, player.transform.position + offset, followSharpness * Time.deltaTime);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
