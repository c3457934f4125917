/*
 * Gives all mesh renderers under this part one material. Colorize builds a tinted material from
 * the first renderer's instance through PrefabFactory and hands it to the rest; ShareMaterial
 * applies a material the caller supplies.
 */
using System;
using UnityEngine;

public class SkinPart : MonoBehaviour
{
	public Material Colorize(Color color)
	{
		Material material = null;
		MeshRenderer[] renderers = base.GetComponentsInChildren<MeshRenderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			if (material != null)
			{
				// Reading .material creates a per-renderer instance, so that instance is destroyed
				// before the shared material takes its place.
				UnityEngine.Object.Destroy(renderers[i].material);
				renderers[i].sharedMaterial = material;
			}
			else
			{
				material = PrefabFactory.Instance.SkinMaterial(color, renderers[i].material);
				UnityEngine.Object.Destroy(renderers[i].material);
				renderers[i].sharedMaterial = material;
			}
		}
		// Null when the part has no mesh renderers.
		return material;
	}

	public void ShareMaterial(Material sharedMaterial)
	{
		MeshRenderer[] renderers = base.GetComponentsInChildren<MeshRenderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			UnityEngine.Object.Destroy(renderers[i].material);
			renderers[i].sharedMaterial = sharedMaterial;
		}
	}

	private void OnDestroy()
	{
	}
}
