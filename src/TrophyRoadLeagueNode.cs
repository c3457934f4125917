/*
 * Trophy road league node; Refresh passes its arguments straight to the base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrophyRoadLeagueNode : TrophyRoadNode
{

    public override float Refresh(TrophyRoadNode lastNode = null, bool lastUnlocked = false, bool nextGoal = false)
    {

        return base.Refresh(lastNode, lastUnlocked, nextGoal);
    }

}
