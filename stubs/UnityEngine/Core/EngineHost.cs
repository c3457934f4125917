// Stands in for the engine's player loop. Keeps the registry of live objects and behaviours, calls the scripts'
// messages by name (reflection, cached per type), runs the frame loop (Start, FixedUpdate, Update, coroutines, Invoke,
// LateUpdate, end-of-frame, destroys, scene loads, then Time advances by a fixed 1/60 s step) and lets the start
// program and the tests drive it: RegisterScene, RegisterPrefab, Step, RunFrames, Quit, Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		// ---- registries ----
		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();

		// Engine systems of other stand-ins (navigation, animation...) may hook into the frame; these are not cleared by Reset.
		internal static event Action FixedUpdateHook;
		internal static event Action UpdateHook;
		internal static event Action LateUpdateHook;
		// Other stand-ins' static state that Reset puts back (raised at the end of Reset).
		internal static event Action ResetHook;

		static bool s_QuitRequested;
		static bool s_InStep;
		static bool s_HasQuit;

		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float repeat;
			public bool cancelled;
		}

		// ---- host API ----
		public static void RegisterScene(string sceneName, params Type[] rootComponentTypes)
		{
			SceneManager.Register(sceneName, rootComponentTypes);
		}

		// A prefab the code loads by path: the engine stand-in builds it with these components (and those it carried on
		// child objects) when the path is loaded, then sets the values the prefab held.
		public static void RegisterPrefab(string path, Type[] componentTypes, Type[] childComponentTypes = null, Action<GameObject> values = null)
		{
			Resources.RegisterPrefab(path, componentTypes, childComponentTypes, values);
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Step();
		}

		public static void Step()
		{
			if (s_HasQuit) return;
			s_InStep = true;
			try { StepFrame(); }
			finally { s_InStep = false; }
		}

		static void StepFrame()
		{
			RunPendingStarts();

			// FixedUpdate: as many fixed steps as the scaled time has covered.
			int guard = 0;
			while (Time.s_FixedTime <= Time.s_Time + Time.Tolerance && guard++ < 10)
			{
				Time.s_InFixedStep = true;
				Time.s_FixedStepCount++;
				RunPendingStarts();
				CallEach(1);
				SafeHook(FixedUpdateHook);
				ResumeCoroutines(WaitKind.FixedUpdate);
				Time.s_InFixedStep = false;
				Time.s_FixedTime += Time.fixedDeltaTime;
			}
			// Like the engine's maximum delta time: a fixed clock too far behind drops the time it cannot catch up.
			if (Time.s_FixedTime < Time.s_Time - 0.3333) Time.s_FixedTime = Time.s_Time;

			RunPendingStarts();
			CallEach(2);
			SafeHook(UpdateHook);
			RunInvokes();
			ResumeCoroutines(WaitKind.Frame);
			RunPendingStarts();
			CallEach(3);
			SafeHook(LateUpdateHook);
			ResumeCoroutines(WaitKind.EndOfFrame);
			RunPendingDestroys();
			SceneManager.ProcessLoads();
			if (s_QuitRequested) { s_QuitRequested = false; Quit(); }
			Time.Advance();
		}

		// True once the app has quit (EngineHost.Quit, or Application.Quit at the end of a frame); Step does nothing then.
		public static bool HasQuit { get { return s_HasQuit; } }

		public static void Quit()
		{
			if (s_HasQuit) return;
			foreach (var mb in s_Behaviours.ToArray())
				if (Alive(mb)) CallMessage(mb, "OnApplicationQuit", null, false);
			PlayerPrefs.Save();
			s_HasQuit = true;
		}

		public static void Reset()
		{
			foreach (var go in s_GameObjects.ToArray()) MarkDestroyed(go);
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_PendingStart.Clear();
			foreach (var co in s_Coroutines) co.m_Done = true;
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_PendingDestroy.Clear();
			s_QuitRequested = false;
			s_HasQuit = false;
			SceneManager.ResetAll();
			Resources.ResetCache();
			Time.ResetAll();
			PlayerPrefs.DropCache();
			Application.ResetAll();
			ExtrasState.Reset();
			SafeHook(ResetHook);
		}

		internal static void RequestQuit() { s_QuitRequested = true; }

		// Drops the handlers that belong to engine objects (scripts that subscribed to a static event); keeps the rest.
		internal static T WithoutObjectHandlers<T>(T handlers) where T : class
		{
			var d = handlers as Delegate;
			if (d == null) return handlers;
			Delegate kept = null;
			foreach (var h in d.GetInvocationList())
				if (!(h.Target is Object)) kept = Delegate.Combine(kept, h);
			return kept as T;
		}

		static void SafeHook(Action hook)
		{
			if (hook == null) return;
			try { hook(); } catch (Exception e) { LogException(e); }
		}

		// ---- registration ----
		internal static void Register(GameObject go)
		{
			s_GameObjects.Add(go);
		}

		internal static void Register(MonoBehaviour mb)
		{
			s_Behaviours.Add(mb);
		}

		internal static bool Alive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_Destroyed;
		}

		// ---- reflection of messages ----
		sealed class TypeMessages
		{
			public readonly Dictionary<string, MethodInfo[]> byName = new Dictionary<string, MethodInfo[]>();
		}

		static readonly Dictionary<Type, TypeMessages> s_Messages = new Dictionary<Type, TypeMessages>();
		static readonly MethodInfo[] s_NoMethods = new MethodInfo[0];

		// Every method of that name declared by the type or a script base class (any access), most derived first.
		internal static MethodInfo[] FindMethods(Type type, string name)
		{
			TypeMessages tm;
			if (!s_Messages.TryGetValue(type, out tm)) { tm = new TypeMessages(); s_Messages[type] = tm; }
			MethodInfo[] found;
			if (tm.byName.TryGetValue(name, out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract) continue;
					if (m.GetParameters().Length > 1) continue;
					bool overridden = false;
					foreach (var seen in list)
						if (seen.GetParameters().Length == m.GetParameters().Length && seen.GetBaseDefinition() == m.GetBaseDefinition()) overridden = true;
					if (!overridden) list.Add(m);
				}
			}
			found = list.Count == 0 ? s_NoMethods : list.ToArray();
			tm.byName[name] = found;
			return found;
		}

		// Picks the method to call for a message: with an argument, the one-parameter form that takes it, else the
		// parameterless one; without, the parameterless one (or a one-parameter one, called with a default).
		internal static MethodInfo PickMethod(Type type, string name, object arg, bool hasArg)
		{
			var ms = FindMethods(type, name);
			if (ms.Length == 0) return null;
			MethodInfo zero = null, one = null;
			foreach (var m in ms)
			{
				var ps = m.GetParameters();
				if (ps.Length == 0) { if (zero == null) zero = m; }
				else if (one == null)
				{
					if (!hasArg || arg == null || ps[0].ParameterType.IsInstanceOfType(arg)) one = m;
				}
			}
			if (hasArg) return one ?? zero;
			return zero ?? one;
		}

		internal static Action MakeAction(MonoBehaviour mb, string name)
		{
			var m = PickMethod(mb.GetType(), name, null, false);
			if (m == null || m.IsStatic || m.GetParameters().Length != 0) return null;
			if (m.ReturnType == typeof(void))
				return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
			return () => InvokeMethod(mb, m, null, false);
		}

		// Calls the message on that behaviour if it has one; returns whether it had one. Exceptions are logged.
		internal static bool CallMessage(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			var m = PickMethod(mb.GetType(), name, arg, hasArg);
			if (m == null) return false;
			InvokeMethod(mb, m, arg, hasArg);
			return true;
		}

		internal static void InvokeMethod(MonoBehaviour mb, MethodInfo m, object arg, bool hasArg)
		{
			object[] args = null;
			var ps = m.GetParameters();
			if (ps.Length == 1)
			{
				object a = hasArg ? arg : null;
				if (a == null && ps[0].ParameterType.IsValueType) a = Activator.CreateInstance(ps[0].ParameterType);
				args = new object[] { a };
			}
			object result;
			try
			{
				result = m.Invoke(m.IsStatic ? null : mb, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
				return;
			}
			catch (ArgumentException e)
			{
				LogException(e);
				return;
			}
			var routine = result as IEnumerator;
			if (routine != null) mb.StartCoroutine(routine);
		}

		internal static void LogException(Exception e)
		{
			Debug.LogError(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
		}

		// ---- life cycle ----
		// Awake (once) then OnEnable for a behaviour whose GameObject is active in the hierarchy.
		internal static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (!Alive(mb) || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				mb.m_Update = MakeAction(mb, "Update");
				mb.m_LateUpdate = MakeAction(mb, "LateUpdate");
				mb.m_FixedUpdate = MakeAction(mb, "FixedUpdate");
				CallMessage(mb, "Awake", null, false);
				if (!Alive(mb) || !mb.m_GameObject.activeInHierarchy) return;
			}
			if (mb.m_Enabled && !mb.m_OnEnableCalled) EnableBehaviour(mb);
		}

		internal static void EnableBehaviour(MonoBehaviour mb)
		{
			mb.m_OnEnableCalled = true;
			if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; s_PendingStart.Add(mb); }
			CallMessage(mb, "OnEnable", null, false);
		}

		internal static void DisableBehaviour(MonoBehaviour mb)
		{
			if (!mb.m_OnEnableCalled) return;
			mb.m_OnEnableCalled = false;
			CallMessage(mb, "OnDisable", null, false);
		}

		// A GameObject became active in the hierarchy: Awake/OnEnable through it and its active children.
		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (var c in go.m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && mb.m_GameObject == go) AwakeAndEnable(mb);
				if (!go.activeInHierarchy) return;
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (Alive(child) && child.m_GameObject.m_ActiveSelf) Activate(child.m_GameObject);
		}

		// A GameObject left the hierarchy's active part: OnDisable through it and its children, coroutines stopped.
		internal static void Deactivate(GameObject go)
		{
			foreach (var c in go.m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null) continue;
				StopCoroutines(mb, null);
				DisableBehaviour(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (Alive(child) && child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
		}

		static void RunPendingStarts()
		{
			while (s_PendingStart.Count > 0)
			{
				var batch = s_PendingStart.ToArray();
				s_PendingStart.Clear();
				foreach (var mb in batch)
				{
					mb.m_StartQueued = false;
					if (!Alive(mb) || mb.m_Started) continue;
					if (!mb.isActiveAndEnabled) continue;
					mb.m_Started = true;
					CallMessage(mb, "Start", null, false);
				}
			}
		}

		// kind: 1 FixedUpdate, 2 Update, 3 LateUpdate
		static void CallEach(int kind)
		{
			var all = s_Behaviours.ToArray();
			foreach (var mb in all)
			{
				if (mb.m_Destroyed || !mb.m_Started) continue;
				Action a = kind == 1 ? mb.m_FixedUpdate : kind == 2 ? mb.m_Update : mb.m_LateUpdate;
				if (a == null || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) continue;
				try { a(); }
				catch (Exception e) { LogException(e); }
			}
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (delay <= 0f)
			{
				if (obj.m_DestroyQueued) return;
				obj.m_DestroyQueued = true;
			}
			s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, delay)));
		}

		static void RunPendingDestroys()
		{
			if (s_PendingDestroy.Count == 0) return;
			var due = new List<Object>();
			for (int i = 0; i < s_PendingDestroy.Count; i++)
			{
				if (s_PendingDestroy[i].Value <= Time.s_Time + Time.Tolerance)
				{
					due.Add(s_PendingDestroy[i].Key);
					s_PendingDestroy.RemoveAt(i);
					i--;
				}
			}
			foreach (var o in due) DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Alive(obj)) return;
			var go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) Deactivate(go);
				CallOnDestroy(go);
				var parent = go.m_Transform.m_Parent;
				if (parent != null) parent.m_Children.Remove(go.m_Transform);
				go.m_Transform.m_Parent = null;
				MarkDestroyed(go);
				return;
			}
			var comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform && comp.m_GameObject != null && comp.m_GameObject.m_Transform == comp)
				{
					Debug.LogError("Can't destroy Transform component of '" + comp.m_GameObject.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					return;
				}
				var mb = comp as MonoBehaviour;
				if (mb != null)
				{
					StopCoroutines(mb, null);
					DisableBehaviour(mb);
					if (mb.m_Awoken) CallMessage(mb, "OnDestroy", null, false);
					s_Behaviours.Remove(mb);
				}
				if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
				comp.m_Destroyed = true;
				return;
			}
			obj.m_Destroyed = true;
		}

		static void CallOnDestroy(GameObject go)
		{
			foreach (var c in go.m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && mb.m_Awoken && !mb.m_Destroyed) CallMessage(mb, "OnDestroy", null, false);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (Alive(child)) CallOnDestroy(child.m_GameObject);
		}

		// Marks a GameObject, its components and children destroyed and takes them out of the registries (no messages).
		static void MarkDestroyed(GameObject go)
		{
			if (go.m_Destroyed) return;
			go.m_Destroyed = true;
			s_GameObjects.Remove(go);
			foreach (var c in go.m_Components)
			{
				c.m_Destroyed = true;
				var mb = c as MonoBehaviour;
				if (mb != null) s_Behaviours.Remove(mb);
			}
			foreach (var child in go.m_Transform.m_Children.ToArray()) MarkDestroyed(child.m_GameObject);
		}

		// ---- coroutines ----
		internal enum WaitKind { None, Frame, Seconds, FixedUpdate, EndOfFrame, Custom, Routine, Async }

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine();
			co.m_Owner = owner;
			co.m_Routine = routine;
			co.m_MethodName = methodName;
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			for (int i = 0; i < s_Coroutines.Count; i++)
			{
				var co = s_Coroutines[i];
				if (co.m_Owner == (object)owner && !co.m_Done && (match == null || match(co)))
					co.m_Done = true;
			}
		}

		static bool OwnerRunnable(Coroutine co)
		{
			var o = co.m_Owner;
			return Alive(o) && o.m_GameObject != null && o.m_GameObject.activeInHierarchy;
		}

		// Runs the routine up to its next yield, continuing at once where the yield is already over.
		static void Advance(Coroutine co)
		{
			while (true)
			{
				if (co.m_Done) return;
				if (!OwnerRunnable(co)) { co.m_Done = true; return; }
				bool moved;
				try { moved = co.m_Routine.MoveNext(); }
				catch (Exception e)
				{
					LogException(e);
					Finish(co);
					return;
				}
				if (co.m_Done) return;
				if (!moved) { Finish(co); return; }
				if (!SetWait(co, co.m_Routine.Current)) return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			if (co.m_Waiters == null) return;
			var waiters = co.m_Waiters;
			co.m_Waiters = null;
			foreach (var w in waiters)
				if (!w.m_Done && w.m_Wait == WaitKind.Routine && w.m_WaitObj == co) { w.m_Wait = WaitKind.None; Advance(w); }
		}

		// Records what the routine waits for; returns true when it need not wait (continue at once).
		static bool SetWait(Coroutine co, object y)
		{
			// Between frames (the host's own calls) counts as the end of the frame before.
			co.m_YieldFrame = s_InStep ? Time.frameCount : Time.frameCount - 1;
			co.m_YieldFixedStep = Time.s_FixedStepCount;
			co.m_WaitObj = null;
			if (y == null) { co.m_Wait = WaitKind.Frame; return false; }
			var ws = y as WaitForSeconds;
			if (ws != null) { co.m_Wait = WaitKind.Seconds; co.m_WaitUntil = Time.Now + ws.m_Seconds; return false; }
			if (y is WaitForFixedUpdate) { co.m_Wait = WaitKind.FixedUpdate; return false; }
			if (y is WaitForEndOfFrame) { co.m_Wait = WaitKind.EndOfFrame; return false; }
			var other = y as Coroutine;
			if (other != null)
			{
				if (other.m_Done) { co.m_Wait = WaitKind.Frame; return false; }
				co.m_Wait = WaitKind.Routine;
				co.m_WaitObj = other;
				if (other.m_Waiters == null) other.m_Waiters = new List<Coroutine>();
				other.m_Waiters.Add(co);
				return false;
			}
			var op = y as AsyncOperation;
			if (op != null)
			{
				if (op.isDone) { co.m_Wait = WaitKind.Frame; return false; }
				co.m_Wait = WaitKind.Async;
				co.m_WaitObj = op;
				return false;
			}
			var custom = y as CustomYieldInstruction;
			if (custom != null)
			{
				bool keep;
				try { keep = custom.keepWaiting; }
				catch (Exception e) { LogException(e); co.m_Wait = WaitKind.Frame; return false; }
				if (!keep) return true;
				co.m_Wait = WaitKind.Custom;
				co.m_WaitObj = custom;
				return false;
			}
			var nested = y as IEnumerator;
			if (nested != null)
			{
				var child = StartRoutine(co.m_Owner, nested, null);
				if (child.m_Done) return true;
				co.m_Wait = WaitKind.Routine;
				co.m_WaitObj = child;
				if (child.m_Waiters == null) child.m_Waiters = new List<Coroutine>();
				child.m_Waiters.Add(co);
				return false;
			}
			co.m_Wait = WaitKind.Frame;
			return false;
		}

		static void ResumeCoroutines(WaitKind phase)
		{
			if (s_Coroutines.Count == 0) return;
			var all = s_Coroutines.ToArray();
			foreach (var co in all)
			{
				if (co.m_Done) continue;
				if (!OwnerRunnable(co)) { co.m_Done = true; continue; }
				bool ready = false;
				switch (co.m_Wait)
				{
					case WaitKind.FixedUpdate:
						ready = phase == WaitKind.FixedUpdate && Time.s_FixedStepCount > co.m_YieldFixedStep;
						break;
					case WaitKind.EndOfFrame:
						ready = phase == WaitKind.EndOfFrame;
						break;
					case WaitKind.Frame:
						ready = phase == WaitKind.Frame && Time.frameCount > co.m_YieldFrame;
						break;
					case WaitKind.Seconds:
						ready = phase == WaitKind.Frame && Time.frameCount > co.m_YieldFrame && Time.Now + Time.Tolerance >= co.m_WaitUntil;
						break;
					case WaitKind.Async:
						ready = phase == WaitKind.Frame && ((AsyncOperation)co.m_WaitObj).isDone;
						break;
					case WaitKind.Custom:
						if (phase == WaitKind.Frame && Time.frameCount > co.m_YieldFrame)
						{
							try { ready = !((CustomYieldInstruction)co.m_WaitObj).keepWaiting; }
							catch (Exception e) { LogException(e); ready = true; }
						}
						break;
				}
				if (ready) { co.m_Wait = WaitKind.None; Advance(co); }
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.Now + Math.Max(0f, time), repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (var e in s_Invokes)
				if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
			s_Invokes.RemoveAll(e => e.cancelled);
		}

		internal static bool HasInvoke(MonoBehaviour owner, string method)
		{
			foreach (var e in s_Invokes)
				if (!e.cancelled && e.owner == (object)owner && (method == null || e.method == method)) return true;
			return false;
		}

		static void RunInvokes()
		{
			if (s_Invokes.Count == 0) return;
			var all = s_Invokes.ToArray();
			foreach (var e in all)
			{
				if (e.cancelled) continue;
				if (!Alive(e.owner)) { e.cancelled = true; continue; }
				if (e.due > Time.Now + Time.Tolerance) continue;
				if (e.repeat > 0f) e.due += e.repeat; else e.cancelled = true;
				var m = PickMethod(e.owner.GetType(), e.method, null, false);
				if (m == null || m.GetParameters().Length != 0)
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					e.cancelled = true;
					continue;
				}
				InvokeMethod(e.owner, m, null, false);
			}
			s_Invokes.RemoveAll(x => x.cancelled);
		}
	}
}
