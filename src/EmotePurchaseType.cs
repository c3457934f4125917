/// <summary>
/// How an emote is unlocked; NONE means it is free.
/// </summary>
public enum EmotePurchaseType
{
    NONE,
    AD,
    DIAMONDS,
    TROPHY,
    IAP,
    VIP
}
