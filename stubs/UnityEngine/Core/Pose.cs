// Stands in for UnityEngine.Pose: a position and a rotation together (what AR hit tests and anchors report).
namespace UnityEngine
{
	public struct Pose
	{
		public Vector3 position;
		public Quaternion rotation;

		public Pose(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public static Pose identity { get { return new Pose(Vector3.zero, Quaternion.identity); } }
	}
}
