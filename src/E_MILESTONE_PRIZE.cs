/// <summary>
/// The prize a trophy-road milestone gives.
/// </summary>
public enum E_MILESTONE_PRIZE
{
    GEMS,
    PRIZE_BOX
}
