/*
 * Maps nav mesh area masks to surface types and surface types to left or right footstep sounds;
 * the static level field changes one mapping.
 */
using UnityEngine;
using UnityEngine.AI;

public partial class FootstepZone : MonoBehaviour
{
	public static Level level;

	public static SurfaceType defaultSurface = SurfaceType.Grass;

	/// <summary>
	/// tickTock true selects the L sound and false the R sound; surfaces with no case, such as
	/// Metal, fall back to the generic footstep pair.
	/// </summary>
	public static GameSound SurfaceToGameSound(SurfaceType surface, bool tickTock)
	{
		switch (surface)
		{
			case SurfaceType.Grass:
				return tickTock ? GameSound.FOOTSTEP_GRASS_L : GameSound.FOOTSTEP_GRASS_R;
			case SurfaceType.Snow:
				return tickTock ? GameSound.FOOTSTEP_SNOW_L : GameSound.FOOTSTEP_SNOW_R;
			case SurfaceType.Sand:
				return tickTock ? GameSound.FOOTSTEP_SAND_L : GameSound.FOOTSTEP_SAND_R;
			case SurfaceType.Tile:
				return tickTock ? GameSound.FOOTSTEP_TILE_L : GameSound.FOOTSTEP_TILE_R;
			case SurfaceType.Wood:
				return tickTock ? GameSound.FOOTSTEP_WOOD_L : GameSound.FOOTSTEP_WOOD_R;
			case SurfaceType.Stone:
				return tickTock ? GameSound.FOOTSTEP_STONE_L : GameSound.FOOTSTEP_STONE_R;
			case SurfaceType.Marsh:
				return tickTock ? GameSound.FOOTSTEP_MARSH_L : GameSound.FOOTSTEP_MARSH_R;
			case SurfaceType.Dock:
				return tickTock ? GameSound.FOOTSTEP_DOCK_L : GameSound.FOOTSTEP_DOCK_R;
			case SurfaceType.Ice:
				return tickTock ? GameSound.FOOTSTEP_ICE_L : GameSound.FOOTSTEP_ICE_R;
		}
		return tickTock ? GameSound.FOOTSTEP_L : GameSound.FOOTSTEP_R;
	}

	/// <summary>
	/// Matches the mask exactly, so a value with more than one bit set falls through to Grass.
	/// Example: 16 gives Snow when level is MAP4 and Grass otherwise, while 48 (16 plus 32) gives
	/// Grass.
	/// </summary>
	public static SurfaceType NavMaskToSurfaceType(int mask)
	{
		switch (mask)
		{
			case 16:
				return (level == Level.MAP4) ? (SurfaceType.Snow) : (SurfaceType.Grass);
			case 32:
			case 2048:
				return SurfaceType.Sand;
			case 64:
				return SurfaceType.Metal;
			case 128:
				return SurfaceType.Snow;
			case 256:
			case 131072:
				return SurfaceType.Stone;
			case 512:
				return SurfaceType.Tile;
			case 1024:
				return SurfaceType.Wood;
			case 4096:
				return SurfaceType.Marsh;
			case 8192:
				return SurfaceType.Dock;
			case 16384:
				return SurfaceType.Stone;
			case 32768:
			case 65536:
				return SurfaceType.Ice;
		}
		return SurfaceType.Grass;
	}
}
