using UnityEngine;
using UnityEngine.AI;

public partial class NavTest : MonoBehaviour {
	private UnityEngine.AI.NavMeshAgent agent;
	public Transform target;


	// Use this for initialization
	void Start () {
		agent = GetComponent<NavMeshAgent>();
	}
	
	// Update is called once per frame
	void Update () {
		// A new destination is set every frame so the agent keeps following a moving target.
		agent.SetDestination(target.position);
	}
}
