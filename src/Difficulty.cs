/// <summary>
/// Offline bot difficulty, easiest first (compared with &lt; and &gt;=).
/// </summary>
public enum Difficulty
{
    EASY,
    MEDIUM,
    HARD,
    PRO
}
