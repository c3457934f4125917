/*
 * Base class for menu screens that persist across scene loads. Opening a menu shows menuObj and
 * keeps the screen awake, and closing it stops the currency UI effects and hides it. When the app
 * regains focus or resumes from pause, a coroutine checks for a pending friend invite. Once the
 * first explicit check has run, that coroutine adds the friend and sends the player to
 * matchmaking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract partial class Menu : MonoBehaviour {
	private bool firstProcessDone;
	public GameObject menuObj;


	protected virtual void Awake() {
		DontDestroyOnLoad (gameObject);
	}

	public virtual void OpenMenu() {
		menuObj.SetActive (true);
        if (Screen.sleepTimeout != SleepTimeout.NeverSleep)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
	}

	public virtual void CloseMenu() {
		CurrencyUI.Instance().StopAllDingerOrigins();
		menuObj.SetActive (false);
	}

    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            StartCoroutine(ProcessDeepLink());
        }
    }

    protected virtual void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
        }
        else
        {
            StartCoroutine(ProcessDeepLink());
        }
    }

    /// <summary>
    /// Calls without first return at once until one call passes first=true. After that, every focus
    /// or resume call goes ahead.
    /// </summary>
    protected IEnumerator ProcessDeepLink(bool first = false)
    {
        if (!firstProcessDone)
        {
            if (first)
            {
                firstProcessDone = true;
            }
            else
            {
                yield break;
            }
        }

        // Waits one second, then acts only if this menu is still visible.
        yield return new WaitForSeconds(1f);

        if (!menuObj.activeSelf)
        {
            yield break;
        }

        string friendId = null;
        string displayName = null;
        if (GameController.ParseFriendInvite(out friendId, out displayName))
        {
            NetworkManagerTorrinex.Instance().AddFriend(friendId, displayName);

            // Go to matchmaking from wherever.
            if (!(this is MenuStart))
            {
                MenusManager.Instance().OpenMenu(MenuType.START);
            }
            MenusManager.Instance().OpenMatchmakingMenu();
        }

    }

}
