/*
 * Pushes the rigidbody each frame along a heading that starts in a random direction and slowly
 * turns by a Perlin-noise amount.
 */
using System;
using UnityEngine;

public partial class Runner : MonoBehaviour
{
	private UnityEngine.Vector3 runDirection;
	private Rigidbody rigidbody;

	private void Start()
	{
		this.rigidbody = base.GetComponent<Rigidbody>();
		this.runDirection = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward;
	}

	private void Update()
	{
		// PerlinNoise gives roughly 0 to 1, so the heading turns up to about 30 degrees per
		// second, always the same way.
		this.runDirection = Quaternion.Euler(0f, Mathf.PerlinNoise(0f, Time.time) * 30f * Time.deltaTime, 0f) * this.runDirection;
		this.rigidbody.AddForce(this.runDirection * 5f);
	}
}
