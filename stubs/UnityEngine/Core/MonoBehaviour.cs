// Stands in for UnityEngine.MonoBehaviour: the base of the game's scripts. Its messages (Awake, OnEnable, Start,
// Update, ...) are called by name by the frame loop (EngineHost); it runs coroutines and Invoke/InvokeRepeating.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_OnEnableCalled;
		internal bool m_Started;
		internal bool m_StartQueued;
		internal Action m_Update, m_LateUpdate, m_FixedUpdate;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartRoutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartCoroutine(methodName, value, true);
		}

		Coroutine StartCoroutine(string methodName, object value, bool hasArg)
		{
			var m = EngineHost.PickMethod(GetType(), methodName, value, hasArg);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (!CanRunCoroutine()) return null;
			object[] args = null;
			if (m.GetParameters().Length == 1) args = new object[] { hasArg ? value : null };
			IEnumerator routine;
			try { routine = (IEnumerator)m.Invoke(m.IsStatic ? null : this, args); }
			catch (System.Reflection.TargetInvocationException e) { EngineHost.LogException(e.InnerException ?? e); return null; }
			return StartRoutine(routine, methodName);
		}

		bool CanRunCoroutine()
		{
			if (m_Destroyed || m_GameObject == null) return false;
			if (!m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + m_GameObject.name + "' is inactive!");
				return false;
			}
			return true;
		}

		Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!CanRunCoroutine()) return null;
			return EngineHost.StartRoutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine == null) return;
			EngineHost.StopCoroutines(this, co => co.m_Routine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) return;
			EngineHost.StopCoroutines(this, co => co == routine);
		}

		public void StopCoroutine(string methodName)
		{
			EngineHost.StopCoroutines(this, co => co.m_MethodName == methodName);
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutines(this, null);
		}

		public void Invoke(string methodName, float time)
		{
			EngineHost.AddInvoke(this, methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			// Here a rate of zero or below is logged and dropped, and a tiny positive rate is
			// accepted. Unity lets a rate of exactly zero through as a single delayed call, and
			// throws a UnityException for other rates at or under 0.00001.
			if (repeatRate <= 0f)
			{
				Debug.LogError("Invoke repeat rate has to be larger than 0.00001F)");
				return;
			}
			EngineHost.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EngineHost.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineHost.CancelInvokes(this, methodName);
		}

		public bool IsInvoking()
		{
			return EngineHost.HasInvoke(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineHost.HasInvoke(this, methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
