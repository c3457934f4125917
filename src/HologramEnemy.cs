/*
 * Plays a spawn effect and sound when created. On Hit, which BulletTracer calls, it plays a death
 * effect and sound and deactivates itself.
 */
using UnityEngine;

public partial class HologramEnemy : MonoBehaviour {
    public SpawnEffect spawnEffect;
    public UnityEngine.AudioClip spawnSound;
    public UnityEngine.AudioClip dieSound;
    public SpawnEffect dieEffect;

    private void Start() {
        Instantiate(spawnEffect, transform.position, transform.rotation);
        AudioSource.PlayClipAtPoint(spawnSound, transform.position);
    }
    public void Hit() {
        Instantiate(dieEffect, transform.position, transform.rotation);
        AudioSource.PlayClipAtPoint(dieSound, transform.position);
        gameObject.SetActive(false);
    }
}
