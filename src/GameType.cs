/// <summary>
/// The kind of match. SOLO, DUO and SQUAD come first because the mode buttons pass 0, 1 and 2
/// to GameModeSelect.SelectGameMode; COUNT stands for "any type" (lobby messages, default args).
/// </summary>
public enum GameType
{
    SOLO,
    DUO,
    SQUAD,
    // FFA and Individual are older names of the solo match (MatchManager sets no teams only for
    // SOLO; the UI's "no teammates" and "counts players" checks ask for Individual/FFA).
    FFA = SOLO,
    Individual = SOLO,
    OfflineSingle = SQUAD + 1,
    ARMSRACE,
    AR,
    COUNT
}
