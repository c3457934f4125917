/// <summary>
/// Rejects every canvas raycast point, so this object's graphic never catches pointer events.
/// </summary>
public class GraphicIgnoreRaycast : global::UnityEngine.MonoBehaviour, global::UnityEngine.ICanvasRaycastFilter
{
	public bool IsRaycastLocationValid(global::UnityEngine.Vector2 screenPoint, global::UnityEngine.Camera eventCamera)
	{
		return false;
	}
}
