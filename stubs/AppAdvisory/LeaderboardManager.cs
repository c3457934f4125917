// Stands in for AppAdvisory's leaderboard manager (AppAdvisory.social), a sign-in and leaderboard service.
// No such service is here: signing in goes through UnityEngine.Social (the machine's local user), and a score
// is reported by printing it.
using UnityEngine;

namespace AppAdvisory.social
{
    public static class LeaderboardManager
    {
        public static string LEADERBOARDID;
        public static bool LEADERBOARD_INIT_IS_INITIALIZED;

        public static void Init()
        {
            Social.localUser.Authenticate(success =>
            {
                Debug.Log("Leaderboard: sign-in " + (success ? "succeeded" : "failed"));
            });
        }

        public static void ReportScore(int score)
        {
            if (!Social.localUser.authenticated)
            {
                Debug.Log("Leaderboard: not signed in, score " + score + " not reported");
                return;
            }
            Debug.Log("Leaderboard: score " + score + " reported to " + LEADERBOARDID + " for " + Social.localUser.userName);
        }
    }
}
