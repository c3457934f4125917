/*
 * Jitters a camera's local position and rotation with Perlin noise for a given duration. Strength
 * scales the jitter and settleCurve fades it over time. At the end, the rest pose captured in
 * Awake is restored. In AR mode it does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CameraShake : MonoBehaviour {
    public float maxLocalTranslation;
    public float maxLocalRotation;
    public Transform cameraTransform;
    private Vector3 defaultPosition;
    private Quaternion defaultRotation;
    public AnimationCurve settleCurve = new AnimationCurve();

    /// <summary>
    /// The rest pose is captured once. Overlapping shakes all write the same transform, and the
    /// first to end resets it while the others keep going.
    /// </summary>
    void Awake() {
        defaultPosition = cameraTransform.localPosition;
        defaultRotation = cameraTransform.localRotation;
    }

    public void Shake(float strength, float duration) {
        if (GameController.arMode) {
            return;
        }

        StartCoroutine(shake(strength, duration));
    }

    private IEnumerator shake(float strength, float duration)
    {

        if (GameController.arMode)
        {
            yield break;
        }

		// Strength is clamped to 0–1. For example, a strength of 0.5 with a maxLocalTranslation of
		// 0.2 allows offsets up to 0.1.
		float maxPosition = Mathf.Lerp (0f, maxLocalTranslation, Mathf.Clamp01 (strength));
		float maxAngle = Mathf.Lerp (0f, maxLocalRotation, Mathf.Clamp01 (strength));

        float startTime = Time.time;
        float endTime = Time.time + duration;

        // Random offsets give each axis, and each shake, its own noise track.
        Vector3 perlinPositionOffsets = new Vector3(Random.Range(0f, 100f), Random.Range(0f, 100f), Random.Range(0f, 100f));
        Vector3 perlinRotationOffsets = new Vector3(Random.Range(0f, 100f), Random.Range(0f, 100f), Random.Range(0f, 100f));

		while (Time.time < endTime)
        {
			// settleCurve is sampled at the elapsed fraction, from 0 at the start to 1 at the end.
			float settleMultiplier = settleCurve.Evaluate (Mathf.InverseLerp (startTime, endTime, Time.time));

			// PerlinNoise returns 0–1, which is mapped to the range -max to +max. Time × 20 sets
			// how fast the noise changes.
			cameraTransform.localPosition = defaultPosition + new Vector3 (
				settleMultiplier * Mathf.Lerp (-maxPosition, maxPosition, Mathf.PerlinNoise (perlinPositionOffsets.x + Time.time * 20f, 0)),
				settleMultiplier * Mathf.Lerp (-maxPosition, maxPosition, Mathf.PerlinNoise (perlinPositionOffsets.y + Time.time * 20f, 0)),
				settleMultiplier * Mathf.Lerp (-maxPosition, maxPosition, Mathf.PerlinNoise (perlinPositionOffsets.z + Time.time * 20f, 0)));

            // The jitter is multiplied on the left of defaultRotation, so it turns about the
            // parent's axes.
            cameraTransform.localRotation = Quaternion.Euler (new Vector3 (
				settleMultiplier * Mathf.Lerp (-maxAngle, maxAngle, Mathf.PerlinNoise (perlinRotationOffsets.x + Time.time * 20f, 0)),
				settleMultiplier * Mathf.Lerp (-maxAngle, maxAngle, Mathf.PerlinNoise (perlinRotationOffsets.y + Time.time * 20f, 0)),
				settleMultiplier * Mathf.Lerp (-maxAngle, maxAngle, Mathf.PerlinNoise (perlinRotationOffsets.z + Time.time * 20f, 0)))) * defaultRotation;

            yield return null;
        }

        cameraTransform.localPosition = defaultPosition;
        cameraTransform.localRotation = defaultRotation;
    }
}
