/// <summary>
/// The menus MenusManager can open.
/// </summary>
public enum MenuType
{
    START,
    MP_JOIN,
    MP_MATCH_OVER,
    TROPHY_ROAD,
    CHARACTER
}
