/*
 * Places a projector-based shadow for a connected renderer on the play surface. ConnectRenderer
 * maps the renderer's position through ArPlaySurface.matrix, aims the projector along the
 * surface's down direction, backs it off by verticalOffset and sizes it. LateUpdate then destroys
 * the shadow once the renderer is gone, mirrors the renderer's enabled state onto the projector
 * and, for dynamic shadows, repeats the placement every frame.
 */
using UnityEngine;

public partial class ArShadow : MonoBehaviour
{
    private Renderer connectedRenderer;
    private bool dynamic;
    public Projector projector;
    public float verticalOffset;
    public float referenceShadowSize;

    /// <summary>
    /// A null renderer leaves the shadow unconnected, so LateUpdate destroys it on the next frame.
    /// </summary>
    public void ConnectRenderer(Renderer r, bool dynamic, float size)
    {
        if (r == null)
            return;

        connectedRenderer = r;
        this.dynamic = dynamic;

        transform.position =
            ArPlaySurface.matrix.MultiplyPoint3x4(
                connectedRenderer.transform.position);
        transform.rotation =
            Quaternion.LookRotation(
                ArPlaySurface.matrix.MultiplyVector(Vector3.down));
        // Forward points down the surface, so subtracting it lifts the projector verticalOffset
        // units back above the mapped point.
        transform.position -= 
            transform.forward * verticalOffset;

        // For example, size 2 with referenceShadowSize 0.5 gives an orthographic size of 1.
        projector.orthographicSize =
           size * referenceShadowSize;
    }

    private void LateUpdate()
    {
        // Unity's null check is also true once the renderer has been destroyed, so the shadow
        // removes itself along with its owner.
        if (connectedRenderer == null)
        {
            Destroy(gameObject);
            return;
        }
        if (projector.enabled != connectedRenderer.enabled)
        {
            projector.enabled = connectedRenderer.enabled;
        }

        // Static shadows keep the pose set in ConnectRenderer.
        if (dynamic)
        {
            transform.position =
            ArPlaySurface.matrix.MultiplyPoint3x4(
                connectedRenderer.transform.position);
            transform.rotation =
                Quaternion.LookRotation(
                    ArPlaySurface.matrix.MultiplyVector(Vector3.down));
            transform.position -=
                transform.forward * verticalOffset;
        }
    }
}
