/*
 * Scrolls the main texture of every child renderer's material at the set speeds per second,
 * finding the renderers anew each frame.
 */
using UnityEngine;

public partial class TextureScroll : MonoBehaviour
{
    public float horizontalSpeed;
    public float verticalSpeed;

    // Update is called once per frame
    void Update()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            r.material.mainTextureOffset += new Vector2(horizontalSpeed * Time.deltaTime, verticalSpeed * Time.deltaTime);
        }
    }
}
