/*
 * Cycles an Image through the frames array at frameRate, restarting the timing and playing the
 * emote sound whenever the object is enabled or RestartPreview is called.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class AnimationSprites : MonoBehaviour {
	private Image previewAnim;
	public GameSound emoteSound;
	private int numFrames;
	public Sprite[] frames;
	public float frameRate;


	private float timeOffset;

	private void OnEnable ()
	{
		RestartPreview( false );
	}

	public void RestartPreview( bool equip = false )
	{
		timeOffset = Time.time;

		// Image and frame count are cached here, so Update relies on RestartPreview having run
		// first, which OnEnable ensures.
		previewAnim = GetComponent<Image>();
		numFrames = frames.Length;

		SoundManager.StopSound2D();
		SoundManager.PlaySound2D( emoteSound, 1f );
		// equip adds a dry-fire sound at volume 1.5.
		if ( equip ) SoundManager.PlaySound2D( GameSound.Gameplay_DryFire, 1.5f );
	}

	private void Update ()
	{
		int index = (int)( ( Time.time - timeOffset ) * frameRate );
		// Loops the sequence; 8 frames at 12 fps, one second in, give 12 % 8 = 4.
		index = index % numFrames;

		Sprite frame = frames[index];

		previewAnim.sprite = frame;
	}
}
