using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Renders an object with an orthographic camera and saves it as a PNG with the background made transparent.
/// </summary>
public partial class ObjectToBillboard : MonoBehaviour
{
    public int imageWidth;
    public int imageHeight;
    public GameObject objectToRender;

    void Start()
    {
        if (objectToRender)
        {
            StartCoroutine(ConvertToImage());
        }
    }

    IEnumerator ConvertToImage()
    {
        Camera cam = Camera.main;
        cam.orthographic = true;

        // The viewport is sized as a fraction of the screen so the rendered area is exactly
        // imageWidth by imageHeight pixels. This assumes the image fits within the screen.
        float rw = imageWidth;
        rw /= Screen.width;

        float rh = imageHeight;
        rh /= Screen.height;

        cam.rect = new Rect(0, 0, rw, rh);

        Bounds bb = objectToRender.GetComponent<Renderer>().bounds;

        cam.transform.position = bb.center;
        cam.transform.position = new Vector3(cam.transform.position.x,
            cam.transform.position.y + 20 * Mathf.Sin(cam.transform.eulerAngles.x * Mathf.Deg2Rad),
            cam.transform.position.z - 10 * Mathf.Cos(cam.transform.eulerAngles.x * Mathf.Deg2Rad));
        cam.nearClipPlane = 0.1f;
        cam.farClipPlane = -cam.transform.position.z + 10 + bb.max.z;
        // Half the larger bounds extent plus a 1% margin so the whole object fits in the frame.
        cam.orthographicSize = 1.01f * Mathf.Max((bb.max.y - bb.min.y) / 2, (bb.max.x - bb.min.x) / 2);

        // Waits until the end of the frame so the camera has rendered with the new settings before the pixels are read.
        yield return new WaitForEndOfFrame();

        Texture2D tex = new Texture2D(imageWidth, imageHeight, TextureFormat.ARGB32, false);
        tex.ReadPixels(new Rect(0, 0, imageWidth, imageHeight), 0, 0);
        tex.Apply();

        Color bCol = cam.backgroundColor;
        Color alpha = bCol;
        alpha.a = 0.0f; //clear

        for (int y = 0; y < imageHeight; y++)
        {
            for (int x = 0; x < imageWidth; x++)
            {
                // Only the red channel is compared with the background colour, so any object pixel
                // with the same red value also becomes transparent.
                if (tex.GetPixel(x, y).r == bCol.r)
                {
                    tex.SetPixel(x, y, alpha);
                }
            }
        }

        tex.Apply();

        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);

        string fileName = objectToRender.name + ".png";
        // Writes beside the Assets folder, named after the rendered object.
        System.IO.File.WriteAllBytes(Application.dataPath + "/../" + fileName, bytes);
    }
}
