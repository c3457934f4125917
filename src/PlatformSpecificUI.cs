/*
 * Destroys its object at start unless Android is among the supported platforms; an empty list
 * always destroys it.
 */
using UnityEngine;

public partial class PlatformSpecificUI : MonoBehaviour
{
    public Platform[] supportedPlatforms;

    // Use this for initialization
    void Start ()
    {
        Platform platform = Platform.ANDROID;

        foreach(Platform p in supportedPlatforms)
        {
            if(p == platform)
            {
                return;
            }
        }

        Destroy(gameObject);
        return;
	}
}
