/// <summary>
/// The ground under a character, which picks its footstep sound.
/// </summary>
public enum SurfaceType
{
    Grass,
    Snow,
    Sand,
    Tile,
    Wood,
    Stone,
    Marsh,
    Dock,
    Ice,
    Metal
}
