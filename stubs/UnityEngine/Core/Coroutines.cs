// Stands in for the engine's coroutine and yield types. The frame loop (EngineHost) resumes a coroutine at the point
// its yield names: null and WaitForSeconds after Update, WaitForFixedUpdate after FixedUpdate, WaitForEndOfFrame at
// the frame's end; a CustomYieldInstruction (WaitUntil, WaitWhile, WaitForSecondsRealtime, WWW...) while keepWaiting
// is true; a Coroutine or nested IEnumerator until it ends; an AsyncOperation until isDone.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		internal EngineHost.WaitKind m_Wait;
		internal object m_WaitObj;
		internal double m_WaitUntil;
		internal int m_YieldFrame;
		internal int m_YieldFixedStep;
		internal List<Coroutine> m_Waiters;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double m_WaitUntil;
		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
			m_WaitUntil = Time.UnscaledNow + time;
		}

		public override bool keepWaiting
		{
			get { return Time.UnscaledNow + Time.Tolerance < m_WaitUntil; }
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	// An operation that ends on a later frame (scene loads, resource loads, web requests). Subclasses finish it with
	// SetDone(); progress goes to 1 then.
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		bool m_AllowSceneActivation = true;

		public virtual bool isDone { get { return m_IsDone; } }
		public virtual float progress { get { return m_IsDone ? 1f : m_Progress; } }

		public bool allowSceneActivation
		{
			get { return m_AllowSceneActivation; }
			set { m_AllowSceneActivation = value; }
		}

		protected internal void SetProgress(float value)
		{
			m_Progress = value;
		}

		protected internal void SetDone()
		{
			if (m_IsDone) return;
			m_IsDone = true;
			m_Progress = 1f;
		}
	}
}
