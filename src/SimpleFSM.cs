/*
 * Runs a simple state machine on a Unity object: setting state calls ExitState on the old state,
 * which kills and clears its jobs, then EnterState on the new one, which subclasses are expected
 * to override.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class SimpleFSM : MonoBehaviour {
	private SimpleFSM.State _state;

	public partial class State {
		public System.Collections.Generic.List<Job> jobs;

		public State(string name) { this.name = name; jobs=new List<Job>(); }
		public string name { get; private set; }
		public void AddJob(Job job) { jobs.Add(job); }
		public void ClearJobs()
		{
			// Null entries are skipped rather than killed.
			foreach (Job j in jobs) { if ( j!=null ) { j.Kill(); } }
			jobs.Clear();
		}
	}

	public State state {
		get { return _state; }
		// Exit runs before the field changes so it receives the old state, which is null on the
		// first assignment.
		set { ExitState(_state); _state = value; EnterState(_state); }
	}

	protected virtual void Awake () { }

	protected virtual void Start () { }

	protected virtual void EnterState(State stateEntered) { Util.LogWarning("WARNING: SimpleFSM EnterState base implementation shouldn't be called"); }

	protected virtual void ExitState(State stateExited) { if ( stateExited!=null ) stateExited.ClearJobs(); }

	protected virtual void Update () {}

	protected virtual void LateUpdate () { }

}
