/*
 * Each time this object is enabled, the parent match-over menu pays out the collected coins.
 */
using UnityEngine;

public class AfterMatchCoins : MonoBehaviour
{
    private void OnEnable()
    {
        MenuMatchOverMP matchManager = GetComponentInParent<MenuMatchOverMP>();
        if (matchManager != null)
            matchManager.GiveCollectedCoins();
    }
}
