/// <summary>
/// A visual theme of the obstacles; the values come from the scene data, none is named in code.
/// </summary>
public enum ThemeType
{
}
