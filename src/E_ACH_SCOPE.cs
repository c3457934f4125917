/// <summary>
/// Whether an achievement counts over all play (TOTAL) or within one match (ROUND).
/// </summary>
public enum E_ACH_SCOPE
{
    TOTAL,
    ROUND
}
