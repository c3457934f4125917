using System;

/// <summary>
/// How a mission goal may be rolled: its pick weight, whether it is only ever global, and the
/// goal amount ranges for global and match missions (inclusive).
/// </summary>
[Serializable]
public class MissionConstraint
{
    public MissionGoal goal;
    public int weight;
    public bool globalScopeOnly;
    public int minGlobalGoal;
    public int maxGlobalGoal;
    public int minRunGoal;
    public int maxRunGoal;
}
