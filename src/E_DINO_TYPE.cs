/// <summary>
/// The kinds of dinosaur; each name is also the name of its network prefab. NONE means no dino.
/// </summary>
public enum E_DINO_TYPE
{
    RAPTOR,
    TRI,
    REX,
    NONE
}
