/*
 * Plays the assigned clip at the object's position each time it is enabled.
 */
using UnityEngine;

public partial class PlaySoundOnEnable : MonoBehaviour
{
    public UnityEngine.AudioClip sound;

    private void OnEnable()
    {
        if(sound != null)
        {
            AudioSource.PlayClipAtPoint(sound, transform.position);
        }
    }
}
