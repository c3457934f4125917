/// <summary>
/// A playable level; its int is the room's "map" property. LevelManager hosts MAP1..MAP3 and
/// loads DinoMap1, battleMap2, battleMap3, battleMap4, ar and Tutorial for them; the tutorial
/// room is created with map 6. COUNT means "no level chosen yet".
/// </summary>
public enum Level
{
    MAP1 = 0,
    MAP2 = 1,
    MAP3 = 2,
    MAP4 = 3,
    AR = 4,
    TUTORIAL = 6,
    COUNT = 7
}
