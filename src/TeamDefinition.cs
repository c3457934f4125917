using System.Collections.Generic;

/// <summary>
/// A team slot in a team match: how many players it takes, how many it holds, and which parties
/// were placed in it.
/// </summary>
public class TeamDefinition
{
    public int id;
    public int capacity;
    public int occupancy;
    public List<string> parties;
}
