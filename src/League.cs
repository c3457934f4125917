/*
 * A milestone that carries per-rank trophy awards.
 */
using UnityEngine;

public partial class League : Milestone
{
	public int[] trophyAwards;

	public League()
	{
	}

	public int GetTrophyAward(int forRank)
	{
		if (trophyAwards.Length == 0)
			return 0;

		// Out-of-range ranks are clamped: with 3 awards, rank 5 returns trophyAwards[2].
		forRank = Mathf.Clamp(forRank, 1, trophyAwards.Length);

		return trophyAwards[forRank-1];
	}
}
