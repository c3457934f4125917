using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Tells which surface is underfoot at a point: the navigation area there, mapped to a surface by
/// FootstepZone. Only present in maps; without one, footsteps keep their last surface.
/// </summary>
public partial class FootstepController : MonoBehaviour
{
	// How far from the point the navigation mesh is searched.
	public float sampleDistance = 1f;

	private static FootstepController _instance;

	public static FootstepController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Off the navigation mesh the map's default surface is used.
	/// </summary>
	public SurfaceType GetSurfaceType(Vector3 position)
	{
		NavMeshHit hit;
		if (NavMesh.SamplePosition(position, out hit, sampleDistance, NavMesh.AllAreas))
		{
			return FootstepZone.NavMaskToSurfaceType(hit.mask);
		}
		return FootstepZone.defaultSurface;
	}
}
