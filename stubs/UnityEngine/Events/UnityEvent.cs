// Stands in for UnityEngine.Events (UnityEvent, UnityEvent<T...>, UnityAction). Here an event keeps its listeners in a
// list and Invoke calls each of them in the order they were added, as the engine does for listeners added in code.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	public abstract class UnityEventBase
	{
		protected readonly List<System.Delegate> listeners = new List<System.Delegate>();

		public void RemoveAllListeners() { listeners.Clear(); }
		public int GetPersistentEventCount() { return 0; }

		protected void Add(System.Delegate d) { if (d != null) listeners.Add(d); }
		protected void Remove(System.Delegate d) { int i = listeners.LastIndexOf(d); if (i >= 0) listeners.RemoveAt(i); }
		// A copy, so a listener may add or remove listeners while the event runs.
		protected System.Delegate[] Snapshot() { return listeners.ToArray(); }
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (System.Delegate d in Snapshot()) ((UnityAction)d)(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { foreach (System.Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
	}

	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (System.Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
	}
}
