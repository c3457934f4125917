using UnityEngine;

/// <summary>
/// One stop of a WanderLoop: the node's transform in the arena. A node transform converts to a
/// Node (null stays null).
/// </summary>
public partial class Node
{
	public readonly Transform transform;

	public Node(Transform transform)
	{
		this.transform = transform;
	}

	public static implicit operator Node(Transform transform)
	{
		return transform == null ? null : new Node(transform);
	}

	public Vector3 position
	{
		get { return transform.position; }
	}
}
