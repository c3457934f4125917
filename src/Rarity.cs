/// <summary>
/// Item rarity, lowest first: rarities are compared with &lt; and &gt; and index the rarity lists
/// and colour arrays. COUNT means "none" or "pick one at random".
/// </summary>
public enum Rarity
{
    COMMON,
    UNCOMMON,
    RARE,
    COUNT
}
