/// <summary>
/// A platform a UI element is meant for (PlatformSpecificUI).
/// </summary>
public enum Platform
{
    ANDROID
}
