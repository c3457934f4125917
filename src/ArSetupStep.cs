/// <summary>
/// The steps of the AR table setup; COUNT marks a fresh restart.
/// </summary>
public enum ArSetupStep
{
    SCAN,
    FOUND,
    FAIL,
    PLACE,
    DONE,
    COMPLETE,
    COUNT
}
