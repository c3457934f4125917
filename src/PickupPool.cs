using UnityEngine;

/// <summary>
/// Hands out the networked weapon and clothing pickups that the master client spawns. Each one is
/// a scene object placed below the arena until its Drop puts it on the ground; once created it
/// stays in the match and is hidden and dropped again rather than destroyed.
/// </summary>
public partial class PickupPool : MonoBehaviour
{
    public string weaponPickupPath = "Prefabs/WeaponPickup";
    public string clothingPickupPath = "Prefabs/ClothingPickup";

    private static PickupPool _instance;

    /// <summary>
    /// Lazy singleton: it reuses one in the scene or else creates a GameObject to host it, so it
    /// never returns null.
    /// </summary>
    public static PickupPool Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PickupPool>();
            }
            if (_instance == null)
            {
                GameObject pool = new GameObject("PickupPool");
                _instance = pool.AddComponent<PickupPool>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Only the master client creates scene objects; other clients get null.
    /// </summary>
    public WeaponPickup NewWeaponPickup()
    {
        GameObject pickup = NewPickup(weaponPickupPath);
        return pickup != null ? pickup.GetComponent<WeaponPickup>() : null;
    }

    public ClothingPickup NewClothingPickup()
    {
        GameObject pickup = NewPickup(clothingPickupPath);
        return pickup != null ? pickup.GetComponent<ClothingPickup>() : null;
    }

    private GameObject NewPickup(string path)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return null;
        }
        return PhotonNetwork.InstantiateSceneObject(path, Vector3.down * 10f, Quaternion.identity, 0, new object[0]);
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
