/*
 * Keeps the player's trophy count, best-ever count and current league in static fields, tied to a
 * list of milestones set in the inspector, some of which are leagues. Awake publishes the
 * milestones to the static array and loads saved state, so the static methods that walk Milestones
 * need an instance to have woken first. UpdateTrophies applies a rank-based award after a match
 * and marks milestones as reached. Save and Load persist each milestone separately and store the
 * two counters as JSON in PlayerPrefs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class TrophyRoadManager : MonoBehaviour
{
    /// <summary>
    /// Written only by Serializer loading and UpdateTrophies, and read through the trophies
    /// property.
    /// </summary>
    private static int _trophies;
    private static int _highestTrophies;
    private static League _league;
    /// <summary>
    /// UpdateTrophies clamps the count into the range 0..maxTrophies.
    /// </summary>
    public static int maxTrophies = 9999;
    public static Milestone[] Milestones;
    public Milestone[] milestones = new Milestone[0];

    public partial class Serializer
    {
        public int trophies;
        public int highestTrophies;

        /// <summary>
        /// Stores only the two counters, under "leagueInfo"; the league is recomputed from them in
        /// Awake rather than saved.
        /// </summary>
        public static void SaveToPlayerPrefs()
        {
            Serializer s = new Serializer();
            s.trophies = _trophies;
            s.highestTrophies = _highestTrophies;
            string json = JsonUtility.ToJson(s);
            if (!string.IsNullOrEmpty(json))
            {
                PlayerPrefs.SetString("leagueInfo", json);
            }
        }

        /// <summary>
        /// When there is no saved string or the parse gives null, the static counters keep their
        /// current values.
        /// </summary>
        public static void LoadFromPlayerPrefs()
        {
            string json = PlayerPrefs.GetString("leagueInfo", string.Empty);
            if (!string.IsNullOrEmpty(json))
            {
                Serializer s = JsonUtility.FromJson<Serializer>(json);
                if (s != null)
                {
                    _trophies = s.trophies;
                    _highestTrophies = s.highestTrophies;
                }
            }
        }
    }

    public static League league
    {
        get { return _league; }
    }

    public static int trophies
    {
        get { return _trophies; }
    }

    public static int highestTrophies
    {
        get { return _highestTrophies; }
    }

    public static void VerifyUnlocks()
    {
        foreach (var milestone in Milestones)
        {
            milestone.VerifyUnlock();
        }
    }

    private void Awake()
    {
        Milestones = milestones;
        Load();
        _league = GetLeagueFromTrophyCount(_highestTrophies);
    }

    /// <summary>
    /// The award comes from the current league, so league must be non-null here. Example: 9990
    /// trophies plus an award of 20 gives 10010, clamped to 9999; 30 trophies with an award of −50
    /// gives 0. Milestones are checked against the best-ever count, and this loop only reaches
    /// milestones, never undoing one.
    /// </summary>
    public static void UpdateTrophies(int rank, out League newLeague, out int newTrophies, out int trophiesChange)
    {
        trophiesChange = league.GetTrophyAward(rank);
        _trophies += trophiesChange;
        if (_trophies < 0)
        {
            _trophies = 0;
        }
        else if (_trophies > maxTrophies)
        {
            _trophies = maxTrophies;
        }

        if (_trophies > _highestTrophies)
        {
            _highestTrophies = _trophies;
        }

        _league = GetLeagueFromTrophyCount(_trophies);

        newLeague = _league;
        newTrophies = _trophies;

        foreach (var milestone in Milestones)
        {
            if (_highestTrophies >= milestone.trophies)
            {
                if (!milestone.HasBeenReached())
                {
                    milestone.Reach();
                }
            }
        }
    }

    /// <summary>
    /// Scans from the last milestone back and returns the first League whose trophies threshold
    /// _highestTrophies meets, or null if none does; with ascending milestones, that is the highest
    /// league earned.
    /// </summary>
    private static League GetLeagueFromTrophyCount(int trophyCount)
    {
        for (int i = Milestones.Length - 1; i >= 0; i--)
        {
            if ((Milestones[i] is League) && (_highestTrophies >= Milestones[i].trophies))
            {
                return (League) Milestones[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Each of the three non-default choices adds Random.Range(5, 15), an int from 5 to 14, so the
    /// result is 0 when all are default and at most 42.
    /// </summary>
    public static int FakeTrophies(string characterId, int emblemId, int emoteId)
    {
        int trophyModifier = 0;

        if (!Head.IsDefault(characterId))
        {
            trophyModifier += UnityEngine.Random.Range(5, 15);
        }

        if (emblemId != 0)
        {
            trophyModifier += UnityEngine.Random.Range(5, 15);
        }

        if (emoteId != (int) E_EMOTETYPE.Dance)
        {
            trophyModifier += UnityEngine.Random.Range(5, 15);
        }

        return trophyModifier;
    }

    /// <summary>
    /// Index 0 is never returned and serves only as the lower bound. Example: with milestones at 0,
    /// 100 and 300 and index 1 claimed, it returns index 2 with prevMilestoneTrophies 100; when all
    /// are claimed, it returns null and 0.
    /// </summary>
    public static Milestone NextUnclaimedMilestone(out int prevMilestoneTrophies)
    {
        for (int i = 1; i < Milestones.Length; i++)
        {
            if (!Milestones[i].HasBeenClaimed())
            {
                prevMilestoneTrophies = (Milestones[i - 1]).trophies;
                return Milestones[i];
            }
        }

        prevMilestoneTrophies = 0;
        return null;
    }

    /// <summary>
    /// Counts milestones from index 1 onward that are reached but not yet claimed; StatsWindow
    /// shows its notification when this is positive.
    /// </summary>
    public static int GetNumUnclaimedPrizes()
    {
        int c = 0;
        for (int i = 1; i < Milestones.Length; i++)
        {
            if (!Milestones[i].HasBeenClaimed() && Milestones[i].HasBeenReached())
            {
                c++;
            }
        }

        return c;
    }

    public static void Load()
    {
        foreach (var milestone in Milestones)
        {
            milestone.Load();
        }

        Serializer.LoadFromPlayerPrefs();
    }

    /// <summary>
    /// Returns quietly when no instance has woken yet, whereas Load and VerifyUnlocks expect
    /// Milestones to be set.
    /// </summary>
    public static void Save()
    {
        if (Milestones == null)
        {
            return;
        }

        foreach (var milestone in Milestones)
        {
            milestone.Save();
        }

        Serializer.SaveToPlayerPrefs();
    }
}
