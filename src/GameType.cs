/// <summary>
/// The kind of match. SOLO, DUO and SQUAD come first because the mode buttons pass 0, 1 and 2
/// to GameModeSelect.SelectGameMode; COUNT stands for "any type" (lobby messages, default args).
/// </summary>
public enum GameType
{
    SOLO,
    DUO,
    SQUAD,
    FFA,
    Individual,
    OfflineSingle,
    ARMSRACE,
    AR,
    COUNT
}
