/*
 * Holds a position, rotation and target player set by Go, and switches between an XP and a health
 * visual. ShowXp and ShowHealth each enable one visual and disable the other, skipping any visual
 * left unassigned.
 */
using UnityEngine;

public partial class PickupXpMagnet : MonoBehaviour
{
    private NetworkedPlayer targetPlayer;
    public GameObject xpVisual;
    public GameObject healthVisual;

    public void Go(Vector3 position, Quaternion rotation, NetworkedPlayer target)
    {
        transform.position = position;
        transform.rotation = rotation;
        targetPlayer = target;
    }

    public void ShowXp()
    {
        if(xpVisual != null)
        {
            xpVisual.SetActive(true);
        }
        
        if(healthVisual != null)
        {
            healthVisual.SetActive(false);
        }
    }

    public void ShowHealth()
    {
        if (xpVisual != null)
        {
            xpVisual.SetActive(false);
        }

        if (healthVisual != null)
        {
            healthVisual.SetActive(true);
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
