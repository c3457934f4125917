/*
 * Builds the end-of-match results screen and turns the local player's finish into rewards.
 * Populate runs once per match: it reads the player's gear and kills, works out a gear percentage,
 * XP and a coin award, then updates saved stats, missions, high score, achievements and online
 * trophies, leaving the coin award in the static xpCoins. OpenMenu moves xpCoins into the pending
 * numPrizeCoins and offers a coin tripling, either through diamond membership or a rewarded video.
 * CloseMenu pays the pending total out, and PlayAgain or ClearDonePopulate re-arm Populate for the
 * next match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class MenuMatchOverMP : Menu
{
    /// <summary>
    /// This match's coin award. Populate sets it and then adds the win and level-up bonuses to it.
    /// Because it is static, it keeps its last value until Populate runs again.
    /// </summary>
    public static int xpCoins;
    /// <summary>
    /// Coins waiting to be paid when the menu closes. OpenMenu zeroes it, and collected, tripled
    /// and trophy-prize coins are then added on top.
    /// </summary>
    private int numPrizeCoins;
    /// <summary>
    /// Guards Populate so its body runs only once until PlayAgain or ClearDonePopulate clears it.
    /// </summary>
    private bool donePopulate;
    /// <summary>
    /// Set in Awake, so Instance() returns null until a menu has woken.
    /// </summary>
    private static MenuMatchOverMP menu;
    private bool noThanksPressed;
    private int placement;
    private bool newTrophy;
    /// <summary>
    /// Re-enabled each time the menu opens. Null entries are skipped.
    /// </summary>
    public UnityEngine.UI.Button[] playAgainButtons = new UnityEngine.UI.Button[0];
    public Animator pictureButton;
    public Animator dmAnimator;
    /// <summary>
    /// Serves more than one purpose: it is the gear points for a COMMON item, the base divisor in
    /// the XP-to-coins formula, and the AR winner's coin award.
    /// </summary>
    public int pointsPerKill = 10;
    private int localMatchesRun;
    public GameObject resultsPanel_AR;
    public GameObject resultsPanel_NORMAL;
    public Text rankValueText;
    public Text rankTitle;
    public Text resultText_AR;
    public Text killsLabelText;
    public Text killCountValueText;
    public Text gearValueText;
    public GameObject xpLabel;
    public Text scoreValueText;
    public Text coinsValueText;
    public Text rewardText_AR;
    public GameObject diamondCoinsTriple;
    public GameObject adCoinsTriple;
    public Text[] tripleCoinsText;
    public GameObject winCoinsObj;
    public GameObject lvlupCoinsObj;
    public Text trophyKills;
    public GameObject trophyPanel;
    public Text trophyCount;
    public GameObject continueButtons;
    public GameObject rewardedAdButton;

    public MenuMatchOverMP()
    {
    }

    public void GiveCollectedCoins()
    {
        // This adds the static xpCoins rather than setting it, so calling it twice pays the match
        // coins twice.
        numPrizeCoins = (numPrizeCoins + xpCoins);
    }

    public void GiveRewardedCoins(int amount)
    {
        numPrizeCoins = (numPrizeCoins + amount);
    }

    protected override void Awake()
    {
        base.Awake();
        menu = this;
    }

    public static MenuMatchOverMP Instance()
    {
        return menu;
    }

    private void StyleForAR(bool ar)
    {
        // In AR the picture button moves to the "Default" layer, and otherwise to "UI". The
        // searches below pass true, so inactive children are changed too.
        global::Util.SetLayerRecursively(pictureButton.gameObject, global::UnityEngine.LayerMask.NameToLayer((!ar) ? "UI" : "Default"));
        global::UnityEngine.UI.Button[] buttons = pictureButton.GetComponentsInChildren<global::UnityEngine.UI.Button>(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].interactable = !ar;
        }
        global::UnityEngine.Renderer[] renderers = pictureButton.GetComponentsInChildren<global::UnityEngine.Renderer>(true);
        for (int j = 0; j < renderers.Length; j++)
        {
            renderers[j].enabled = !ar;
        }
        global::UnityEngine.UI.Image[] images = pictureButton.GetComponentsInChildren<global::UnityEngine.UI.Image>(true);
        for (int k = 0; k < images.Length; k++)
        {
            images[k].enabled = !ar;
        }
        if (resultsPanel_AR != null)
        {
            resultsPanel_AR.SetActive(ar);
        }
        if (resultsPanel_NORMAL != null)
        {
            resultsPanel_NORMAL.SetActive(!ar);
        }
    }

    public void Populate(int rank, int outOf)
    {
        // Layout is switched on every call, even when the guard below skips the rest.
        StyleForAR(global::ArMatchManager.inArMode);
        // The body is skipped inside the tutorial, when GameHasEnded() reports true, or when this
        // match has already been populated.
        if ((!donePopulate) && (!global::MatchManager.isInTutorial) && (!global::MatchManager.Instance().GameHasEnded()))
        {
            diamondCoinsTriple.SetActive(false);
            bool notSpawned = false;
            global::Clothing.ClothingComboDescriptor[] clothing = new global::Clothing.ClothingComboDescriptor[0];
            global::Weapon.WeaponDescriptor[] guns = new global::Weapon.WeaponDescriptor[0];
            // When the local player exists, gear comes from it, and a player who never spawned is
            // marked notSpawned. Without a player, the static descriptors are used instead, and
            // notSpawned stays false.
            if (global::NetworkedPlayer.myPlayer != null)
            {
                clothing = global::NetworkedPlayer.myPlayer.ClothingDescriptors();
                guns = global::NetworkedPlayer.myPlayer.GunDescriptors();
                if (!global::NetworkedPlayer.myPlayer.hasSpawned)
                {
                    notSpawned = true;
                }
            }
            else
            {
                if (global::NetworkedPlayer.myClothingDescriptors != null)
                {
                    clothing = global::NetworkedPlayer.myClothingDescriptors;
                }
                if (global::NetworkedPlayer.myGunDescriptors != null)
                {
                    guns = global::NetworkedPlayer.myGunDescriptors;
                }
            }
            int kills = 0;
            global::ScoreboardEntry scoreboardEntry;
            // Kills stay 0 if no scoreboard entry is found for this player.
            if (global::MatchManager.Instance().MyScore(out scoreboardEntry))
            {
                kills = scoreboardEntry.kills;
            }
            int gearScore = 0;
            int maxGearScore = 0;
            global::Clothing.ClothingComboDescriptor[] clothingItems = clothing;
            // Each slot, even a null one, raises the maximum by 30. A COMMON item adds
            // pointsPerKill (10 by default), UNCOMMON adds 20 and RARE adds 30. Example: clothing
            // of COMMON, RARE and null, plus guns of UNCOMMON and RARE, gives 90 out of 150.
            foreach (global::Clothing.ClothingComboDescriptor clothingComboDescriptor in clothingItems)
            {
                if (clothingComboDescriptor != null)
                {
                    switch (clothingComboDescriptor.rarity)
                    {
                        case global::Rarity.COMMON:
                            gearScore = gearScore + pointsPerKill;
                            break;
                        case global::Rarity.UNCOMMON:
                            gearScore = gearScore + 20;
                            break;
                        case global::Rarity.RARE:
                            gearScore = gearScore + 30;
                            break;
                    }
                }
                maxGearScore = maxGearScore + 30;
            }

            global::Weapon.WeaponDescriptor[] gunItems = guns;
            foreach (global::Weapon.WeaponDescriptor weaponDescriptor in gunItems)
            {
                if (weaponDescriptor != null)
                {
                    switch (weaponDescriptor.rarity)
                    {
                        case global::Rarity.COMMON:
                            gearScore = gearScore + pointsPerKill;
                            break;
                        case global::Rarity.UNCOMMON:
                            gearScore = gearScore + 20;
                            break;
                        case global::Rarity.RARE:
                            gearScore = gearScore + 30;
                            break;
                    }
                }
                maxGearScore = maxGearScore + 30;
            }

            // The full-gear achievement fires only when every slot is filled with RARE gear.
            if (gearScore == maxGearScore)
            {
                global::AchievementTracker.AchievedFullGearScore();
            }
            rankValueText.text = string.Format("{0}/{1}", rank.ToString(), outOf.ToString());
            rankTitle.text = string.Format("{0}: {1}", global::Localizer.String("gr_56", false), global::Util.OrdinalSuffix(rank));
            if (global::ArMatchManager.inArMode)
            {
                resultText_AR.text = global::Localizer.String((rank <= 1) ? "gr_455" : "gr_456", false);
            }
            // Offline, the kills label is prefixed with a coloured difficulty name. Online, it is
            // the plain label.
            if (global::NetworkManagerTorrinex.IsInOfflineMode())
            {
                switch (global::GameController.difficulty)
                {
                    case global::Difficulty.EASY:
                        killsLabelText.text = string.Format("<color=#9FB7CDFF>{0}</color> {1}", global::Localizer.String("gr_164", true), global::Localizer.String("gr_79", false));
                        break;
                    case global::Difficulty.MEDIUM:
                        killsLabelText.text = string.Format("<color=#9FB7CDFF>{0}</color> {1}", global::Localizer.String("gr_165", true), global::Localizer.String("gr_79", false));
                        break;
                    case global::Difficulty.HARD:
                        killsLabelText.text = string.Format("<color=#9FB7CDFF>{0}</color> {1}", global::Localizer.String("gr_166", true), global::Localizer.String("gr_79", false));
                        break;
                    case global::Difficulty.PRO:
                        killsLabelText.text = string.Format("<color=#9FB7CDFF>{0}</color> {1}", global::Localizer.String("gr_167", true), global::Localizer.String("gr_79", false));
                        break;
                }
            }
            else
            {
                killsLabelText.text = global::Localizer.String("gr_79", false);
            }
            if (notSpawned)
            {
                killCountValueText.text = "--";
                gearValueText.text = "--";
            }
            else
            {
                killCountValueText.text = string.Format("{0}", kills.ToString());
                // The percentage is rounded up. The example above gives 90/150 = 60%.
                gearValueText.text = string.Format("{0}%", global::UnityEngine.Mathf.CeilToInt((float)gearScore / (float)maxGearScore * 100f));
            }
            donePopulate = true;
            xpLabel.SetActive(true);
            // Kills count for 100 XP at MEDIUM and online. Offline, EASY gives 50, HARD gives 150
            // and PRO gives 200. A player who never spawned gets 0.
            float killWeight = 100f;
            if (global::NetworkManagerTorrinex.IsInOfflineMode())
            {
                switch (global::GameController.difficulty)
                {
                    case global::Difficulty.EASY:
                        killWeight = 50f;
                        break;
                    case global::Difficulty.HARD:
                        killWeight = 150f;
                        break;
                    case global::Difficulty.PRO:
                        killWeight = 200f;
                        break;
                }
            }
            if (notSpawned)
            {
                killWeight = 0f;
            }
            // Unity's InverseLerp clamps to 0..1. Placement scores 100 for 1st down to 0 for last,
            // kills scale up to killWeight at outOf-1 kills, and gear scales up to 50. Example:
            // rank 3 of 11 with 5 kills and 90/150 gear gives 80 + 50 + 30 = 160.
            int xp = global::UnityEngine.Mathf.RoundToInt(100f * global::UnityEngine.Mathf.InverseLerp((float)outOf, 1f, (float)rank) + killWeight * global::UnityEngine.Mathf.InverseLerp(0f, (float)(outOf - 1), (float)kills) + 50f * global::UnityEngine.Mathf.InverseLerp(0f, (float)maxGearScore, (float)gearScore));
            if (global::NetworkManagerTorrinex.IsInOfflineMode())
            {
                // The halving comes before the clamp, so offline XP still ends up between 5 and
                // 250.
                xp /= 2;
            }
            if (xp < 5)
            {
                xp = 5;
            }
            else if (xp > 250)
            {
                xp = 250;
            }
            // This runs after the clamp, so a player who never spawned gets 0 XP instead of the
            // minimum 5.
            if (notSpawned)
            {
                xp = 0;
            }
            if (notSpawned)
            {
                xpCoins = 0;
                scoreValueText.text = string.Format("{0}: {1}", global::Localizer.String("gr_179", true), "--");
                coinsValueText.text = xpCoins.ToString();
                diamondCoinsTriple.SetActive(false);
            }
            else
            {
                // Integer division with a floor of 5, then capped by the coins still earnable.
                // Example: 160 XP with coinMultLevel 0 gives 160 / 10 = 16 coins.
                xpCoins = global::UnityEngine.Mathf.Max(xp / (pointsPerKill - global::GameController.coinMultLevel), 5);
                xpCoins = global::UnityEngine.Mathf.Min(xpCoins, global::GameController.earnableCoins);
                if (global::ArMatchManager.inArMode)
                {
                    // AR replaces the formula: 5 coins below first place, and pointsPerKill for
                    // the winner, still capped by earnable coins.
                    xpCoins = global::UnityEngine.Mathf.Min((rank > 1) ? 5 : pointsPerKill, global::GameController.earnableCoins);
                }
                // Only the base award is taken from the earnable pool and shown in coinsValueText.
                // The win bonus below and the level-up bonus later are added to xpCoins
                // afterwards.
                global::GameController.AddEarnableCoins(-xpCoins, true);
                scoreValueText.text = string.Format("{0}: {1}", global::Localizer.String("gr_179", true), xp.ToString());
                coinsValueText.text = xpCoins.ToString();
                if (rank == 1 && !global::ArMatchManager.inArMode)
                {
                    xpCoins += 5;
                    winCoinsObj.SetActive(true);
                }
                else
                {
                    winCoinsObj.SetActive(false);
                }
                lvlupCoinsObj.SetActive(false);
                if (rewardText_AR != null)
                {
                    rewardText_AR.text = coinsValueText.text;
                }
                // Offline wins are counted by difficulty only when there was at least one
                // opponent. Online, places 1 to 3 count only in matches of three or more.
                if (global::NetworkManagerTorrinex.IsInOfflineMode())
                {
                    if (rank == 1 && outOf > 1)
                    {
                        switch (global::GameController.difficulty)
                        {
                            case global::Difficulty.EASY:
                                global::GameController.playerStats.offlineEasyWins++;
                                break;
                            case global::Difficulty.MEDIUM:
                                global::GameController.playerStats.offlineMediumWins++;
                                break;
                            case global::Difficulty.HARD:
                                global::GameController.playerStats.offlineHardWins++;
                                break;
                            case global::Difficulty.PRO:
                                global::GameController.playerStats.offlineProWins++;
                                break;
                        }
                    }
                    global::GameController.playerStats.offlineKills += kills;
                    global::GameController.playerStats.offlineMatches++;
                }
                else
                {
                    if (outOf >= 3)
                    {
                        switch (rank)
                        {
                            case 1:
                                global::GameController.playerStats.onlineFirstPlaces++;
                                break;
                            case 2:
                                global::GameController.playerStats.onlineSecondPlaces++;
                                break;
                            case 3:
                                global::GameController.playerStats.onlineThirdPlaces++;
                                break;
                        }
                    }
                    global::GameController.playerStats.onlineKills += kills;
                    global::GameController.playerStats.onlineMatches++;
                }
                // The updated stats are written to PlayerPrefs as JSON under "playerStats" before
                // GameController.Save is called. This happens only on this spawned branch.
                string statsJson = global::UnityEngine.JsonUtility.ToJson(global::GameController.playerStats);
                if (!string.IsNullOrEmpty(statsJson))
                {
                    global::UnityEngine.PlayerPrefs.SetString("playerStats", statsJson);
                    global::GameController.Save();
                }
            }
            // Win missions need an opponent, so a solo match does not count. Gear and XP missions
            // progress on every populated match.
            if (rank == 1 && outOf > 1)
            {
                if (!global::NetworkManagerTorrinex.IsInOfflineMode())
                {
                    global::MissionsManager.Instance().ProgressMissions(global::MissionGoal.WIN_ONLINE, 1);
                }
                else
                {
                    switch (global::GameController.difficulty)
                    {
                        case global::Difficulty.EASY:
                            global::MissionsManager.Instance().ProgressMissions(global::MissionGoal.WIN_EASY, 1);
                            break;
                        case global::Difficulty.MEDIUM:
                            global::MissionsManager.Instance().ProgressMissions(global::MissionGoal.WIN_MEDIUM, 1);
                            break;
                        case global::Difficulty.HARD:
                            global::MissionsManager.Instance().ProgressMissions(global::MissionGoal.WIN_HARD, 1);
                            break;
                        case global::Difficulty.PRO:
                            global::MissionsManager.Instance().ProgressMissions(global::MissionGoal.WIN_PRO, 1);
                            break;
                    }
                }
            }
            global::MissionsManager.Instance().ProgressMissions(global::MissionGoal.GEAR_SCORE, gearScore);
            global::MissionsManager.Instance().ProgressMissions(global::MissionGoal.XP, xp);
            // "highScore" is a running total of XP across matches, not a single best value.
            int highScore = global::UnityEngine.PlayerPrefs.GetInt("highScore", 0) + xp;
            global::UnityEngine.PlayerPrefs.SetInt("highScore", highScore);
            // A snapshot is saved when this rank ties or beats the best recorded rank, or when
            // none is recorded yet (highestRank <= 0). A player who never spawned is recorded as
            // rank 0.
            if (rank <= global::HighScoreSnapshot.highestRank || global::HighScoreSnapshot.highestRank <= 0)
            {
                global::HighScoreSnapshot.Instance().SaveInfo(global::Head.SelectedHeadId(), clothing, guns, (!notSpawned) ? rank : 0);
            }
            // The picture button stays hidden here. ShowPictureButton reveals it outside AR.
            pictureButton.gameObject.SetActive(false);
            if (!global::ArMatchManager.inArMode)
            {
                global::Util.LogFormat("SNAPSHOT: Making snapshot from end of game");
                StartCoroutine(WaitThenMakeSnapshot(3f, global::Head.SelectedHeadId(), clothing, guns, (!notSpawned) ? rank : 0));
            }
            placement = ((!notSpawned) ? rank : 0);
            // This reads the target before SubmitXP, so it shows the goal this match's XP counted
            // toward.
            trophyKills.text = global::ExperienceManager.Instance().GetCurrentTargetXP().ToString();
            // Outside AR, if SubmitXP returns true, 20 bonus coins are added and the level-up
            // marker is shown.
            if (!global::ArMatchManager.inArMode && global::ExperienceManager.Instance().SubmitXP(xp))
            {
                newTrophy = true;
                xpCoins += 20;
                lvlupCoinsObj.SetActive(true);
            }
            global::MatchManager.Instance().RecordKills();
            List<global::Emblem> list = new List<global::Emblem>();
            list.AddRange(global::AchievementTracker.PlayedMatch(global::NetworkManagerTorrinex.IsInOfflineMode()));
            if (!notSpawned && rank == 1)
            {
                list.AddRange(global::AchievementTracker.WonMatch(global::NetworkManagerTorrinex.IsInOfflineMode(), global::NetworkedPlayer.myPlayer));
            }
            if (global::NetworkedPlayer.myPlayer != null)
            {
                if (global::NetworkedPlayer.myPlayer.emoteCount > 0)
                {
                    list.AddRange(global::AchievementTracker.UpdateEmoteUses(global::NetworkedPlayer.myPlayer.emoteCount));
                }
                if (global::NetworkedPlayer.myPlayer.redZoneTime > 0f)
                {
                    list.AddRange(global::AchievementTracker.UpdateRedZoneTime(global::NetworkedPlayer.myPlayer.redZoneTime));
                }
            }
            global::UIManager.Instance().SetKillerInfoRank(rank);
            if (rank == 1)
            {
                global::UIManager.Instance().ShowWinnerInfo();
            }
            global::AchievementTracker.Save();
            // Trophies change only for online, non-AR matches. UpdateTrophies overwrites trophies
            // with the new total, which is then posted to the leaderboard, and change is shown
            // with a sign, such as "- 8", "+ 12" or "0".
            if (!global::ArMatchManager.inArMode && !global::NetworkManagerTorrinex.IsInOfflineMode())
            {
                global::League newLeague;
                int trophies = global::TrophyRoadManager.trophies;
                int change = 0;
                global::TrophyRoadManager.UpdateTrophies(rank, out newLeague, out trophies, out change);
                if (trophyPanel != null && trophyCount != null)
                {
                    if (change < 0)
                    {
                        trophyCount.text = string.Format("- {0}", global::UnityEngine.Mathf.Abs(change));
                    }
                    else if (change > 0)
                    {
                        trophyCount.text = string.Format("+ {0}", global::UnityEngine.Mathf.Abs(change));
                    }
                    else
                    {
                        trophyCount.text = "0";
                    }
                    trophyPanel.SetActive(true);
                }
                global::TrophyPanel.BufferTrophyChange(change);
                global::GameController.PostToLeaderboard(trophies);
            }
            else if (trophyPanel != null)
            {
                trophyPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// After waitTime seconds, the high-score snapshot is made first. The share snapshot follows
    /// after a further Util.WaitForSeconds step. Both use the same arguments.
    /// </summary>
    private IEnumerator WaitThenMakeSnapshot(float waitTime, string headId, global::Clothing.ClothingComboDescriptor[] clothingDescriptors, global::Weapon.WeaponDescriptor[] gunDescriptors, int rank)
    {
        yield return new WaitForSeconds(waitTime);
        global::HighScoreSnapshot.Instance().MakeSnapshot(headId, clothingDescriptors, gunDescriptors, rank);
        yield return global::Util.WaitForSeconds(1f, 0.1f);
        global::ShareSnapshot.Instance().MakeSnapshot(headId, clothingDescriptors, gunDescriptors, rank);
    }

    public override void OpenMenu()
    {
        base.OpenMenu();
        // The reset must come before DoResultsMenu, which adds this match's xpCoins. That means
        // Populate should already have run for the current match, or the previous award is reused.
        numPrizeCoins = 0;
        foreach (Button button in playAgainButtons)
        {
            if (button != null)
            {
                button.enabled = true;
            }
        }
        dmAnimator.SetTrigger("NoTrophy");
        DoResultsMenu();
        ResultsSound();
        MatchOverAD();
    }
    /// <summary>
    /// Leaving the results pays the pending prize total (this match's coins, a tripling, a trophy
    /// prize) into the coin count; nothing else hands numPrizeCoins on.
    /// </summary>
    public override void CloseMenu()
    {
        base.CloseMenu();
        if (numPrizeCoins > 0)
        {
            global::CurrencyUI.Instance().GiveRewardedCoins(numPrizeCoins, 0, 0f);
            // Clearing the total after paying stops a second CloseMenu from paying again.
            numPrizeCoins = 0;
        }
    }
    /// <summary>
    /// Clears Purchaser.GGIsReward and calls the "GGinit" method on the current Android activity
    /// through the UnityPlayer Java class.
    /// </summary>
    public void androidGGinit()
    {
        Purchaser.GGIsReward = false;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("GGinit");
    }
    public void MatchOverAD()
    {
        Debug.Log("此处游戏结算界面弹出");
        // The Android call is made only when Purchaser.GGInt is "1", "2" or "3".
        bool ggglobal = Purchaser.GGInt == "1" || Purchaser.GGInt == "2" || Purchaser.GGInt == "3";
        if (ggglobal)
        {
            androidGGinit();
        }
    }
    public void ResultsSound()
    {
        global::SoundManager.PlaySound2D(global::GameSound.Menu_Results_Regular);
    }
    /// <summary>
    /// Runs every frame over all children, including objects created after the menu opened. It
    /// hides anything named "Share" and replaces three exact label texts with set replacements.
    /// </summary>
    void Update()
    { 
        Transform[] obz = gameObject.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < obz.Length; i++)
        {
            if (obz[i].name == "Share")
            {
                obz[i].gameObject.SetActive(false);
            }
            if (obz[i].GetComponent<Text>() != null)
            {
                if (obz[i].GetComponent<Text>().text == "排序")
                {
                    obz[i].GetComponent<Text>().text = "排名";
                }
                if (obz[i].GetComponent<Text>().text == "1ST")
                {
                    obz[i].GetComponent<Text>().text = "第一名";
                }
                if (obz[i].GetComponent<Text>().text == "设备")
                {
                    obz[i].GetComponent<Text>().text = "装备";
                }
            }
        }
    }


    public void DoResultsMenu()
    {
        // The event logs the match count before IncrementMatchRun, together with the coin award
        // from Populate, including its bonuses.
        global::AnalyticsManager.CustomEvent("FinishedMatch", new Dictionary<string, object>
        {
            {
                "matchNum",
                global::GameController.matchesRun
            },
            {
                "coins",
                xpCoins
            }
        });
        global::GameController.IncrementMatchRun();
        localMatchesRun++;
        GiveCollectedCoins();
        continueButtons.SetActive(true);
        rewardedAdButton.SetActive(false);
        // Diamond members are offered the tripling without an ad. Others are offered it only when
        // a rewarded video is ready and coins were earned. Otherwise no offer is shown and the
        // no-thanks state is set directly.
        if (global::Purchaser.Instance().IsDiamondMember())
        {
            adCoinsTriple.SetActive(false);
            diamondCoinsTriple.SetActive(true);
            OfferCoinTriple();
        }
        else if (global::AdController.Instance().IsRewardedVideoAvailable() && xpCoins > 0)
        {
            global::AnalyticsManager.CustomEvent("OfferedRewardedAd_DM", null);
            adCoinsTriple.SetActive(true);
            diamondCoinsTriple.SetActive(false);
            OfferCoinTriple();
        }
        else
        {
            noThanksPressed = true;
        }
    }

    private void OfferCoinTriple()
    {
        dmAnimator.SetTrigger("OfferRewardedAd");
        global::AdController.vidOffered = true;
        // Both tripling labels show three times the award, so tripleCoinsText needs at least two
        // entries.
        tripleCoinsText[1].text = (xpCoins * 3).ToString();
        tripleCoinsText[0].text = (xpCoins * 3).ToString();
    }

    public void FinishedRewardedVideo()
    {
        DoCoinTriple();
        global::AnalyticsManager.CustomEvent("WatchedRewardedAd_DM", null);
    }

    public void DoCoinTriple()
    {
        dmAnimator.SetTrigger("DismissRewardedAd");
        // Only double is added, because GiveCollectedCoins already added the base award. Example:
        // 21 collected plus 42 pays 63 in total, matching the offered figure.
        GiveRewardedCoins(xpCoins * 2);
        xpLabel.SetActive(false);
        winCoinsObj.SetActive(false);
        lvlupCoinsObj.SetActive(false);
        dmAnimator.SetTrigger("GetCoins");
        global::SoundManager.PlaySound2D(global::GameSound.Menu_Coin_ChaChing);
    }

    public void UpdateCoinsValueText()
    {
        // Shows the tripled award, bonuses included, and mirrors it to the AR reward text when
        // that exists.
        coinsValueText.text = (xpCoins * 3).ToString();
        if (rewardText_AR != null)
        {
            rewardText_AR.text = coinsValueText.text;
        }
    }

    public void ShowPictureButton()
    {
        if (!global::ArMatchManager.inArMode)
        {
            global::Util.LogFormat("SNAPSHOT: Show picture button");
            pictureButton.gameObject.SetActive(true);
            pictureButton.Play("pictureButton_appear");
        }
    }

    public void PlayAgain(string name, bool friendGame = false)
    {
        // Clearing the guard lets Populate run again for the next match.
        donePopulate = false;
        dmAnimator.SetTrigger("static");
        global::MatchManager.Instance().CleanUp();
        global::SoundManager.PlaySound2D(global::GameSound.Menu_TitleSound);
        // A non-empty name joins that named game, and an empty or null name joins a random one.
        if (!string.IsNullOrEmpty(name))
        {
            global::NetworkManagerTorrinex.Instance().JoinGame(name, false, friendGame, null);
        }
        else
        {
            global::AnalyticsManager.CustomEvent("InitiatedJoinMatch", new Dictionary<string, object>
            {
                {
                    "matchNum",
                    global::GameController.matchesRun
                }
            });
            global::NetworkManagerTorrinex.Instance().JoinRandomGame();
        }
    }

    public void WatchAdPressed()
    {
        // Requests the rewarded video. The tripling is applied in FinishedRewardedVideo, not here.
        global::AdController.Instance().ShowRewardedVideoAd(global::AdController.RewardID.COINS_20);
    }

    public void TrophyPrizeAccepted()
    {
        dmAnimator.SetTrigger("Dismiss");
        global::SoundManager.PlaySound2D(global::GameSound.Menu_Coin_ChaChing);
        // Adds a fixed 50 coins to the total paid out by CloseMenu.
        numPrizeCoins += 50;
    }

    public void ClearDonePopulate()
    {
        donePopulate = false;
    }

    public void NoThanksPressed()
    {
        dmAnimator.SetTrigger("DismissRewardedAd");
        noThanksPressed = true;
    }
}
