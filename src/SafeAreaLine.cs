/*
 * Sizes a line to a radius, hiding it by zero scale when the radius is not positive.
 */
using UnityEngine;

public class SafeAreaLine : MonoBehaviour
{
    public void SetRadius(float radius)
    {
        if(radius <= 0.0f)
        {
            transform.localScale = Vector3.zero;
        }
        else
        {
            transform.localScale = Vector3.one * radius;
            float radiusStretch = 0.125f * Mathf.Round(radius);
            float lineWidth = 0.8f / radius;
            LineRenderer lr = GetComponentInChildren<LineRenderer>();
            // Tiling is set on the shared material, so it changes for every renderer using that
            // material. A radius of 4 gives tiling 0.5 and a width of 0.2.
            lr.sharedMaterial.SetTextureScale("_MainTex", new Vector2(radiusStretch, 1.0f));
            lr.startWidth = lr.endWidth = lineWidth;
        }

    }
}
