/*
 * Plays game sounds by looking up clips in a serialized GameSound table. Most sounds go through
 * one shared 2D source; music and wind use the menu music source. Awake stores the instance in a
 * static field that every static method dereferences, so those methods need Awake to have run.
 * Positional sounds are flattened to 2D, with their volume scaled by distance from the followed
 * player on the XZ plane, and menu music stops by fading out in Update rather than at once.
 */
using System;
using UnityEngine;

public partial class SoundManager : MonoBehaviour
{
    private static SoundManager soundManager;

    public AudioSource audioSource2D;
    // Scene data: the volume over the falloff distance, full to silent.
    public AnimationCurve attenuationFalloffCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
    public float attenuationFalloffEnd;
    public float attenuationFalloffStart;
    private bool fading;
    public AudioSource menuMusic;
    public AudioClip music;
    public AudioClip wind;
    public GameSoundEntry[] soundDict = new GameSoundEntry[0];

    [Serializable]
    public partial class GameSoundEntry
    {
    public GameSound gameSound;
    public UnityEngine.AudioClip soundClip;

    }
    private void Awake()
    {
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        soundManager = this;
    }
    /// <summary>
    /// Volumes at or below 0 play nothing. When a FollowPlayer exists, the sound plays as a 2D
    /// one-shot scaled by Attenuate; otherwise the first matching clip plays as a 3D one-shot at
    /// pos.
    /// </summary>
    public static void PlaySoundAt(GameSound sound, Vector3 pos, float vol = 1f)
    {
        if (vol <= 0f)
        {
            return;
        }
        FollowPlayer followPlayer = FollowPlayer.Instance();
        if (followPlayer != null)
        {
            PlaySound2D(sound, soundManager.Attenuate(followPlayer.transform.position, pos) * vol);
            return;
        }
        foreach (GameSoundEntry g in soundManager.soundDict)
        {
            if (g.gameSound == sound)
            {
                AudioSource.PlayClipAtPoint(g.soundClip, pos, vol);
                break;
            }
        }
    }
    /// <summary>
    /// Uses only X and Z. A distance closer than the start gives 1 and one beyond the end gives 0.
    /// In between, the curve is sampled at the fraction of the way across: with start 10 and end
    /// 30, a distance of 20 samples at 0.5, which the default linear curve turns into 0.5.
    /// </summary>
    private float Attenuate(Vector3 listenerPos, Vector3 soundPos)
    {
        float distance = Vector2.Distance(new Vector2(listenerPos.x, listenerPos.z), new Vector2(soundPos.x, soundPos.z));
        if (distance < attenuationFalloffStart)
        {
            return 1f;
        }
        if (distance > attenuationFalloffEnd)
        {
            return 0f;
        }
        return attenuationFalloffCurve.Evaluate(Mathf.InverseLerp(attenuationFalloffStart, attenuationFalloffEnd, distance));
    }
    public void PlayMenuSound(bool forward)
    {
        if (forward)
        {
            PlaySound2D(GameSound.Menu_Forward, 1f);
            return;
        }
        PlaySound2D(GameSound.Menu_Back, 1f);
    }
    public void PlayMenuError()
    {
        PlaySound2D(GameSound.Menu_Error, 1f);
    }
    public static void PlayMenuSoundStatic(bool forward)
    {
        if (soundManager != null)
        {
            soundManager.PlayMenuSound(forward);
        }
    }
    public static void PlaySound2D(GameSound sound, float vol = 1f)
    {
        if (vol <= 0f)
        {
            return;
        }
        // Only the first entry for a sound is used, and a sound with no entry plays nothing.
        foreach (GameSoundEntry g in soundManager.soundDict)
        {
            if (g.gameSound == sound)
            {
                // Clearing loop also makes a clip started by PlayLoop2D on this source stop at the
                // end of its current pass.
                soundManager.audioSource2D.loop = false;
                soundManager.audioSource2D.PlayOneShot(g.soundClip, vol);
                break;
            }
        }
    }
    /// <summary>
    /// Sets loop, clip and volume on the shared source and plays it.
    /// </summary>
    public static void PlayLoop2D(GameSound sound, float vol = 1f)
    {
        foreach (GameSoundEntry g in soundManager.soundDict)
        {
            if (g.gameSound == sound)
            {
                soundManager.audioSource2D.loop = true;
                soundManager.audioSource2D.clip = g.soundClip;
                // This volume stays on the shared source, and later PlayOneShot volumes are scaled
                // by it. After a loop at 0.5, a one-shot at 1 plays at 0.5.
                soundManager.audioSource2D.volume = vol;
                soundManager.audioSource2D.Play();
                break;
            }
        }
    }
    public static void StopSound2D()
    {
        if (soundManager.audioSource2D.isPlaying)
        {
            soundManager.audioSource2D.Stop();
        }
    }
    /// <summary>
    /// Only starts the fade; Update lowers the volume and stops the source.
    /// </summary>
    public static void StopMenuMusic()
    {
        soundManager.fading = true;
    }
    /// <summary>
    /// Cancels a running fade but leaves the volume wherever the fade left it.
    /// </summary>
    public static void PlayMenuMusic()
    {
        soundManager.fading = false;
        soundManager.menuMusic.clip = soundManager.music;
        if (!soundManager.menuMusic.isPlaying)
        {
            soundManager.menuMusic.Play();
        }
    }
    public static void PlayWindLoop()
    {
        soundManager.fading = false;
        soundManager.menuMusic.clip = soundManager.wind;
        if (!soundManager.menuMusic.isPlaying)
        {
            soundManager.menuMusic.Play();
        }
    }
    private void Update()
    {
        if (fading)
        {
            // Drops 0.05 per second, so a volume of 0.3 takes 6 seconds to reach 0. The source is
            // then stopped and reset to 0.3 for the next play.
            menuMusic.volume -= Time.deltaTime * 0.05f;
            if (menuMusic.volume <= 0f)
            {
                menuMusic.Stop();
                menuMusic.volume = 0.3f;
                fading = false;
            }
        }
    }
}
