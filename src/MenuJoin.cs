/// <summary>
/// A menu with only the inherited open, close and invite handling.
/// </summary>
public class MenuJoin : Menu
{
}
