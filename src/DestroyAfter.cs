using UnityEngine;

/// <summary>
/// Removes its object a set time after it appears. Effects come from the object pool, so the
/// object goes back to its pool (or is destroyed if it did not come from one), and the countdown
/// starts again when the pool hands it out anew.
/// </summary>
public partial class DestroyAfter : MonoBehaviour
{
    public float after = 2f;

    private float elapsed;

    /// <summary>
    /// Counted in Update rather than with a coroutine from OnEnable, so subclasses may have their
    /// own OnEnable.
    /// </summary>
    protected virtual void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed >= after)
        {
            elapsed = 0f;
            PreDestroy();
            ObjectPoolManager.DestroyPooled(gameObject);
        }
    }

    /// <summary>
    /// Runs just before the object is removed; subclasses reset their state for the next use.
    /// </summary>
    protected virtual void PreDestroy()
    {
    }
}
