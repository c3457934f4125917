using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The trophy road: one node per milestone (in trophy order) with its prize. It opens scrolled to
/// the start location that was set (a prize's trophy count, from the character and emote menus),
/// else to the player's trophies. Claimed gems are credited here and a claimed prize box opens in
/// the loot box menu.
/// </summary>
public class MenuTrophyRoad : Menu
{
    public ScrollRect scrollRect;
    public TrophyRoadConfirmationWindow confirmationWindow;
    public LootBoxMenuController lootBoxMenuController;
    public Rarity prizeBoxRarity = Rarity.RARE;

    private static int startLocation = -1;

    public static MenuTrophyRoad Instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public static void SetStartLocation(int trophies)
    {
        startLocation = trophies;
    }

    public override void OpenMenu()
    {
        base.OpenMenu();
        Refresh();

        ScrollToTrophies(startLocation >= 0 ? startLocation : TrophyRoadManager.trophies);
        startLocation = -1;

        if (CurrencyUI.Instance() != null)
        {
            CurrencyUI.Instance().UpdateUI();
        }

        if (JoinGamePromptController.Instance() != null)
        {
            JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.BOTTOM);
        }
    }

    /// <summary>
    /// Redraws every node: each fills from the previous node's trophies to its own; the last
    /// reached node is marked as such and the one after it as the next goal.
    /// </summary>
    public void Refresh()
    {
        TrophyRoadNode[] nodes = Nodes();

        int lastReached = -1;
        for (int i = 0; i < nodes.Length; i++)
        {
            if (nodes[i].milestone.HasBeenReached())
            {
                lastReached = i;
            }
        }

        TrophyRoadNode lastNode = null;
        for (int i = 0; i < nodes.Length; i++)
        {
            nodes[i].Refresh(lastNode, i == lastReached, i == lastReached + 1);
            lastNode = nodes[i];
        }
    }

    public void AwardGems(int amount)
    {
        GameController.GetGems(amount);
        GameController.Save();
        SoundManager.PlaySound2D(GameSound.Menu_GemCollect);

        if (CurrencyUI.Instance() != null)
        {
            CurrencyUI.Instance().UpdateUI();
        }
    }

    /// <summary>
    /// A prize box holds no duplicates of what the player already owns.
    /// </summary>
    public void AwardLootBox()
    {
        if (lootBoxMenuController == null)
        {
            lootBoxMenuController = FindObjectOfType<LootBoxMenuController>();
        }

        lootBoxMenuController.Open((int)prizeBoxRarity, true);
    }

    public void ShowConfirmation(Milestone milestone)
    {
        if (confirmationWindow == null)
        {
            confirmationWindow = FindObjectOfType<TrophyRoadConfirmationWindow>();
        }

        confirmationWindow.Show(milestone);
    }

    private TrophyRoadNode[] Nodes()
    {
        return GetComponentsInChildren<TrophyRoadNode>(true);
    }

    /// <summary>
    /// Scrolls the road so the last node at or below the given trophy count is in view.
    /// </summary>
    private void ScrollToTrophies(int trophies)
    {
        TrophyRoadNode[] nodes = Nodes();
        if (scrollRect == null || nodes.Length < 2)
        {
            return;
        }

        int index = 0;
        for (int i = 0; i < nodes.Length; i++)
        {
            if (nodes[i].milestone.trophies <= trophies)
            {
                index = i;
            }
        }

        scrollRect.horizontalNormalizedPosition = (float)index / (float)(nodes.Length - 1);
        scrollRect.velocity = Vector2.zero;
    }
}
