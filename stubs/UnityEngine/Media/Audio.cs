// Stands in for the engine's audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio's mixer types). No sound
// is made: a source holds its settings and its play state against the clock. After Play it plays its clip for the
// clip's length at its pitch (a looping one until stopped); a one-shot counts as playing for its clip's length too.
// PlayClipAtPoint makes a temporary "One shot audio" object that is destroyed when the clip ends, as the engine does.
namespace UnityEngine.Audio
{
	public class AudioMixer : Object { }
	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}
}

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; } = 1;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public static class AudioListener
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public sealed class AudioSource : Behaviour
	{
		private float _volume = 1f;
		private bool playing, paused;
		private float startedAt, pausedAt, oneShotsEnd = float.NegativeInfinity;

		public AudioClip clip;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float spatialBlend;
		public int priority = 128;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }

		// Seconds into the clip.
		public float time
		{
			get
			{
				if (!playing || clip == null) return 0f;
				float t = (paused ? pausedAt : Now()) - startedAt;
				t = Mathf.Max(0f, t) * Mathf.Abs(pitch);
				return loop && clip.length > 0f ? t % clip.length : Mathf.Min(t, clip.length);
			}
			set { startedAt = (paused ? pausedAt : Now()) - value / Mathf.Max(Mathf.Abs(pitch), 1e-6f); }
		}

		public bool isPlaying
		{
			get
			{
				if (Now() < oneShotsEnd) return true;
				if (!playing || paused) return false;
				if (loop || clip == null || Now() < startedAt + clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-6f)) return true;
				playing = false;
				return false;
			}
		}

		// Audio runs on the real clock, unaffected by the time scale.
		private static float Now() { return Time.unscaledTime; }

		public void Play()
		{
			if (clip == null) return;
			playing = true;
			paused = false;
			startedAt = Now();
		}
		public void PlayDelayed(float delay)
		{
			Play();
			if (playing) startedAt += delay;
		}
		public void Stop() { playing = paused = false; oneShotsEnd = float.NegativeInfinity; }
		public void Pause() { if (playing && !paused) { paused = true; pausedAt = Now(); } }
		public void UnPause() { if (paused) { paused = false; startedAt += Now() - pausedAt; } }

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			oneShotsEnd = Mathf.Max(oneShotsEnd, Now() + clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-6f));
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.spatialBlend = 1f;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}
	}
}
