using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the short bursts of visibility that shots and hits give away: each flash marks a point
/// (and the player who made it) as revealed for a while, then fades out. Flashes are kept relative
/// to the main player, the one this client plays.
/// </summary>
public static class VisibilityController
{
	private class Flash
	{
		public NetworkedPlayer player;
		public Vector3 position;
		public float endTime;
		public float fadeTime;
	}

	private static readonly List<Flash> flashes = new List<Flash>();
	private static NetworkedPlayer mainPlayer;

	/// <summary>
	/// Reveals the position for duration seconds, followed by fadeTime seconds of fading. A new
	/// flash from the same player replaces the old one. Expired flashes are dropped here.
	/// </summary>
	public static void AddFlash(NetworkedPlayer player, Vector3 position, float duration, float fadeTime)
	{
		float now = Time.time;
		for (int i = flashes.Count - 1; i >= 0; i--)
		{
			Flash old = flashes[i];
			if (now >= old.endTime + old.fadeTime || (player != null && old.player == player))
			{
				flashes.RemoveAt(i);
			}
		}

		Flash flash = new Flash();
		flash.player = player;
		flash.position = position;
		flash.endTime = now + Mathf.Max(0f, duration);
		flash.fadeTime = Mathf.Max(0f, fadeTime);
		flashes.Add(flash);
	}

	/// <summary>
	/// A new main player starts with no flashes.
	/// </summary>
	public static void SetMainPlayer(NetworkedPlayer player)
	{
		mainPlayer = player;
		flashes.Clear();
	}
}
