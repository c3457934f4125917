// Stands in for AppAdvisory's leaderboard manager (AppAdvisory.social), a sign-in and leaderboard service.
// No such service is here: signing in fails (through UnityEngine.Social, which never signs in) and scores
// are not reported.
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
            Debug.Log("Leaderboard: score " + score + " not reported (no leaderboard service)");
        }
    }
}
