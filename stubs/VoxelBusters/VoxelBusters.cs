// Stands in for VoxelBusters Native Plugins (VoxelBusters.NativePlugins). The scripts only name
// eShareResult, the outcome a share-sheet callback receives; there is no share sheet here.
namespace VoxelBusters.NativePlugins
{
    public enum eShareResult
    {
        CLOSED,
        COMPLETED
    }
}
