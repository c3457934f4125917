using UnityEngine;

/// <summary>
/// Tuning of the player's melee lunge, shared by every player.
/// </summary>
public partial class PlayerController : MonoBehaviour
{
    // Seconds from the attack trigger until the lunge moves on.
    public float lungeAttackDelay = 0.25f;
    // Speed passed to Move while lunging.
    public float lungeMoveSpeed = 14f;
    // Degrees per second the player turns toward the target before lunging.
    public float lungeRotSpeed = 720f;
    // The lunge stops this far short of the target.
    public float lungeMinimumAttackDistance = 1f;

    private static PlayerController _instance;

    /// <summary>
    /// Lazy singleton: it reuses one in the scene or else creates a GameObject to host it with the
    /// default tuning, so it never returns null.
    /// </summary>
    public static PlayerController Instance()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<PlayerController>();
        }
        if (_instance == null)
        {
            GameObject controller = new GameObject("PlayerController");
            _instance = controller.AddComponent<PlayerController>();
        }
        return _instance;
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
