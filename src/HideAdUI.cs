/*
 * Hides its object on enable when ads are off by flag or server setting.
 */
using UnityEngine;

public class HideAdUI : MonoBehaviour
{
    void OnEnable()
    {
        if ((AdController.noAds == 1) || (!ServerSideSettings.CurrentSettings().UsePopupAds()))
        {
            gameObject.SetActive(false);
        }
    }
}
