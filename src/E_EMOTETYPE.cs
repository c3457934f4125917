/// <summary>
/// Emote ids; Dance is the default emote (id 0).
/// </summary>
public enum E_EMOTETYPE
{
    Dance
}
