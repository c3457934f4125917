// Stands in for the engine's animation components (Animator, AnimatorStateInfo, RuntimeAnimatorController, Animation,
// AnimationState, AnimationClip). No controller graph or curve is here, so nothing moves: an Animator keeps its
// parameters (by name and by hash; a trigger stays set until reset, as no transition consumes it) and the state it
// was told to Play or CrossFade, whose time runs with Update and with the frames. A legacy Animation plays the clips
// it holds by name for their length (a looping clip until stopped) and queues PlayQueued clips after the current one.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
		public float frameRate = 60f;
		public WrapMode wrapMode;
		public bool legacy;
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		internal float time;
		public float length { get; internal set; }
		public float speed { get; internal set; }
		public bool loop { get; internal set; }
		public int shortNameHash { get { return Animator.StringToHash(name ?? ""); } }
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + (name ?? "")); } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } }
		// Matches the state's own name or its full path on the base layer.
		public bool IsName(string name) { return this.name != null && (name == this.name || name == "Base Layer." + this.name); }
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		private string state;
		private float stateTime;

		public float speed = 1f;
		public bool applyRootMotion;
		public RuntimeAnimatorController runtimeAnimatorController;
		public int layerCount { get { return 1; } }

		// The engine's name hash: CRC-32 of the name's UTF-8 bytes.
		public static int StringToHash(string name) { return (int)Crc32.Of(System.Text.Encoding.UTF8.GetBytes(name)); }

		static Animator() { EngineHost.UpdateHook += StepAll; }

		private static void StepAll()
		{
			foreach (Animator a in Object.FindObjectsOfType<Animator>())
				if (a.isActiveAndEnabled) a.stateTime += Time.deltaTime * a.speed;
		}

		public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { parameters[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { object v; return parameters.TryGetValue(id, out v) && v is bool && (bool)v; }
		public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
		public void SetTrigger(int id) { parameters[id] = true; }
		public void ResetTrigger(string name) { parameters[StringToHash(name)] = false; }
		public void ResetTrigger(int id) { parameters[id] = false; }
		public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { parameters[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { object v; return parameters.TryGetValue(id, out v) && v is int ? (int)v : 0; }
		public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { parameters[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { object v; return parameters.TryGetValue(id, out v) && v is float ? (float)v : 0f; }

		public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
		public float GetLayerWeight(int layerIndex) { float w; return layerWeights.TryGetValue(layerIndex, out w) ? w : (layerIndex == 0 ? 1f : 0f); }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			state = stateName;
			stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * StateLength();
		}
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			Play(stateName, layer, normalizedTimeOffset);
		}

		// Back to the start: parameters at their defaults, no state entered.
		public void Rebind()
		{
			parameters.Clear();
			state = null;
			stateTime = 0f;
		}

		public void Update(float deltaTime) { stateTime += deltaTime * speed; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float length = StateLength();
			AnimationClip clip = Clip(state);
			return new AnimatorStateInfo { name = state, time = stateTime, length = length, speed = speed, loop = clip != null && clip.wrapMode == WrapMode.Loop };
		}

		// The length of the controller's clip named as the state; a state with no such clip counts one second.
		private float StateLength() { AnimationClip c = Clip(state); return c != null && c.length > 0f ? c.length : 1f; }

		private AnimationClip Clip(string name)
		{
			if (name == null || runtimeAnimatorController == null) return null;
			foreach (AnimationClip c in runtimeAnimatorController.animationClips) if (c != null && c.name == name) return c;
			return null;
		}
	}

	public class AnimationState
	{
		internal float startedAt;
		internal bool playing;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float speed = 1f;
		public float weight = 1f;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public bool loops { get { return (wrapMode == WrapMode.Default && clip != null ? clip.wrapMode : wrapMode) == WrapMode.Loop; } }
		public bool enabled { get { return playing; } set { if (value && !playing) startedAt = Time.time; playing = value; } }

		public float time
		{
			get { return playing ? (Time.time - startedAt) * speed : 0f; }
			set { startedAt = Time.time - (speed != 0f ? value / speed : 0f); }
		}
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		internal float endsAt { get { return speed > 0f ? startedAt + length / speed : float.PositiveInfinity; } }
		internal bool finished { get { return playing && !loops && Time.time >= endsAt; } }
	}

	public class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		private readonly Queue<string> queued = new Queue<string>();
		private AnimationClip _clip;

		public bool playAutomatically = true;
		public WrapMode wrapMode;

		// The default clip; it is also held under its own name.
		public AnimationClip clip
		{
			get { return _clip; }
			set { _clip = value; if (value != null && !states.ContainsKey(value.name)) AddClip(value, value.name); }
		}

		public AnimationState this[string name] { get { Advance(); AnimationState s; return states.TryGetValue(name, out s) ? s : null; } }

		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState { name = newName, clip = clip, wrapMode = wrapMode }; }
		public int GetClipCount() { return states.Count; }

		public bool isPlaying { get { Advance(); foreach (AnimationState s in states.Values) if (s.playing) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }

		public bool Play() { return _clip != null && Play(_clip.name); }
		// Starts the clip of that name and stops the others; false when there is no such clip.
		public bool Play(string animation)
		{
			AnimationState s;
			if (!states.TryGetValue(animation, out s)) return false;
			queued.Clear();
			foreach (AnimationState o in states.Values) o.playing = false;
			s.playing = true;
			s.startedAt = Time.time;
			return true;
		}

		// Plays the clip once the current ones end, straight away if none plays.
		public AnimationState PlayQueued(string animation)
		{
			AnimationState s;
			if (!states.TryGetValue(animation, out s)) return null;
			if (isPlaying) queued.Enqueue(animation); else Play(animation);
			return s;
		}

		public void Stop() { queued.Clear(); foreach (AnimationState s in states.Values) s.playing = false; }
		public void Stop(string name) { AnimationState s; if (states.TryGetValue(name, out s)) s.playing = false; }

		// Ends the clips whose time is up and starts queued ones at the moment the last one ended.
		private void Advance()
		{
			float lastEnd = float.NegativeInfinity;
			foreach (AnimationState s in states.Values)
				if (s.finished) { lastEnd = Mathf.Max(lastEnd, s.endsAt); s.playing = false; }
			while (queued.Count > 0 && !float.IsNegativeInfinity(lastEnd))
			{
				AnimationState next = states[queued.Dequeue()];
				next.playing = true;
				next.startedAt = lastEnd;
				if (!next.finished) break;
				lastEnd = next.endsAt;
				next.playing = false;
			}
		}
	}
}
