/*
 * Plays a sprite-sheet animation on this renderer's material by setting the main texture offset
 * and scale each frame. It also scrolls horizontally at scrollSpeed and stretches horizontal
 * tiling by scaleObject's X scale.
 */
using UnityEngine;

public partial class AnimatedTexture : MonoBehaviour {
	public int uvAnimationTileX = 1;
	public int uvAnimationTileY = 1;
	public float framesPerSecond;
	public GameObject scaleObject;
	public float scrollSpeed;

	private void Update()
	{
		int offset = (int)(Time.time * framesPerSecond);
		// Wraps the frame count into the grid; 4x2 tiles at 10 fps give 23 at t = 2.35, and 23 % 8
		// = 7.
		offset = offset % (uvAnimationTileX * uvAnimationTileY);

        Vector2 tileOffset = new Vector2(1.0F / uvAnimationTileX, 1.0F / uvAnimationTileY);

        float scale = scaleObject.transform.localScale.x;

        // Calculate index
        int index = offset % uvAnimationTileX;

        // Frame 7 in a 4-wide grid is column 3, row 1.
        int indexY = offset / uvAnimationTileX;

        // V is measured from the top row because texture V starts at the bottom.
        Vector2 scroll = new Vector2(index * tileOffset.x + Time.time * scrollSpeed, 1.0F - tileOffset.y - indexY * tileOffset.y);

        Vector2 animScale = new Vector2(tileOffset.x * scale, tileOffset.y);

		GetComponent<Renderer>().material.SetTextureOffset("_MainTex", scroll);
		GetComponent<Renderer>().material.SetTextureScale("_MainTex", animScale);

    }
}
