// Stands in for UnityEngine.AI.NavMeshAgent and NavMeshObstacle. With no level geometry the agent's path is the
// straight line to its destination: each frame (after the scripts' Update) it moves its simulated position (nextPosition) toward the destination
// at its speed, stopping at stoppingDistance, moves its transform there when updatePosition is set, and turns to face
// its motion at angularSpeed when updateRotation is set. An obstacle only holds its values.
namespace UnityEngine.AI
{
	public sealed class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float angularSpeed = 120f;
		public float acceleration = 8f;
		public float stoppingDistance;
		public float radius = 0.5f;
		public float height = 2f;
		public float baseOffset;
		public int areaMask = NavMesh.AllAreas;
		public bool autoBraking = true;
		public bool autoRepath = true;
		public bool updatePosition = true;
		public bool updateRotation = true;
		public bool isStopped;
		public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		public int avoidancePriority = 50;

		private bool placed;
		private Vector3 _nextPosition;
		private Vector3 _destination;
		private NavMeshPath _path = new NavMeshPath();

		public Vector3 velocity { get; set; }
		public Vector3 desiredVelocity { get; private set; }
		public bool hasPath { get { return _path.status != NavMeshPathStatus.PathInvalid; } }
		/// <summary>
		/// Always false here because CalculatePath fills the path before it returns. Unity can
		/// compute a path over later frames and reports true until it is ready.
		/// </summary>
		public bool pathPending { get { return false; } }
		public NavMeshPathStatus pathStatus { get { return _path.status; } }
		public bool isOnNavMesh { get { return isActiveAndEnabled; } }
		public bool isOnOffMeshLink { get { return false; } }
		public bool isPathStale { get { return false; } }
		public Vector3 steeringTarget { get { return hasPath ? _destination : nextPosition; } }

		public Vector3 nextPosition
		{
			get { Place(); return _nextPosition; }
			set { placed = true; _nextPosition = value; }
		}

		public Vector3 destination
		{
			get { return hasPath ? _destination : nextPosition; }
			set { SetDestination(value); }
		}

		public float remainingDistance
		{
			get { return hasPath ? Vector3.Distance(nextPosition, _destination) : 0f; }
		}

		public NavMeshPath path
		{
			get { var p = new NavMeshPath(); p.corners = (Vector3[])_path.corners.Clone(); p.status = _path.status; return p; }
			set { SetPath(value); }
		}

		public bool SetDestination(Vector3 target)
		{
			if (!isOnNavMesh) return false;
			_destination = target;
			return NavMesh.CalculatePath(nextPosition, target, areaMask, _path);
		}

		public bool SetPath(NavMeshPath path)
		{
			if (path == null || path.corners.Length == 0) { ResetPath(); return false; }
			_destination = path.corners[path.corners.Length - 1];
			_path.corners = (Vector3[])path.corners.Clone();
			_path.status = path.status;
			return true;
		}

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			return NavMesh.CalculatePath(nextPosition, targetPosition, areaMask, path);
		}

		public void ResetPath()
		{
			_path.ClearCorners();
			desiredVelocity = Vector3.zero;
		}

		/// <summary>
		/// Always true here, and the agent lands exactly on newPosition. Unity returns false when
		/// no navigation mesh lies near the point.
		/// </summary>
		public bool Warp(Vector3 newPosition)
		{
			ResetPath();
			velocity = Vector3.zero;
			nextPosition = newPosition;
			transform.position = newPosition;
			return true;
		}

		public void Move(Vector3 offset)
		{
			nextPosition = nextPosition + offset;
			if (updatePosition) transform.position = _nextPosition;
		}

		// The agent starts where its object stands.
		private void Place()
		{
			if (placed) return;
			placed = true;
			_nextPosition = transform.position;
		}

		// The navigation system steps every enabled agent once a frame, after the scripts' Update.
		static NavMeshAgent() { EngineHost.UpdateHook += StepAll; }

		private static void StepAll()
		{
			foreach (NavMeshAgent a in Object.FindObjectsOfType<NavMeshAgent>())
				if (a.isActiveAndEnabled) a.Step();
		}

		private void Step()
		{
			if (updatePosition) nextPosition = transform.position;
			Vector3 step = Vector3.zero;
			if (hasPath && !isStopped)
			{
				Vector3 toGoal = _destination - nextPosition;
				float left = toGoal.magnitude - stoppingDistance;
				// Here the agent reaches full speed at once and stops dead, and acceleration,
				// autoBraking, radius and the avoidance settings are never read. Unity ramps
				// velocity by acceleration, slows near the goal when autoBraking is set, and
				// steers around other agents.
				desiredVelocity = left > 0f ? toGoal.normalized * speed : Vector3.zero;
				if (left > 0f) step = toGoal.normalized * Mathf.Min(speed * Time.deltaTime, left);
			}
			else desiredVelocity = Vector3.zero;
			velocity = Time.deltaTime > 0f ? step / Time.deltaTime : Vector3.zero;
			if (step == Vector3.zero) return;
			_nextPosition += step;
			_path.corners = new[] { _nextPosition, _destination };
			if (updatePosition) transform.position = _nextPosition;
			Vector3 facing = new Vector3(step.x, 0f, step.z);
			if (updateRotation && facing.sqrMagnitude > 0f)
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(facing), angularSpeed * Time.deltaTime);
		}
	}

	public sealed class NavMeshObstacle : Behaviour
	{
		public bool carving;
		public float radius = 0.5f;
		public float height = 2f;
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}
}
