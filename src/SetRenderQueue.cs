/*
 * On awake, sets the render queue of each material on this renderer to queue. Renderer.materials
 * returns per-renderer instances, so shared material assets stay unchanged.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public partial class SetRenderQueue : MonoBehaviour
{
	public int queue;

	protected void Awake()
	{
		Material[] materials = base.GetComponent<Renderer>().materials;
		for (int i = 0; i < materials.Length; i++)
		{
			materials[i].renderQueue = this.queue;
		}
	}
}
