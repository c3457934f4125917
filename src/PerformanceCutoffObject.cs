/*
 * Switches a group between low- and high-quality child objects. Awake sorts the direct children by
 * whether their name contains "_low" and starts with the low set shown. UpdateQualityLevel runs
 * every frame and swaps the sets whenever the static flag shared by all instances differs from the
 * state this instance last applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A class to control the graphical quality levels of a grouping of objects depnding on the device's graphical power
/// </summary>
public class PerformanceCutoffObject : MonoBehaviour
{
	/// <summary>
	/// Static, so setting it once changes every instance on its next UpdateQualityLevel.
	/// </summary>
	public static bool useLowQualityObjects = true;

	bool usingLowQualityObjects;

	public HashSet<GameObject> parts_low = new HashSet<GameObject>();
	public HashSet<GameObject> parts_high = new HashSet<GameObject>();

	void Awake()
	{
		foreach (Transform t in transform)
		{
			if (t == transform)
			{
				continue;
			}

			if (t.name.Contains("_low"))
			{
				parts_low.Add(t.gameObject);
			}
			else
			{
				parts_high.Add(t.gameObject);
			}
		}

		foreach (GameObject go in parts_low)
		{
			go.SetActive(true);
		}

		foreach (GameObject go in parts_high)
		{
			go.SetActive(false);
		}

		usingLowQualityObjects = true;
	}

	void Update()
	{
		UpdateQualityLevel();
	}

	public void UpdateQualityLevel()
	{
		// Comparing with the cached state limits SetActive calls to frames where the shared flag
		// has changed.
		if (usingLowQualityObjects != useLowQualityObjects)
		{
			foreach (GameObject go in parts_low)
			{
				go.SetActive(useLowQualityObjects);
			}

			foreach (GameObject go in parts_high)
			{
				go.SetActive(!useLowQualityObjects);
			}

			usingLowQualityObjects = useLowQualityObjects;
		}
	}
}
