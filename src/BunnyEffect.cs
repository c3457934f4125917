/*
 * Flies a pooled projectile from the shooter toward the target along an arc for about 0.83
 * seconds, then replaces it with a pooled explosion and plays a sound. DoEffect starts the flight
 * only when both players are alive, and the coroutine checks this again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class BunnyEffect : MonoBehaviour {
    public GameObject projectile;
    public AnimationCurve arc = new AnimationCurve();
    public GameObject explosion;
    public AudioSource explosionSound;

    public void DoEffect(NetworkedPlayer target, NetworkedPlayer shooter) {
        if (target != null && shooter != null && target.IsAlive() && shooter.IsAlive()) {
            StartCoroutine(EffectCoroutine(target, shooter));
        }
    }

    private IEnumerator EffectCoroutine(NetworkedPlayer target, NetworkedPlayer shooter) {
        if (target == null || shooter == null || !target.IsAlive() || !shooter.IsAlive()) {
            yield break;
        }

        Vector3 endPos = target.transform.position;
        Vector3 startPos = shooter.transform.position;
        Vector3 heightOffset = Vector3.up * 0.5f;
        Vector3 curPos = startPos;
        float t = 0;
        var proj = ObjectPoolManager.CreatePooled(projectile, startPos + heightOffset,
            Quaternion.LookRotation(endPos - startPos));
        // t rises by 1.2 per second. endPos follows the target while it lives, so the projectile
        // homes in, and it otherwise aims at the last known position.
        while (t < 1) {
            yield return null;
            if (target != null && target.IsAlive()) {
                endPos = target.transform.position;
            }

            t += Time.deltaTime * 1.2f;
            curPos = Vector3.Lerp(startPos, endPos, t);

            float totalDist = Vector3.Distance(startPos, endPos);
            float curDist = Vector3.Distance(startPos, curPos);

            // Height is arc(progress) × 6 + 0.5. For example, an arc value of 0.5 at the midpoint
            // lifts the projectile 3.5 units.
            heightOffset = (arc.Evaluate(curDist / totalDist) * 6 + 0.5f) * Vector3.up;

            proj.transform.position = curPos + heightOffset;
        }
        ObjectPoolManager.DestroyPooled(proj);
        // The explosion appears at the projectile's final arc position.
        ObjectPoolManager.CreatePooled(explosion, curPos + heightOffset, Quaternion.identity);
        if (explosionSound != null) {
            explosionSound.Play();
        }
    }
}
