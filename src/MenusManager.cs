using UnityEngine;

/// <summary>
/// Opens the menus by type, one at a time: START (MenuStart), MP_JOIN (MenuJoin), MP_MATCH_OVER
/// (MenuMatchOverMP), TROPHY_ROAD (MenuTrophyRoad) and CHARACTER (MenuCharacter). Opening one closes
/// every other open menu, the friends, AR and level select menus included. While a match runs all
/// menus are closed; the current type is then MP_JOIN, the joined-match state, so checks for the
/// start, character, trophy road or match-over menu all fail in a match.
/// </summary>
public class MenusManager : MonoBehaviour
{
    public MenuStart menuStart;
    public MenuJoin menuJoin;
    public MenuMatchOverMP menuMatchOver;
    public MenuTrophyRoad menuTrophyRoad;
    public MenuCharacter menuCharacter;

    private static MenusManager menusManager;
    private MenuType curMenuType = MenuType.START;

    public static MenusManager Instance()
    {
        return menusManager;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        menusManager = this;
    }

    /// <summary>
    /// The start scene opens on the start menu.
    /// </summary>
    void Start()
    {
        OpenMenu(MenuType.START);
    }

    public void OpenMenu(MenuType menuType)
    {
        Menu menu = GetMenu(menuType);

        foreach (Menu other in FindObjectsOfType<Menu>())
        {
            if (other != menu && other.menuObj != null && other.menuObj.activeSelf)
            {
                other.CloseMenu();
            }
        }

        // Set before the menu opens, so the menu's own opening code sees its type.
        curMenuType = menuType;

        if (menu != null)
        {
            menu.OpenMenu();
        }
        else
        {
            Debug.LogWarningFormat("MenusManager: no {0} menu", menuType);
        }
    }

    public MenuType GetCurMenuType()
    {
        return curMenuType;
    }

    public void CloseAllMenus()
    {
        foreach (Menu menu in FindObjectsOfType<Menu>())
        {
            if (menu.menuObj != null && menu.menuObj.activeSelf)
            {
                menu.CloseMenu();
            }
        }

        curMenuType = MenuType.MP_JOIN;
    }

    /// <summary>
    /// Opens the party (game lobby) matchmaking panel over the start menu, from which friends are
    /// invited and the party queues; the lobby manager refuses it outside the start and character
    /// menus.
    /// </summary>
    public void OpenMatchmakingMenu()
    {
        LobbyManager.Instance().TryGameLobby();
    }

    /// <summary>
    /// Leaves the start menu for the character menu through the menu transition animation, which
    /// opens the menu when it ends. Ignored while a transition runs or when the start menu is not
    /// the current one.
    /// </summary>
    public void TransitionFromStartMenu()
    {
        if (curMenuType != MenuType.START || MenuTransition.Instance().IsTransitioning())
        {
            return;
        }

        MenuTransition.Instance().DoTransition(MenuType.CHARACTER);
    }

    private Menu GetMenu(MenuType menuType)
    {
        switch (menuType)
        {
            case MenuType.START:
                if (menuStart == null) menuStart = MenuStart.Instance != null ? MenuStart.Instance : FindObjectOfType<MenuStart>();
                return menuStart;
            case MenuType.MP_JOIN:
                if (menuJoin == null) menuJoin = FindObjectOfType<MenuJoin>();
                return menuJoin;
            case MenuType.MP_MATCH_OVER:
                if (menuMatchOver == null) menuMatchOver = MenuMatchOverMP.Instance() != null ? MenuMatchOverMP.Instance() : FindObjectOfType<MenuMatchOverMP>();
                return menuMatchOver;
            case MenuType.TROPHY_ROAD:
                if (menuTrophyRoad == null) menuTrophyRoad = MenuTrophyRoad.Instance != null ? MenuTrophyRoad.Instance : FindObjectOfType<MenuTrophyRoad>();
                return menuTrophyRoad;
            case MenuType.CHARACTER:
                if (menuCharacter == null) menuCharacter = MenuCharacter.Instance() != null ? MenuCharacter.Instance() : FindObjectOfType<MenuCharacter>();
                return menuCharacter;
        }

        return null;
    }
}
