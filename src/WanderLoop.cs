using UnityEngine;

/// <summary>
/// The bots' wander route as the AI walks it: the arena's AIWanderLoop, whose nodes are handed
/// out as Node values. An arena's AIWanderLoop converts to a WanderLoop (null stays null).
/// </summary>
public partial class WanderLoop
{
	private readonly AIWanderLoop loop;

	public WanderLoop(AIWanderLoop loop)
	{
		this.loop = loop;
	}

	public static implicit operator WanderLoop(AIWanderLoop loop)
	{
		return loop == null ? null : new WanderLoop(loop);
	}

	/// <summary>
	/// The node nearest the point, among those in the play area (or the safe zone only); null if
	/// there is none.
	/// </summary>
	public Node NearestNode(Vector3 toPoint, bool safeZoneOnly = false)
	{
		return loop == null ? null : (Node)loop.NearestNode(toPoint, safeZoneOnly);
	}

	/// <summary>
	/// The next allowed node forward around the loop; null if there is none.
	/// </summary>
	public Node NextNode(Node fromNode, bool safeZoneOnly = false)
	{
		if (loop == null || fromNode == null)
		{
			return null;
		}
		return loop.NextNode(fromNode.transform, safeZoneOnly);
	}

	/// <summary>
	/// The next allowed node backward around the loop; null if there is none.
	/// </summary>
	public Node PreviousNode(Node fromNode, bool safeZoneOnly = false)
	{
		if (loop == null || fromNode == null)
		{
			return null;
		}
		return loop.PreviousNode(fromNode.transform, safeZoneOnly);
	}
}
