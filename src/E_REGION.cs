/// <summary>
/// The server region; stored as an int in PlayerPrefs ("serverRegion", default 0 = AUTO) and
/// passed as an int by the region buttons.
/// </summary>
public enum E_REGION
{
    AUTO,
    US,
    EU,
    ASIA,
    SA
}
