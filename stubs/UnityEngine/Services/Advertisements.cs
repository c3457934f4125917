// Stands in for Unity Ads (UnityEngine.Advertisements). The scripts only name ShowResult (the outcome an ad
// callback receives); no ad network is here, so no ad is ever shown.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
