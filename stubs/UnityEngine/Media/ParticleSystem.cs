// Stands in for UnityEngine.ParticleSystem. No particle is simulated or drawn; the system keeps its settings and its
// play state against the game clock: after Play it runs for its duration (a looping one until stopped), and after
// Stop its last particles live out their start lifetime before isPlaying turns false, as the engine's default stop
// does. Play, Stop, Pause and Clear reach the child systems too unless told otherwise. MainModule is a view whose
// setters write back to the system.
namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public sealed class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constantMin, constantMax;
			public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
			public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
			public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public Color colorMin, colorMax;
			public MinMaxGradient(Color color) { colorMin = colorMax = color; }
			public Color color { get { return colorMax; } set { colorMin = colorMax = value; } }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public struct MainModule
		{
			private readonly ParticleSystem s;
			internal MainModule(ParticleSystem system) { s = system; }
			public float duration { get { return s.duration; } set { s.duration = value; } }
			public bool loop { get { return s.loop; } set { s.loop = value; } }
			public MinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value; } }
			public MinMaxCurve startSpeed { get { return s.startSpeed; } set { s.startSpeed = value; } }
			public MinMaxCurve startSize { get { return s.startSize; } set { s.startSize = value; } }
			public MinMaxCurve startDelay { get { return s.startDelay; } set { s.startDelay = value; } }
			public MinMaxGradient startColor { get { return s.startColor; } set { s.startColor = value; } }
			public float simulationSpeed { get { return s.simulationSpeed; } set { s.simulationSpeed = value; } }
			public bool playOnAwake { get { return s.playOnAwake; } set { s.playOnAwake = value; } }
			public int maxParticles { get { return s.maxParticles; } set { s.maxParticles = value; } }
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem s;
			internal EmissionModule(ParticleSystem system) { s = system; }
			public bool enabled { get { return s.emissionEnabled; } set { s.emissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return s.rateOverTime; } set { s.rateOverTime = value; } }
		}

		private float duration = 5f;
		private bool loop = true;
		private MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startDelay = 0f, rateOverTime = 10f;
		private MinMaxGradient startColor = Color.white;
		private float simulationSpeed = 1f;
		private bool playOnAwake = true;
		private int maxParticles = 1000;
		private bool emissionEnabled = true;

		private bool playing, paused, stopping;
		private float startedAt, stoppedAt, pausedTime;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		// Seconds of the system's cycle played so far.
		public float time
		{
			get
			{
				if (!playing) return 0f;
				float t = paused ? pausedTime : (Time.time - startedAt) * simulationSpeed;
				return loop && duration > 0f ? t % duration : Mathf.Min(t, duration);
			}
			set { startedAt = Time.time - value / Mathf.Max(simulationSpeed, 1e-6f); pausedTime = value; }
		}

		public bool isPlaying { get { return Alive() && !paused; } }
		public bool isPaused { get { return Alive() && paused; } }
		public bool isStopped { get { return !Alive(); } }
		public bool isEmitting { get { return Alive() && !paused && !stopping && (loop || (Time.time - startedAt) * simulationSpeed < duration); } }

		// Running while emitting, then while the last particles' lifetime lasts.
		private bool Alive()
		{
			if (!playing) return false;
			if (paused) return true;
			float lifetime = startLifetime.constantMax / Mathf.Max(simulationSpeed, 1e-6f);
			float end = stopping ? stoppedAt + lifetime
				: loop ? float.PositiveInfinity
				: startedAt + (duration + startDelay.constantMax) / Mathf.Max(simulationSpeed, 1e-6f) + lifetime;
			if (Time.time < end) return true;
			playing = stopping = false;
			return false;
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (p.paused) { p.paused = false; p.startedAt = Time.time - p.pausedTime / Mathf.Max(p.simulationSpeed, 1e-6f); }
				else if (!p.Alive() || p.stopping) p.startedAt = Time.time;
				p.playing = true;
				p.stopping = false;
			}
		}

		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (!p.Alive()) continue;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear || p.paused) { p.playing = p.paused = p.stopping = false; continue; }
				if (!p.stopping) { p.stopping = true; p.stoppedAt = Time.time; }
			}
		}

		public void Pause(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				if (p.Alive() && !p.paused) { p.pausedTime = (Time.time - p.startedAt) * p.simulationSpeed; p.paused = true; }
		}

		// Removes the particles alive: a stopping system ends at once.
		public void Clear(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				if (p.stopping) p.playing = p.stopping = false;
		}

		// Emitted particles are not simulated here; nothing to add.
		public void Emit(int count) { }

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}

	public sealed class ParticleSystemRenderer : Renderer { }
}
