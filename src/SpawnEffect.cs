/*
 * Moves this object at a constant velocity each frame and destroys it ttl seconds after it starts.
 */
using System;
using UnityEngine;

public partial class SpawnEffect : MonoBehaviour
{
	public float ttl;
	public Vector3 velocity;

	private void Start()
	{
		UnityEngine.Object.Destroy(base.gameObject, this.ttl);
	}

	private void Update()
	{
		transform.position += velocity * Time.deltaTime;
	}
}
